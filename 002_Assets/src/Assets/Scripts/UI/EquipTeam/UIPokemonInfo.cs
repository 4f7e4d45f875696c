/*
 * Shows the detail panel for one Pokemon. UpdateItemData wires three backgrounds to open its
 * detail view and fills sex, attribute tint and icon, name, rarity border, star sprites and
 * effects. It then starts a staggered star animation and loads the large picture, reloading it
 * only when the picture id differs from _iconId. In the star animation, StarJumpBegin plays one
 * star and schedules itself again through CoStarJumpWaitForSecond. StarNum is the shared cursor
 * for this chain, and OnDisable reads it too.
 */
using System.CodeDom;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.EquipTeam
{
    using System.Collections;

    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

    using UnityEngine;

    internal class UIPokemonInfo : ExtendedMonoBehaviour
    {
        #region .Public Variables
        public UITexture Icon;
        public UITexture AttribBg;
        public UISprite AttribSprite;
        public UISprite Sex;
        public UITable StarTable;
        public UITexture Border;
        public UISprite Border6;
        public UILabel NameUILabel;

        public UITexture ItemBg;
        public UITexture BigBgUITexture;
        public UISprite DownBgUISprite;

        public GameObject PmEffectFirst;
        public GameObject PmEffectSecond;


        #endregion

        #region .Private Variables

        /// <summary>
        /// The Pokemon from the last UpdateItemData call, which OnClickPokemon passes to the detail
        /// UI; it is null until the first update.
        /// </summary>
        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon _pokemon;
        /// <summary>
        /// Index of the next star to animate; UpdateItemData resets it to 0 and StarJumpBegin
        /// advances it.
        /// </summary>
        private int StarNum;
        #endregion

        #region public methods

        /// <summary>
        ///     icon id
        /// </summary>
        private string _iconId = string.Empty;

        private List<UISprite> _starList = new List<UISprite>();

        /// <summary>
        ///     free item resource
        /// </summary>
        public void FreeItemRes()
        {
            // No second null check is needed before destroying, since the early return already
            // covers a missing texture.
            if (this.Icon.mainTexture == null) return;
            var oldTexture = this.Icon.mainTexture;
            this.Icon.mainTexture = null;
            ResourceManager.Instance.DestroyCachedResource(oldTexture);
        }

        private void OnClickPokemon(GameObject go)
        {
            var parameter = new SinglePokemonUIParameter
            {
                Entity = this._pokemon,
                DetailInfo = true
            };
            StartCoroutine(UIManager.Instance.CoShowUI("UI_SpriteDetailInfo", null, parameter));
        }
        /// <summary>
        ///     update item data
        /// </summary>
        public void UpdateItemData(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon pokemon)
        {
            // Handlers are assigned, not added, so repeated updates do not stack clicks; each of
            // the three widgets needs a UIEventListener.
            ItemBg.GetComponent<UIEventListener>().onClick = this.OnClickPokemon;
            BigBgUITexture.GetComponent<UIEventListener>().onClick = OnClickPokemon;
            DownBgUISprite.GetComponent<UIEventListener>().onClick = OnClickPokemon;

            this._pokemon = pokemon;

            this.Sex.spriteName = pokemon.IsMale ? "CardInfo_SexMale" : "CardInfo_SexFeMale";

            var hsb = CommonUtility.GetHSB(pokemon.Temeplate.Attribute);
            CommonUtility.SetTextureHSB(this.AttribBg, UIBase.HSBShader, hsb);
            this.AttribSprite.spriteName = "AttrIcon_" + CommonUtility.GetPokemonAttribString(pokemon.Temeplate.Attribute);
            this.NameUILabel.text = pokemon.Temeplate.Name + " " + pokemon.Temeplate.EvolvePostfix;

            CommonUtility.SetBorderColor(UIBase.HSBShader, this.Border, Border6, pokemon.Temeplate.Rarity);

            // Rebuilt on every update from StarTable's children. Child i must hold a sprite at
            // "StarBg{i+1}/Star", e.g. StarBg1/Star for i = 0; otherwise Find returns null and
            // GetComponent throws.
            this._starList = new List<UISprite>();
            for (var i = 0; i < this.StarTable.transform.childCount; i++)
            {
                this._starList.Add(this.StarTable.transform.Find("StarBg" + (i + 1) + "/Star").GetComponent<UISprite>());
            }
            foreach (var item in this._starList)
            {
                item.gameObject.transform.localPosition = Vector3.zero;
                item.gameObject.transform.rotation = new Quaternion(0, 0, 0, 0);
            }

            // Stars are enabled according to rarity, but the jump sequence below runs over every
            // star in the list.
            CommonUtility.SetSpriteListEnable(this._starList, pokemon.Temeplate.Rarity);

            CommonUtility.SetPokemonEffect(pokemon.Temeplate.RaceSerialNumber, this.PmEffectFirst, this.PmEffectSecond);


            StarNum = 0;
            // Play StarJump
            StarJumpBegin();
            var id = pokemon.Temeplate.PictureBig;
            // Keyed on the large picture id; the loaded texture is assigned only on a Success
            // result.
            if (id != this._iconId)
            {
                this._iconId = id;

                // free old icon resource
                FreeItemRes();

                // load new icon
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(
                        id,
                        (resourceId, resource, version, result, data) =>
                        {
                            if (result == Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult.Success)
                                this.Icon.mainTexture = resource;
                        }));
            }
        }


        /// <summary>
        ///     Star Jump Begin
        /// </summary>
        private void StarJumpBegin()
        {
            // The chain stops once StarNum reaches Count; with an empty list, Count - 1 is -1 and
            // nothing plays. For five stars, the jumps start at about 0, 0.1, 0.2, 0.3 and 0.4
            // seconds.
            if (StarNum > this._starList.Count - 1)
            {
                return;
            }
            this._starList[StarNum].transform.GetComponent<Animation>().Play("StarJump");
            StarNum++;
            // Schedules the next star 0.1 seconds later; the recursion through the coroutine ends
            // at the check above.
            StartCoroutine(CoStarJumpWaitForSecond(0.1f));
        }

        /// <summary>
        ///     coroutine for StarJump
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoStarJumpWaitForSecond(float duetime)
        {
            yield return new WaitForSeconds(duetime);
            this.StarJumpBegin();
        }

       
        private void OnDisable()
        {
            // Runs for i from 0 to StarNum - 2, so with StarNum 0 or 1 nothing is stopped.
            for (var i = 0; i < StarNum-1; i++)
            {
                this._starList[i].transform.GetComponent<Animation>().Stop();
            }
        }

        #endregion
    }
}
