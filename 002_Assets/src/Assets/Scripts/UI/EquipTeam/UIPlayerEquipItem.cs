/*
 * Drives one equipment slot on the team setup screen. UpdateItemData fills the slot's icon,
 * border, labels, effect sprites, diamond row and background from a PlayerEquipment, or clears
 * them for null. A click on ItemBg opens the equipment UI. InitData must hand over the owning
 * UIEquipTeam before any click, because the click handler reads the slot's part and current
 * equipment from it. The icon texture loads asynchronously and is tracked by _iconId, so an
 * unchanged picture is not reloaded, and FreeItemRes hands the previous texture back to
 * ResourceManager before it is replaced.
 */
using Assets.Scripts.UI.Tools;
using System;
using System.CodeDom;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;

namespace Assets.Scripts.UI.EquipTeam
{
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
    using Dalnolio.Pokemon.ServerClientShared.Definations;

    using UnityEngine;

    /// <summary>
    ///     equipment item
    /// </summary>
    internal class UIPlayerEquipItem : ExtendedMonoBehaviour
    {
        #region .Public Variables
        public Transform ItemBg;

        /// <summary>
        ///     equipment icon
        /// </summary>
        public UITexture Icon;

        /// <summary>
        ///     equip border
        /// </summary>
        public UITexture Border;

        public UISprite Border6;

        /// <summary>
        ///     enhance level
        /// </summary>
        public UILabel EnhanceLevel;

        /// <summary>
        ///     equipment level
        /// </summary>
        public UILabel Level;

        public UISprite EffectFrame;
        public UISprite EffectCenter;


        public UITable Diamond;
        public UISprite RedTip;


        /// <summary>
        ///     background
        /// </summary>
        public UISprite BgUISprite;
 

        /// <summary>
        /// When true, a click on an empty slot does nothing, and a filled slot opens its card with
        /// PreviewMode set.
        /// </summary>
        public bool ViewMode = false;
        #endregion

        #region .Private Variables
        /// <summary>
        /// Owner set by InitData; ItemOnClicked dereferences it, so a click before InitData throws
        /// a NullReferenceException.
        /// </summary>
        private UIEquipTeam equipTeam;

        /// <summary>
        ///     icon id
        /// </summary>
        private string _iconId = string.Empty;
        #endregion

        #region mono method
        /// <summary>
        ///     unity api awake
        /// </summary>
        private void Awake()
        {
            // Requires a UIEventListener on ItemBg; the assignment replaces any earlier handler
            // rather than adding one.
            this.ItemBg.GetComponent<UIEventListener>().onClick = this.ItemOnClicked;

        }

        #endregion

        #region public methods

        public void ShowRedTip(bool show)
        {
            if (this.RedTip.enabled != show)
            {
                this.RedTip.enabled = show;
            }
        }

        public void InitData( UIEquipTeam data)
        {
            this.equipTeam = data;
        }
        #endregion
        #region private methods
        /// <summary>
        ///     item handler on clicked
        /// </summary>
        private void ItemOnClicked(GameObject go)
        {
            // The slot index comes from this GameObject's own name, not from the clicked go:
            // "Item3" becomes 3 - 1 = 2. A name that is not "Item" followed by digits makes
            // int.Parse throw.
            var slot = int.Parse(name.Replace("Item", string.Empty)) - 1;

            // The selection is stored in the static field and on the owner before the
            // empty/ViewMode check, so even a click that opens nothing still changes the selected
            // slot.
            UIEquipTeam._selectEquipSlotIndex  = slot;

            this.equipTeam.SetSelectedEquipment(slot);

            var part = this.equipTeam.GetPartByIndex(slot);

            var current = this.equipTeam.GetEquipmentByIndex(slot);

            if (current == null)
            {
                if (this.ViewMode)
                {
                    return;
                }

                // Builds a decorator chain over an empty base filter: relic type None, then
                // SortFilter with false, then only equipment matching this slot's part; each new
                // filter wraps the previous one.
                IFilter<PlayerEquipment> filter = new EmptyFilter();
                filter = new RelicFilter(filter, PlayerEquipmentOperations.RelicType.None);
                filter = new SortFilter(filter, false);
                filter = new PartFilter(filter, part);

                // Empty slot: opens the selection page of the equipment group, with TeamSetup as
                // the page to return to.
                StartCoroutine(
                    UIManager.Instance.CoShowUI(
                        "UI_PlayerEquipmentGroup", 
                        null,
                        new PlayerEquipmentUIParameter
                        {
                            ShowPage = PlayerEquipmentUIPages.PlayerEquipmentSelection,
                            PreviousPage = PlayerEquipmentUIPages.TeamSetup,
                            EquipmentFilter = filter
                        }));
            }
            else
            {

                // Filled slot: opens the card page for the equipped item, passing ViewMode through
                // as PreviewMode.
                StartCoroutine(
                    UIManager.Instance.CoShowUI(
                        "UI_PlayerEquipmentGroup", 
                        null,
                        new PlayerEquipmentUIParameter
                        {
                            ShowPage = PlayerEquipmentUIPages.PlayerEquipmentCard,
                            Equipment = current,
                            PreviewMode = this.ViewMode
                        }));
            }
        }

