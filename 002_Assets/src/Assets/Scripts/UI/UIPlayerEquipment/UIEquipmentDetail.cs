/*
 * Shows the detail panel for one piece of player equipment. On start, OnStartInternal finds the
 * child widgets (InitUi) and clears them (ResetUi). It then reads the equipment, the preview flag
 * and the previous page from a PlayerEquipmentUIParameter, fills in the texts, icons and buttons
 * (InitData), and subscribes to inventory changes so the replace red dot stays current. Icon
 * textures load asynchronously through ResourceManager coroutines and are kept in fields, so
 * FreeRes can release them on reset and on destroy. Most buttons pass a new
 * PlayerEquipmentUIParameter to the page-switch callback, while unload sends a removal request and
 * closes on success; both callbacks come from InitCallbacks and are invoked without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    /// <summary>
    /// A panel in the player equipment UI group; it never opens other pages itself but asks the
    /// group through the delegates stored by InitCallbacks.
    /// </summary>
    class UIEquipmentDetail : UIBase, IPlayerEquipmentUIGroupMember
    {
        public UITable IconJewelUITable;
        public UITexture IconUITexture;
        public UITexture IconBorderTexture;
        public UISprite IconBorder6UISprite;
        public UISprite IconEffectFrameSprite;
        public UISprite IconEffectCentreSprite;
        public UILabel IconLabel;
        public UILabel LevelUILabel;
        public UILabel NameUILabel;
        public UITable TipUITable;
        /// <summary>
        /// Main icon texture from the latest successful load, kept so FreeRes can return it to the
        /// ResourceManager cache.
        /// </summary>
        Texture2D _iconTexture2D = null;

        public GameObject BtnUnloadGameObject;  //卸下
        public GameObject BtnEatGameObject;
        public GameObject BtnInheritGameObject;
        public GameObject BtnFusionGameObject;

        public GameObject BtnReplaceGameObject; //替换

        public GameObject BtnEnhanceGameObject;
        public GameObject BtnJewelInlayGameObject;
        public GameObject BtnRefreshGameObject;
        public GameObject BtnJewelUpGameObject;
        public UITable LeftBtnUITable;
        public UISprite BtnReplaceRedTip;
        public UISprite BgUISprite;

        UILabel _btnInlayUILabel;
        UILabel _btnEatUILabel;
        UILabel _btnInheritUILabel;
        UILabel _btnLevelUpUILabel;
        UILabel _btnRefreshUILabel;
        UILabel _btnReplaceUILabel;
        UILabel _btnUnLoadUILabel;
        UILabel _btnFusionUILabel;
        UILabel _tipNameUILabel;
        UILabel _tipBaseUILabel;
        UILabel _tipLevelUpUILabel;

        /// <summary>
        /// Filled with Table/Label1, Table/Label2 and so on, one per child of Table; InitData
        /// writes indexes 0 to 3 (fixed, random, relic and jewel text), so Table needs at least
        /// four children.
        /// </summary>
        List<UILabel> _tableUILabels = new List<UILabel>();
        /// <summary>
        /// These four lists run in parallel, with index i belonging to jewel slot Item(i+1);
        /// _itemTexture2Ds holds the loaded texture per slot, or null, which tells FreeRes what to
        /// release.
        /// </summary>
        List<UITexture> _itemIconUITextures = new List<UITexture>();
        List<Texture2D> _itemTexture2Ds = new List<Texture2D>();
        List<UITexture> _itemBorderUITextures = new List<UITexture>();
        List<UISprite> _itemBorder6UISprites = new List<UISprite>();

        /// <summary>
        /// The equipment being shown; set in OnStartInternal and read by InitData, every button
        /// handler and CheckEquipSlotTip.
        /// </summary>
        PlayerEquipment _dataPlayerEquipment = null;

        /// <summary>
        /// When true, InitData hides enhance, inlay, jewel-up and refresh and shows none of the
        /// conditional buttons.
        /// </summary>
        bool _previewMode = false;

        System.Action _closeCallback;
        System.Action<IUIParameter> _showOtherPageCallback;
        /// <summary>
        /// Copied from the parameter's PreviousPage on start, Detail until then.
        /// </summary>
        PlayerEquipmentUIPages _fromPage = PlayerEquipmentUIPages.Detail;

        #region UI操作

        /// <summary>
        /// 显示替换装备红点提示
        /// </summary>
        /// <param name="show"></param>
        private void ShowReplaceRedTip(bool show)
        {
            // Writes only when the state actually changes.
            if (BtnReplaceRedTip.enabled != show)
            {
                BtnReplaceRedTip.enabled = show;
            }
        }

        /// <summary>
        /// 检测更换装备是否提示
        /// </summary>
        /// <param name="pe"></param>
        /// <param name="add"></param>
        private void CheckEquipSlotTip(PlayerEquipment pe = null, bool add = false)
        {
            // The pe and add arguments are not read; the red dot depends only on whether
            // PlayerLogic reports a better item for the shown equipment's part.
            PlayerEquipmentPart tempPlayerEquipmentPart = _dataPlayerEquipment.Template.Part;
            bool hasBetter = GameLogic.PlayerLogic.ExistBetterEquip(tempPlayerEquipmentPart);

            if (hasBetter)
            {
                ShowReplaceRedTip(true);
            }
            else
            {
                ShowReplaceRedTip(false);
            }
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        void InitUi()
        {
            // Paths are relative to this panel; Transform.Find returns null for a missing path, so
            // a renamed child makes GetComponent throw here.
            _btnInlayUILabel = transform.Find("LeftBtnTable/BtnInlay/Label").GetComponent<UILabel>();
            _btnEatUILabel = transform.Find("LeftBtnTable/BtnEat/Label").GetComponent<UILabel>();
            _btnInheritUILabel = transform.Find("LeftBtnTable/BtnInherit/Label").GetComponent<UILabel>();
            _btnLevelUpUILabel = transform.Find("BtnLevelUp/Label").GetComponent<UILabel>();
            _btnRefreshUILabel = transform.Find("BtnRefresh/Label").GetComponent<UILabel>();
            _btnReplaceUILabel = transform.Find("BtnReplace/Label").GetComponent<UILabel>();
            _btnUnLoadUILabel = transform.Find("BtnUnLoad/Label").GetComponent<UILabel>();
            _btnFusionUILabel = transform.Find("BtnFusion/Label").GetComponent<UILabel>();
            _tipNameUILabel = transform.Find("TipName").GetComponent<UILabel>();
            _tipBaseUILabel = transform.Find("TipBase").GetComponent<UILabel>();
            _tipLevelUpUILabel = transform.Find("TipLevelUp").GetComponent<UILabel>();

            transform.Find("LeftBtnTable/BtnJewelUp/Label").GetComponent<UILabel>().text = _("宝石升级");

            //table
            var table = transform.Find("Table");
            // One label per child of Table, so three children give Label1 to Label3; each child
            // must follow that naming.
            for (int i = 0; i < table.childCount; i++)
            {
                _tableUILabels.Add(transform.Find("Table/Label" + (i + 1)).GetComponent<UILabel>());
            }

            // Fixed at four jewel slots, Item1 to Item4, each with a Texture child and a Sprite
            // child used as its rarity border.
            for (int i = 0; i < 4; i++)
            {
                _itemIconUITextures.Add(transform.Find("Item" + (i + 1)).GetComponent<UITexture>());
                // Null placeholder so index i always lines up with slot i.
                _itemTexture2Ds.Add(null);
                _itemBorderUITextures.Add(transform.Find("Item" + (i + 1) + "/Texture").GetComponent<UITexture>());
                _itemBorder6UISprites.Add(transform.Find("Item" + (i + 1) + "/Sprite").GetComponent<UISprite>());
            }

            //Label
            _btnInlayUILabel.text = _("宝石镶嵌");
            _btnEatUILabel.text = _("神器吞噬");
            _btnInheritUILabel.text = _("神器传承");
            _btnLevelUpUILabel.text = _("强化");
            _btnRefreshUILabel.text = _("洗炼");
            _btnReplaceUILabel.text = _("更换");
            _btnUnLoadUILabel.text = _("卸下");
            _btnFusionUILabel.text = _("熔炼装备");
        }

        /// <summary>
        /// 重置UI
        /// </summary>
        void ResetUi()
        {
            // Releases textures from a previous display before the widgets are cleared.
            FreeRes();

            // Clears the jewel info shown on the header.
            CommonUtility.SetEquipDiamondInfo(IconJewelUITable, false, null);

            //上方
            IconLabel.text = string.Empty;
            LevelUILabel.text = string.Empty;
            NameUILabel.text = string.Empty;

            //右侧
            _tipNameUILabel.text = string.Empty;
            _tipBaseUILabel.text = string.Empty;
            _tipLevelUpUILabel.text = string.Empty;
            for (int i = 0; i < _tableUILabels.Count; i++)
            {
                _tableUILabels[i].text = string.Empty;
            }
            for (int i = 0; i < _itemBorderUITextures.Count; i++)
            {
                _itemBorderUITextures[i].enabled = false;
                _itemBorder6UISprites[i].enabled = false;
            }

            IconBorder6UISprite.enabled = false;
            IconBorderTexture.enabled = false;

            IconEffectFrameSprite.gameObject.SetActive(false);
            IconEffectCentreSprite.gameObject.SetActive(false);

            //左侧
            BtnUnloadGameObject.SetActive(false);
            BtnEatGameObject.SetActive(false);
            BtnInheritGameObject.SetActive(false);
            BtnFusionGameObject.SetActive(false);

            BtnReplaceGameObject.SetActive(false);
        }

        /// <summary>
        /// Builds "name detail" for one jewel. A "%" follows each description for Crit and Dodge,
        /// and with exactly two descriptions a newline and padding spaces follow the first, plus
        /// one more space above level 9. For example, a level-10 Crit jewel with descriptions A and
        /// B gives "Name A%", then a new line, the padding, an extra space and "B%".
        /// </summary>
        private string GetJewelInfo(PokemonItemTemplate pkTemplate)
        {
            // Looked up in the template cache by the item template's JewelId.
            JewelTemplate jewelTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<JewelTemplate>(pkTemplate.JewelId);

            string name = pkTemplate.Name;
            string detail = string.Empty;
            for (int i = 0; i < jewelTemplate.AttributeDescriptions.Count; i++)
            {
                detail += jewelTemplate.AttributeDescriptions[i];
                if (jewelTemplate.Type == JewelType.Crit || jewelTemplate.Type == JewelType.Dodge)
                {
                    detail += "%";
                }
                if (i == 0 && jewelTemplate.AttributeDescriptions.Count == 2)
                {
                    detail += "\n                ";
                    if (jewelTemplate.Level > 9)
                    {
                        detail += " ";
                    }
                }
            }
            return name + " " + detail;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        void InitData()
        {
            CommonUtility.SetEquipDiamondInfo(IconJewelUITable, true, _dataPlayerEquipment);

            PlayerEquipmentTemplate _dataPlayerEquipmentTemplate = _dataPlayerEquipment.Template;

            // An enhance level of 5 shows as "+5".
            IconLabel.text = "+" + _dataPlayerEquipment.EnhanceLevel;
            NameUILabel.text = CommonUtility.GetEquipPartName(_dataPlayerEquipmentTemplate.Part);
            LevelUILabel.text = "LV" + _dataPlayerEquipmentTemplate.Level;

            // For example "LV30 Name +5", coloured by rarity on the next line.
            _tipNameUILabel.text = "LV" + _dataPlayerEquipmentTemplate.Level + " " + _dataPlayerEquipment.Template.Name + " +" + _dataPlayerEquipment.EnhanceLevel;
            _tipNameUILabel.color = CommonUtility.GetColorByRarity(_dataPlayerEquipment.Template.Rarity);
            _tipBaseUILabel.text = _("基础战斗力") + " " + _dataPlayerEquipment.BaseFightPoint;
            _tipLevelUpUILabel.text = _("强化战斗力") + " " + _dataPlayerEquipment.EnhanceFightPoint;

            string iconResourceName = _dataPlayerEquipment.Template.PictureSmall;
            // The callback runs after loading and acts only on success; it keeps the texture in
            // _iconTexture2D so FreeRes can release it, while a failed load leaves the icon empty.
            StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(
                iconResourceName,
                (id, o, v, result, data) =>
                {
                    if (result != ResourceLoadResult.Succeed) return;

                    _iconTexture2D = o;
                    IconUITexture.mainTexture = _iconTexture2D;
                }, true, false, false, null));

            Assets.Scripts.UI.Tools.SpriteTools.Instance.SetIconBGByRarity(BgUISprite, _dataPlayerEquipmentTemplate.Rarity);

            CommonUtility.SetBorderColor(HSBShader, IconBorderTexture, IconBorder6UISprite, _dataPlayerEquipment.Template.Rarity);

            // None hides both effects, Blue shows only the frame and Yellow shows the frame and
            // the centre.
            switch (_dataPlayerEquipment.GetAttribType())
            {
                case EquipAttribType.None:
                    IconEffectFrameSprite.gameObject.SetActive(false);
                    IconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Blue:
                    IconEffectFrameSprite.gameObject.SetActive(true);
                    IconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Yellow:
                    IconEffectFrameSprite.gameObject.SetActive(true);
                    IconEffectCentreSprite.gameObject.SetActive(true);
                    break;
            }

            // One line per fixed attribute, joined by newlines with no trailing newline.
            string fixedValue = string.Empty;
            foreach (var fixedValueDict in _dataPlayerEquipment.FixedAttributes)
            {
                var attrName = CommonUtility.GetFightAttributeName(fixedValueDict.Key);
                if (fixedValue != string.Empty)
                {
                    fixedValue += "\n";
                }
                fixedValue += attrName + _("加成") + "+ " + fixedValueDict.Value.TotalAttributeValue;
            }
            _tableUILabels[0].text = fixedValue;

            string randomValue = string.Empty;
            foreach (var randomValueDict in _dataPlayerEquipment.RandomAttributes)
            {
                var attrName = CommonUtility.GetFightAttributeName(randomValueDict.Key);

                if (randomValue != string.Empty)
                {
                    randomValue += "\n";
                }
                randomValue += attrName + "+ " + randomValueDict.Value.TotalAttributeValue;
            }
            // Pads the random block so it spans at least two lines: empty becomes two newlines and
            // a single line gets one more; "Atk+ 10" becomes "Atk+ 10\n".
            if (randomValue == string.Empty)
            {
                randomValue += "\n\n";
            }
            else if (!randomValue.Contains("\n"))
            {
                randomValue += "\n";
            }

            _tableUILabels[1].text = randomValue;

            // The heading takes the star level from the first relic entry, then each entry adds a
            // line with its description and percentage; with no entries, two newlines keep the
            // space.
            string relicValue = string.Empty;
            foreach (var relicValueDict in _dataPlayerEquipment.RelicAttributes)
            {
                var relicTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<RelicAttributeTemplate>(relicValueDict.Key);
                if (relicValue == string.Empty)
                {
                    relicValue = _("{0}星神器");
                    relicValue = string.Format(relicValue, relicValueDict.Value.Level);
                }
                relicValue = relicValue + "\n" + relicTemplate.Description + " +" + relicValueDict.Value.AttributeValue + "%";
            }
            if (relicValue == string.Empty)
            {
                relicValue = "\n\n";
            }

            _tableUILabels[2].text = relicValue;

            bool hasJewel = false;
            string jewelValue = string.Empty;
            List<string> jewelIdList = new List<string>();

            //只有顺序正确才会取出宝石值
            for (int i = 0; i < _dataPlayerEquipment.JewelList.Count; i++)
            {
                if (!string.IsNullOrEmpty(_dataPlayerEquipment.JewelList[(byte)i].JewelItemId))
                {
                    var jewelInfo = _dataPlayerEquipment.JewelList[(byte)i];
                    jewelIdList.Add(jewelInfo.JewelItemId);
                }
            }

            for (int i = 0; i < jewelIdList.Count; i++)
            {
                var jewelId = jewelIdList[i];

                if (string.IsNullOrEmpty(jewelId)) continue;

                hasJewel = true;
                PokemonItemTemplate pkTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonItemTemplate>(jewelId);

                var iconResource = pkTemplate.Picture;
                // Copies i so each callback writes its own slot; it is also passed as the data
                // argument the callback receives.
                int index = i;

                StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, int>(
                   iconResource,
                   (id, o, v, result, data) =>
                   {
                       if (result != ResourceLoadResult.Succeed) return;

                       _itemTexture2Ds[data] = o;
                       _itemIconUITextures[data].mainTexture = _itemTexture2Ds[data];

                   }, true, false, false, index));

                // The border uses i directly, so the jewel at list position i always occupies
                // Item(i+1).
                CommonUtility.SetBorderColor(HSBShader, _itemBorderUITextures[i], _itemBorder6UISprites[i], pkTemplate.Rarity);

                if (jewelValue != string.Empty)
                {
                    jewelValue += "\n";
                }
                jewelValue += GetJewelInfo(pkTemplate);
            }
            _tableUILabels[3].text = jewelValue;

            // Repositioned after the texts change so the table layout follows the new label
            // heights.
            TipUITable.Reposition();

            // Outside preview, jewel-up shows only when a jewel exists, unload and replace show
            // when the item is equipped, eat and inherit show with relic attributes, and fusion
            // shows only without relic attributes on an unequipped item.
            if (!_previewMode)
            {
                BtnJewelUpGameObject.SetActive(hasJewel);
                if (_dataPlayerEquipment.IsEquipped)
                {
                    BtnUnloadGameObject.SetActive(true);
                    BtnReplaceGameObject.SetActive(true);
                }
                if (_dataPlayerEquipment.RelicAttributes.Count > 0)
                {
                    BtnEatGameObject.SetActive(true);
                    BtnInheritGameObject.SetActive(true);
                }
                else
                {
                    if (!_dataPlayerEquipment.IsEquipped)
                    {
                        BtnFusionGameObject.SetActive(true);
                    }
                }


            }
            else
            {
                BtnEnhanceGameObject.SetActive(false);
                BtnJewelInlayGameObject.SetActive(false);
                BtnJewelUpGameObject.SetActive(false);
                BtnRefreshGameObject.SetActive(false);
            }

            //左侧的按钮列表排列下
            LeftBtnUITable.Reposition();

            // Sets the replace red dot once now; afterwards the inventory-changed event keeps it
            // current.
            CheckEquipSlotTip();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        void FreeRes()
        {
            // The widget reference is cleared before the cached texture is destroyed.
            IconUITexture.mainTexture = null;
            if (_iconTexture2D != null)
            {
                SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(_iconTexture2D);
                _iconTexture2D = null;
            }
            for (int i = 0; i < _itemIconUITextures.Count; i++)
            {
                _itemIconUITextures[i].mainTexture = null;
            }
            for (int i = 0; i < _itemTexture2Ds.Count; i++)
            {
                // Only slots whose load succeeded hold a texture to release.
                if (_itemTexture2Ds[i] != null)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(_itemTexture2Ds[i]);
                    _itemTexture2Ds[i] = null;
                }
            }
        }
        #endregion

        #region UI事件

        public void OnClickBtnJewelUp()
        {
            // Inlay opens the same JewelLevelUp page, but only this button sets
            // IsClickJewelLevelupButton.
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.JewelLevelUp, Equipment = _dataPlayerEquipment, IsClickJewelLevelupButton = true });
        }

        public void OnClickBtnInlay()
        {
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.JewelLevelUp, Equipment = _dataPlayerEquipment });
        }

        public void OnClickBtnEat()
        {
            // Sets DivineList as the page to return to.
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.UnitEatChoose, PreviousPage = PlayerEquipmentUIPages.DivineList, Equipment = _dataPlayerEquipment });
        }

        public void OnClickBtnInherit()
        {
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.UnitInheritChoose, Equipment = _dataPlayerEquipment });
        }

        public void OnClickBtnLevelUp()
        {
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.Enhance, Equipment = _dataPlayerEquipment });
        }

        public void OnClickBtnRefresh()
        {
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.RandomAttributeRefresh, Equipment = _dataPlayerEquipment });
        }

        public void OnClickBtnReplace()
        {
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.ReplaceUnitList, Equipment = _dataPlayerEquipment });
        }

        /// <summary>
        /// Handles the server's reply to unload: on failure it shows the error text for 2 seconds
        /// and the panel stays open. On success it removes the item from the local inventory,
        /// raises the update event for the part, and closes.
        /// </summary>
        private void RemoveCallBack(GameErrorCode gameErrorCode)
        {
            if (gameErrorCode != GameErrorCode.Success)
            {
                string content = SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(gameErrorCode);
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(content, 2f);
            }
            else
            {
                PlayerEquipmentPart equipmentPart = _dataPlayerEquipment.Template.Part;
                PlayerEquipmentInventory equipmentInventory = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory;

                int equippedInventoryCount = 0;
                // The equippedInventoryCount output is not used here.
                GameLogic.PlayerEquipmentLogic.RemovePlayerEquipment(equipmentInventory, equipmentPart, _dataPlayerEquipment, out equippedInventoryCount);
                EventSenders.UIEventHolder.OnUpdatePlayerEquipFinished(equipmentPart);

                _closeCallback();
            }
        }

        public void OnClickBtnUnLoad()
        {
            PlayerEquipmentPart equipmentPart = _dataPlayerEquipment.Template.Part;
            PlayerEquipmentInventory equipmentInventory = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory;

            // Checked locally before any request is sent; local errors are shown the same way as
            // server errors.
            GameErrorCode errorCode = GameLogic.PlayerEquipmentLogic.CheckCanRemovePlayerEquipment(equipmentInventory, equipmentPart);
            if (errorCode == GameErrorCode.Success)
            {
                StartCoroutine(GameLogic.PlayerEquipmentLogic.CoSendRemovePlayerEquipment(equipmentPart, _dataPlayerEquipment.Id, RemoveCallBack));
            }
            else
            {
                string content = SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(errorCode);
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(content, 2f);
            }
        }

        public void OnClickBtnFusion()
        {
            // Clears the checked list first so an earlier selection does not carry into the fusion
            // choice.
            GameLogic.PlayerEquipmentLogic.ClearCheckedEquipmentList();
            _showOtherPageCallback(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.FusionChoose, Equipment = _dataPlayerEquipment, PreviousPage = PlayerEquipmentUIPages.List });
        }

        public void OnClickBtnClose()
        {
            // Refreshes the backpack equipment list before the group closes this panel.
            GameLogic.BackpackLogic.RefreshPlayerEquipmentList();

            _closeCallback();
        }
        #endregion

        #region BaseMethod

        public override bool NeedMainMenuMask { get { return true; } }

        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// InitUi must run before ResetUi, because ResetUi writes the labels InitUi finds. If the
        /// parameter is not a PlayerEquipmentUIParameter or has no equipment, the fields keep their
        /// current values.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            InitUi();
            ResetUi();

            var obj = param as PlayerEquipmentUIParameter;
            if (obj != null && obj.Equipment != null)
            {
                _dataPlayerEquipment = obj.Equipment;
                _fromPage = obj.PreviousPage;
                _previewMode = obj.PreviewMode;
            }
            InitData();
            // Subscribed on start and unsubscribed only in OnDestroyInternal, so the red dot also
            // updates while the panel is disabled.
            BindEvent();
        }

        private void BindEvent()
        {
            EventCenter.LogicEvents.PlayerEquipmentInventroyChanged += CheckEquipSlotTip;
        }

        private void UnBindEvent()
        {
            EventCenter.LogicEvents.PlayerEquipmentInventroyChanged -= CheckEquipSlotTip;
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            FreeRes();
            UnBindEvent();
        }

        /// <summary>
        /// Wires each button to its handler; the close button is found by path instead of a field.
        /// </summary>
        protected override void InitializeComponents()
        {
            UIEventListener.Get(BtnUnloadGameObject).onClick = go => OnClickBtnUnLoad();
            UIEventListener.Get(BtnReplaceGameObject).onClick = go => OnClickBtnReplace();
            UIEventListener.Get(BtnEnhanceGameObject).onClick = go => OnClickBtnLevelUp();
            UIEventListener.Get(BtnRefreshGameObject).onClick = go => OnClickBtnRefresh();
            UIEventListener.Get(BtnJewelInlayGameObject).onClick = go => OnClickBtnInlay();
            UIEventListener.Get(BtnJewelUpGameObject).onClick = go => OnClickBtnJewelUp();
            UIEventListener.Get(BtnEatGameObject).onClick = go => OnClickBtnEat();
            UIEventListener.Get(BtnInheritGameObject).onClick = go => OnClickBtnInherit();
            UIEventListener.Get(BtnFusionGameObject).onClick = go => OnClickBtnFusion();
            UIEventListener.Get(transform.Find("BtnClose").gameObject).onClick = go => OnClickBtnClose();
        }

        /// <summary>
        /// Nothing is loaded ahead of showing the panel.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter parameter)
        {
            yield break;
        }

        #endregion

        /// <summary>
        /// Must be called before any click, since the handlers invoke these delegates directly.
        /// </summary>
        public void InitCallbacks(System.Action closeCallback, System.Action<IUIParameter> showOtherPageCallback)
        {
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }
    }
}
