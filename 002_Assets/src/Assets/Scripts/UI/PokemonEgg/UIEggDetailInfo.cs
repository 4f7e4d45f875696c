/*
 * Shows the details of one pokemon hatched from an egg and returns to the egg screen's gacha panel
 * when Back is clicked. UpdateData fills every stat label from a UIPokemon and stores the owning
 * UIPokemonEgg, which OnClickBack needs. It loads the icon texture only when the icon id differs
 * from the last one shown, and releases the previous texture first. Awake gathers the star
 * sprites, and OnDestroy releases whatever icon texture is still assigned.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI.PokemonEgg
{
    using UnityEngine;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

    class UIEggDetailInfo : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Count of star sprites that Awake looks up, as children StarBg/s1 through StarBg/s6.
        /// </summary>
        const int _starMaxNum = 6;

        public UILabel PkName;
        public UILabel PkClass;
        public UILabel PkSex;
        public UILabel PkHp;
        public UILabel PkHeight;
        public UILabel PkAtk;
        public UILabel PkWeight;
        public UILabel PkDef;
        public UILabel PkFeature;
        public UILabel PkSpAtk;
        public UILabel PkCharactor;
        public UILabel PkSpDef;
        public UILabel PkEvolveNum;
        public UILabel PkSpeed;
        public UILabel PkFightValue;
        public UITexture PkIcon;
        public UILabel BtnBackUILabel;

        private UIPokemonEgg _pokemonEgg = null;
        List<UISprite> _uiStarUISprites = new List<UISprite>();
        /// <summary>
        /// Icon id of the texture currently requested, so calling UpdateData again with the same
        /// pokemon does not reload its icon.
        /// </summary>
        string _iconId = "";

        void Awake()
        {
            // Expects all six StarBg/sN children; a missing one makes Find return null and
            // GetComponent throw.
            for (var i = 0; i < _starMaxNum; i++)
            {
                _uiStarUISprites.Add(transform.Find("StarBg/s" + (i + 1)).GetComponent<UISprite>());
            }
        }

        public void OnClickBack()
        {
            // Relies on UpdateData having set _pokemonEgg; it re-shows the gacha panel and hides
            // this detail panel.
            _pokemonEgg.GachaPanelGo.SetActive(true);
            gameObject.SetActive(false);
        }

        public void UpdateData(UIPokemon pokemon, UIPokemonEgg egg)
        {
            _pokemonEgg = egg;

            BtnBackUILabel.text = _("返回");
            PkName.text = pokemon.Name;
            PkClass.text = CommonUtility.GetPokemonAttribName(pokemon.AttribName);
            PkFightValue.text = _("战力：") + pokemon.Fight;
            PkSex.text = _("性别：") + pokemon.Sex;
            PkHp.text = _("血量：") + pokemon.Hp;
            PkHeight.text = _("身高：") + pokemon.Height;
            PkAtk.text = _("攻击：") + pokemon.Atk;
            PkWeight.text = _("体重：") + pokemon.Weight;
            PkDef.text = _("防御：") + pokemon.Def;
            PkFeature.text = _("特性：") + pokemon.Feature;
            PkSpAtk.text = _("魔攻：") + pokemon.MAtk;
            PkCharactor.text = _("性格：") + pokemon.Charactor;
            PkSpDef.text = _("魔防：") + pokemon.MDef;
            PkEvolveNum.text = _("可进化次数：") + pokemon.EvolveCount;
            PkSpeed.text = _("速度：") + pokemon.Spd;
            CommonUtility.SetSpriteListEnable(_uiStarUISprites, pokemon.StarLevel);

            var iconId = pokemon.IconId;
            // Example: opening the details of the same pokemon twice finds the same IconId and
            // keeps the current texture.
            if (iconId != _iconId)
            {
                _iconId = iconId;
                // Releases the old texture before the load starts, so it is not left assigned
                // while the new icon replaces it.
                this.FreeItemRes();
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(
                        iconId,
                        (string id, Texture2D o, string version, Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult result, string data) =>
                        {
                            // Assigns the loaded texture without checking the load result.
                            PkIcon.mainTexture = o;
                        }));
            }
        }

        public void FreeItemRes()
        {
            // Nothing is assigned, so there is nothing to release.
            if (PkIcon.mainTexture == null)
            {
                return;
            }

            var mainTexture = PkIcon.mainTexture;
            // Clears the reference before the texture is destroyed, so the UITexture never points
            // at a destroyed texture.
            PkIcon.mainTexture = null;
            ResourceManager.Instance.DestroyResource(mainTexture);
        }

        void OnDestroy()
        {
            this.FreeItemRes();
        }
    }
}
