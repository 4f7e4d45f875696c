/*
 * Draws one backpack slot bound either to a piece of equipment or to a material item, and feeds
 * the owning UIBackpack's batch-sell selection. UIBackpack first calls SetBackpackScript, which
 * subscribes CanBeSelected to its ItemCanBeSelectedDelegate. It then calls one of the UpdateData
 * overloads, which records which panel the slot belongs to and draws the level, enhancement,
 * rarity frame, jewel slots and icon. In batch-sell mode the checkbox is rebuilt by Id from the
 * backpack's SelectedEquList or SelectedItemList. chkSelect_Click adds the bound object to those
 * shared lists or removes it, then asks the backpack to update its selected count. Clicking the
 * slot itself opens a details UI for the bound data.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIBackpack
{
    class UIBackpackEntry : ExtendedMonoBehaviour
    {
        private PlayerEquipment _equipment;

        private Item _item;

        public UITexture texIcon;

        public UILabel lblNum;

        public UILabel lblName;

        public UISprite sprFrameColor;

        public UITexture texFrame;

        public UISprite sprIconBG;

        public UISprite sprStar;

        public UIToggle chkSelect;

        public UISprite sprNew;

        public UILabel lblEquipmentLevel;

        public Transform tfmEffectFrameSprite;

        public Transform tfmEffectCentreSprite;

        public UIGrid grdDiamond;

        /// <summary>
        /// Jewel slot sprites under grdDiamond, split by child name in Awake. Index i in both lists
        /// is used for jewel slot key i, so the lists are expected to line up in hierarchy order,
        /// and the color list must be at least as long as the black list.
        /// </summary>
        private List<UISprite> _blackDiamondList;

        private List<UISprite> _colorDiamondList;

        private UIBackpack _backpackScript;

        /// <summary>
        /// Records which UpdateData overload ran last; OnClick and chkSelect_Click branch on it.
        /// </summary>
        private UIBackpack.BackpackPanel enmBackpackPanel;

        internal PlayerEquipment EquipmentData
        {
            get { return _equipment; }
        }

        internal Item ItemData
        {
            get { return _item; }
        }

        private void Awake()
        {
            UIEventListener.Get(this.chkSelect.gameObject).onClick = this.chkSelect_Click;
            // The checkbox starts hidden and unchecked until the backpack turns selection mode on
            // through the delegate.
            CanBeSelected(false);

            List<UISprite> allDiamondList = grdDiamond.GetComponentsInChildren<UISprite>().ToList();
            _blackDiamondList = new List<UISprite>();
            _colorDiamondList = new List<UISprite>();
            foreach (var item in allDiamondList)
            {
                if (item.name == "sprBlack")
                {
                    _blackDiamondList.Add(item);
                }
                else if (item.name == "sprDiamond")
                {
                    _colorDiamondList.Add(item);
                }
            }
        }

        internal void SetBackpackScript(UIBackpack backpackScript)
        {
            _backpackScript = backpackScript;
            // Every subscribed entry reacts when the backpack switches selection mode; OnDestroy
            // removes this handler again.
            _backpackScript.ItemCanBeSelectedDelegate += CanBeSelected;
        }

        private void OnDestroy()
        {
            if (_backpackScript.ItemCanBeSelectedDelegate != null)
            {
                _backpackScript.ItemCanBeSelectedDelegate -= CanBeSelected;
            }
        }

        internal void UpdateData(PlayerEquipment pdata) // 装备
        {
            _equipment = pdata;
            // Clearing the other data field keeps EquipmentData and ItemData from both being set
            // at once.
            _item = null;
            this.enmBackpackPanel = UIBackpack.BackpackPanel.Equipment;

            // With null data the panel kind and fields are still updated, but the widgets keep
            // whatever they showed before.
            if (this._equipment == null)
            {
                return;
            }

            UITools.Instance.ShowGameObject(this.lblNum.gameObject, this.lblEquipmentLevel.gameObject);

            var level = this._equipment.Template.Level;
            this.lblEquipmentLevel.text = string.Format("LV{0}", level);

            // Enhancement shows as +MAX when EnhanceLevel equals
            // CoreSetting.MaxEnhanceEquipmentLevel and otherwise as the number, so level 5 gives
            // +5.
            this.lblNum.text = string.Format("+{0}", this._equipment.EnhanceLevel == CoreSetting.MaxEnhanceEquipmentLevel
                ? "MAX"
                : this._equipment.EnhanceLevel.ToString());

            UITools.Instance.HideGameObject(this.sprNew.gameObject);
            this.lblName.text = string.Empty;

            SpriteTools.Instance.SetTextureColorByRarity(this.texFrame, this._equipment.Template.Rarity, this.sprFrameColor);

            SpriteTools.Instance.ShowHideEquipmentEffectSprite(this._equipment.GetAttribType(), this.tfmEffectFrameSprite, this.tfmEffectCentreSprite);

            SpriteTools.Instance.SetIconBGByRarity(this.sprIconBG, this._equipment.Template.Rarity);

            UITools.Instance.ShowGameObject(this.grdDiamond.gameObject);

            // Jewel slot i is shown only when the jewel list has key i and that slot is opened. An
            // opened slot with no jewel template gets the empty background sprite. Without any
            // jewels, every slot is hidden.
            if (this._equipment.PlayerEquipmentJewelList != null && this._equipment.PlayerEquipmentJewelList.Count > 0)
            {
                for (byte i = 0; i < this._blackDiamondList.Count; i++)
                {
                    UITools.Instance.HideGameObject(this._blackDiamondList[i].gameObject, this._colorDiamondList[i].gameObject);
                    if (this._equipment.PlayerEquipmentJewelList.ContainsKey(i)
                        && this._equipment.PlayerEquipmentJewelList[i].IsOpened)
                    {
                        UITools.Instance.ShowGameObject(this._blackDiamondList[i].gameObject);
                        UITools.Instance.ShowGameObject(this._colorDiamondList[i].gameObject);
                        if (this._equipment.PlayerEquipmentJewelList[i].JewelTemplateData != null)
                        {
                            this._colorDiamondList[i].spriteName =
                                GetSpriteNameByJewelType(this._equipment.PlayerEquipmentJewelList[i].JewelTemplateData.Type);
                        }
                        else
                        {
                            this._colorDiamondList[i].spriteName = "Icon_DMBlackBg";
                        }
                    }
                }
            }
            else
            {
                for (byte i = 0; i < this._blackDiamondList.Count; i++)
                {
                    UITools.Instance.HideGameObject(this._blackDiamondList[i].gameObject, this._colorDiamondList[i].gameObject);
                }
            }

            this.grdDiamond.enabled = true;

            if (_backpackScript.IsPatchSell)
            {
                // The toggle is cleared first and set only if an equipment with the same Id is in
                // SelectedEquList, so the checkbox mirrors the shared selection rather than a
                // previous binding of this entry.
                UITools.Instance.SetToggleValue(chkSelect, false);
                foreach (var item in _backpackScript.SelectedEquList)
                {
                    if (this._equipment.Id == item.Id)
                    {
                        DebugLog.LogError(string.Format("[Test] {0};{1}", _equipment.Template.Name, _backpackScript.SelectedEquList.Count));
                        UITools.Instance.SetToggleValue(chkSelect, true);
                        break;
                    }
                }
            }

            this._backpackScript.SetIconByAssetId(this.texIcon, this._equipment.Template.PictureSmall,
                this._backpackScript.TranverseEquipmentItemListSetIconCallback);
        }

        internal void UpdateData(Item pdata) // 材料
        {
            _item = pdata;
            _equipment = null;
            this.enmBackpackPanel = UIBackpack.BackpackPanel.Goods;

            if (this._item == null)
            {
                return;
            }

            UITools.Instance.HideGameObject(this.lblEquipmentLevel.gameObject);

            UITools.Instance.ShowGameObject(this.lblNum.gameObject);
            // Materials show their count, have no level label and no jewel grid, and get the
            // effect sprites of White attribute equipment.
            this.lblNum.text = @_("×") + this._item.Count;

            UITools.Instance.HideGameObject(this.sprNew.gameObject);
            this.lblName.text = this._item.Template.Name;

            SpriteTools.Instance.SetTextureColorByRarity(this.texFrame, this._item.Template.Rarity, this.sprFrameColor);

            SpriteTools.Instance.ShowHideEquipmentEffectSprite(EquipAttribType.White, this.tfmEffectFrameSprite, this.tfmEffectCentreSprite);

            UITools.Instance.HideGameObject(this.grdDiamond.gameObject);

            if (_backpackScript.IsPatchSell)
            {
                UITools.Instance.SetToggleValue(chkSelect, false);
                foreach (var item in _backpackScript.SelectedItemList)
                {
                    if (this._item.Id == item.Id)
                    {
                        DebugLog.LogError(string.Format("[Test] {0};{1}", _item.Template.Name, _backpackScript.SelectedItemList.Count));
                        UITools.Instance.SetToggleValue(chkSelect, true);
                        break;
                    }
                }
            }

            this._backpackScript.SetIconByAssetId(this.texIcon, this._item.Template.Picture, this._backpackScript.TranverseEquipmentItemListSetIconCallback);
        }

        private void CanBeSelected(bool pboo)
        {
            // Every selection mode change clears the checkbox but leaves SelectedEquList and
            // SelectedItemList untouched.
            UITools.Instance.SetToggleValue(chkSelect, false);
            if (pboo)
            {
                UITools.Instance.ShowGameObject(chkSelect.gameObject);
            }
            else
            {
                UITools.Instance.HideGameObject(chkSelect.gameObject);
            }
        }

        /// <summary>
        /// Runs on a click on the entry itself, apart from the checkbox. Equipment opens its
        /// details page with Backpack_BatchSell recorded as the previous page; anything else opens
        /// the goods details with the backpack's GameObject passed along.
        /// </summary>
        private void OnClick()
        {
            if (enmBackpackPanel == UIBackpack.BackpackPanel.Equipment) // 装备
            {
                StartCoroutine(UIManager.Instance.CoShowUI("UI_PlayerEquipmentGroup", _backpackScript,
                    new PlayerEquipmentUIParameter
                    {
                        ShowPage = PlayerEquipmentUIPages.EquipmentDetails,
                        Equipment = _equipment,
                        PreviousPage = PlayerEquipmentUIPages.Backpack_BatchSell
                    }));
            }
            else // 材料
            {
                var uip = new ItemUIParameter
                {
                    EnmFromFlag = ItemUIParameter.FromFlag.Backpack,
                    Item = this._item,
                    BackpackGameObject = this._backpackScript.gameObject
                };

                StartCoroutine(UIManager.Instance.CoShowUI("UI_BackpackGoodsDetails", this._backpackScript, uip));
            }
        }

        private void chkSelect_Click(GameObject pbutton)
        {
            if (this.enmBackpackPanel == UIBackpack.BackpackPanel.Equipment) // 装备
            {
                if (this.chkSelect.value)
                {
                    // The bound object is added without a duplicate check, and List.Remove drops
                    // only the first equal element.
                    _backpackScript.SelectedEquList.Add(this._equipment);
                }
                else
                {
                    _backpackScript.SelectedEquList.Remove(this._equipment);
                }
            }
            else if (this.enmBackpackPanel == UIBackpack.BackpackPanel.Goods) // 材料
            {
                if (this.chkSelect.value)
                {
                    // A material whose template has neither a positive SellGameMoney nor a
                    // positive SellRealMoney is refused. The checkbox is turned back off, a tip is
                    // shown, and the selected count is not refreshed.
                    if (this._item.Template.SellGameMoney <= 0 && this._item.Template.SellRealMoney <= 0)
                    {
                        UITools.Instance.SetToggleValue(chkSelect, false);
                        UIManager.Instance.ShowTipBox("无法出售该物品", 2f);
                        return;
                    }
                    _backpackScript.SelectedItemList.Add(this._item);
                }
                else
                {
                    _backpackScript.SelectedItemList.Remove(this._item);
                }
            }

            // Runs for both panels after the list has changed, so the backpack's count label
            // matches the selection lists.
            _backpackScript.Update_lblSelectNum();
        }

        /// <summary>
        /// Maps a jewel type to its colored slot sprite; types not listed fall back to the same
        /// empty-slot sprite used when an opened slot has no jewel.
        /// </summary>
        private string GetSpriteNameByJewelType(JewelType jewelType)
        {
            switch (jewelType)
            {
                case JewelType.Jewel2:
                    return "Icon_DMGreen";
                case JewelType.Jewel3:
                    return "Icon_DMBlue";
                case JewelType.Jewel1:
                    return "Icon_DMRed";
                case JewelType.Jewel4:
                    return "Icon_DMYellow";
                case JewelType.Jewel7:
                    return "Icon_DMBlack";
                case JewelType.Jewel6:
                    return "Icon_DMBrown";
                case JewelType.Jewel5:
                    return "Icon_DMPink";
                case JewelType.Jewel8:
                    return "Icon_DMPurple";
                default:
                    return "Icon_DMBlackBg";
            }
        }
    }
}