        /// <summary>
        ///     free item resource
        /// </summary>
        public void FreeItemRes()
        {
            if (this.Icon.mainTexture == null) return;
            var oldTexture = this.Icon.mainTexture;
            // The widget's reference is cleared before the cached resource is destroyed, so the
            // UITexture no longer points at it.
            this.Icon.mainTexture = null;
            if (oldTexture != null)
            {
                ResourceManager.Instance.DestroyCachedResource(oldTexture);
            }
        }

        /// <summary>
        ///     update item data
        /// </summary>
        public void UpdateItemData(PlayerEquipment playerEquipment)
        {
            if (playerEquipment != null)
            {
                // Reloading is keyed on the small picture id, so switching to another item with
                // the same picture keeps the current texture.
                var id = playerEquipment.Template.PictureSmall;
                if (id != this._iconId)
                {
                    this._iconId = id;
                    FreeItemRes();
                    // The load runs as a coroutine, and the texture is assigned only when the
                    // callback reports Success. A failed load leaves the icon empty after
                    // FreeItemRes.
                    StartCoroutine(
                        ResourceManager.Instance.CoLoadResource<Texture2D, string>(
                            id,
                            (string resourceId, Texture2D resource, string version, Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult result, string data) =>
                            {
                                if (result == Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult.Success)
                                    this.Icon.mainTexture = resource;
                            }));
                }



                CommonUtility.SetBorderColor(UIBase.HSBShader, Border, Border6, playerEquipment.Template.Rarity);

                // Example: EnhanceLevel 5 and template Level 30 give "+5" and "LV:30".
                this.EnhanceLevel.text = "+" + playerEquipment.EnhanceLevel;
                this.Level.text = "LV:" + playerEquipment.Template.Level;

                // Effect sprites by attribute type: None hides both, EnhanceCount shows only the
                // frame, and Attribution shows frame and centre. Any other value leaves them as
                // they were.
                switch (playerEquipment.GetAttribType())
                {
                    case EquipAttribType.None:
                        EffectFrame.gameObject.SetActive(false);
                        EffectCenter.gameObject.SetActive(false);
                        break;
                    case EquipAttribType.EnhanceCount:
                        EffectFrame.gameObject.SetActive(true);
                        EffectCenter.gameObject.SetActive(false);
                        break;
                    case EquipAttribType.Attribution:
                        EffectFrame.gameObject.SetActive(true);
                        EffectCenter.gameObject.SetActive(true);
                        break;
                }

                CommonUtility.SetEquipDiamondInfo(Diamond, true, playerEquipment);


                BgUISprite.enabled = true;
                SpriteTools.Instance.SetIconBGByRarity(BgUISprite, playerEquipment.Template.Rarity);
            }
            else
            {
                // Resetting _iconId makes the next non-null equipment always reload its icon, even
                // when it uses the picture freed here.
                this._iconId = string.Empty;
                FreeItemRes();

                CommonUtility.SetEquipDiamondInfo(Diamond, false, null);

                EffectFrame.gameObject.SetActive(false);
                EffectCenter.gameObject.SetActive(false);

                this.EnhanceLevel.text = string.Empty;
                this.Level.text = string.Empty;
                this.Icon.mainTexture = null;
                this.Border.enabled = false;
                this.Border6.enabled = false;
                BgUISprite.enabled = false;
            }
        }
        #endregion
    }
}
