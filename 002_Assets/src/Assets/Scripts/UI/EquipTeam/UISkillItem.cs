/*
 * Drives one skill slot of a Pokemon. UpdateItemData picks the skill template for the slot and
 * loads its icon when the picture changed. It then shows the slot either locked (greyed icon,
 * level-1 border, no level text) or unlocked (level label and a border tier derived from the skill
 * level). The level and template id chosen there are cached in _skillLevel and _skillTemplateId. A
 * click on ItemBg packs them with the Pokemon into a SkillUIParameter for the skill detail UI, so
 * UpdateItemData must run before a click carries this slot's data.
 */
using Assets.Scripts.UI.Tools;
using System;
using System.CodeDom;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.EquipTeam
{
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

    using UnityEngine;

    /// <summary>
    ///     skill item
    /// </summary>
    internal class UISkillItem : ExtendedMonoBehaviour
    {
        #region .Public Variables
        public Transform ItemBg;

        /// <summary>
        ///     skill icon
        /// </summary>
        public UITexture Icon;

        /// <summary>
        ///     equip border
        /// </summary>
        public UITexture Border;

        public UISprite Border6;

        /// <summary>
        ///     locked
        /// </summary>
        public UISprite Lock;

        /// <summary>
        ///     light
        /// </summary>
        public UISprite Light;

        /// <summary>
        ///     enhance level
        /// </summary>
        public UILabel LockLevel;

        /// <summary>
        ///     skill level
        /// </summary>
        public UILabel Level;

        public UISprite NormalTip;
        #endregion

        #region .Private Variables

        /// <summary>
        /// Level sent to the detail view; both branches of UpdateItemData turn a stored 0 into 1
        /// before it lands here.
        /// </summary>
        private byte _skillLevel;
        private Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon _pokemon;

        /// <summary>
        ///     icon id
        /// </summary>
        private string _iconId = string.Empty;

        private string _skillTemplateId = string.Empty;
        public bool ViewDetailMode;
        #endregion

        #region mono method
        /// <summary>
        ///     unity api awake
        /// </summary>
        private void Awake()
        {
            // Requires a UIEventListener on ItemBg; the assignment replaces any earlier handler.
            this.ItemBg.GetComponent<UIEventListener>().onClick = this.ItemOnClicked;
        }

        #endregion

        #region public methods

        public void ShowNormalTip(bool show)
        {
            if (this.NormalTip.enabled != show)
            {
                this.NormalTip.enabled = show;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        ///     item handler on clicked
        /// </summary>
        private void ItemOnClicked(GameObject go)
        {
            // The slot is parsed from the clicked object's name: "Item5" gives slot 4. A name
            // without digits after "Item" makes int.Parse throw.
            var slot = int.Parse(go.name.Replace("Item", string.Empty)) - 1;

            // Lock.enabled reflects the last UpdateItemData. A locked slot sends its own index as
            // RequiredWakeUpCount (slot 4 sends 4), and an unlocked one sends 0.
            var parameter = new SkillUIParameter
            {
                SelectedPokemon = this._pokemon,
                SkillTemplateId = this._skillTemplateId,
                SkillLevel = this._skillLevel,
                Slot = (byte)slot,
                ViewMode = ViewDetailMode,
                RequiredWakeUpCount = this.Lock.enabled ? (byte)slot : (byte)0
            };
            StartCoroutine(
                UIManager.Instance.CoShowUI(
                    "UI_SkillDetail",
                    UIEquipTeam.Instance,
                    parameter));
        }

        /// <summary>
        ///     free item resource
        /// </summary>
        public void FreeItemRes()
        {
            if (this.Icon.mainTexture == null) return;
            var oldTexture = this.Icon.mainTexture;
            this.Icon.mainTexture = null;
            ResourceManager.Instance.DestroyCachedResource(oldTexture);
        }

        /// <summary>
        ///     update item data
        /// </summary>
        public void UpdateItemData(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon pokemon, byte slot)
        {
            this._pokemon = pokemon;

            string name = string.Empty;

            // Slots 0 to 5 map to Skill1 to Skill6; no other slot value assigns name.
            switch (slot)
            {
                case 0:
                    name = pokemon.Temeplate.Skill1 ;
                    break;
                case 1:
                    name = pokemon.Temeplate.Skill2 ;
                    break;
                case 2:
                    name = pokemon.Temeplate.Skill3 ;
                    break;
                case 3:
                    name = pokemon.Temeplate.Skill4;
                    break;
                case 4:
                    name = pokemon.Temeplate.Skill5 ;
                    break;
                case 5:
                    name = pokemon.Temeplate.Skill6 ;
                    break;
            }
            // The template is read from the cache by that id, and its Picture is used directly.
            var template = TemplateManager.Instance.FindTemplateFromCache<PokemonSkillTemplate>(name);

            // update icon
            var id = template.Picture;
            // The icon reloads only when the picture id changes: the old texture is freed first,
            // and the new one is assigned only on Success.
            if (id != this._iconId)
            {
                // free old icon resource
                FreeItemRes();

                this._iconId = id;

                // load new icon
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(
                        id,
                        (resourceId, resource, version, result, data) =>
                        {
                            if (result == Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult.Success)
                                this.Icon.mainTexture = resource;
                        }));
            }

            // Lock and its label are cleared first so that a slot locked on an earlier update does
            // not keep them; neither branch below writes LockLevel again.
            this.Lock.enabled = false;
            this.LockLevel.text = string.Empty;


            // A slot is locked when its index is at least SkillCount: with SkillCount 4, slots 0
            // to 3 are open and slots 4 and 5 are locked.
            var isLock = pokemon.Temeplate.SkillCount - 1 < slot;

            if (isLock)
            {
                

                // A grey tint of 170/255 on each channel marks the locked icon; the unlocked
                // branch restores white.
                this.Icon.color = new Color(170f/255f,170f/255f,170f/255f);

                var level = pokemon.SkillLevels[slot];
                // A stored 0 is treated as 1 here without being written back, unlike in the
                // unlocked branch.
                this._skillLevel = level == 0 ? (byte)1 : level;
                this._skillTemplateId = name;

                this.Lock.enabled = true;
                CommonUtility.SetBorderColor(UIBase.HSBShader, Border, Border6, 1);

                this.Light.gameObject.SetActive(false);

                this.Level.text = string.Empty;
            }
            else
            {

                this.Icon.color = new Color(1,1,1);

                var level = pokemon.SkillLevels[slot];
                // An unlocked skill at level 0 is raised to 1 in the Pokemon's own SkillLevels, so
                // this display call changes the entity.
                if (level == 0)
                {
                    level = 1;
                    pokemon.SkillLevels[slot] = 1;
                }
                this.Level.text = "LV:" + level.ToString();
                this._skillLevel = level;
                this._skillTemplateId = name;

                // The border tier pairs levels: 1 gives 1, 2–3 give 2, 4–5 give 3, 6–7 give 4, 8–9
                // give 5 and 10–11 give 6; e.g. level 7 gives tier 4. Any other level keeps the
                // default 1.
                byte borderLevel = 1;
                switch (level)
                {
                    case 1:
                        borderLevel = 1;
                        break;
                    case 2:
                    case 3:
                        borderLevel = 2;
                        break;
                    case 4:
                    case 5:
                        borderLevel = 3;
                        break;
                    case 6:
                    case 7:
                        borderLevel = 4;
                        break;
                    case 8:
                    case 9:
                        borderLevel = 5;
                        break;
                    case 10:
                    case 11 :
                        borderLevel = 6;
                        break;
                }

                CommonUtility.SetBorderColor(UIBase.HSBShader, Border, Border6, borderLevel);

                // The light is shown only at level 11, the top level of the tier table.
                Light.gameObject.SetActive(level == 11);
            }

        }
        #endregion
    }
}
