/*
 * Shows a page for swapping one equipped item. It lists every inventory piece of the same part as
 * the equipment passed in, sorted by base fight points, next to a detail panel for the opened
 * piece. OnStartInternal caches each wrap-content cell's widgets into parallel lists, blanks them,
 * subscribes UpdateItem to the wrap content's ItemUpdateEvent and then loads the data; from then
 * on the wrap content drives UpdateItem for each cell. Icon textures load by coroutine into a
 * shared cache keyed by picture name, and OnTextureLoaded fills any cell or the detail panel still
 * waiting on that name. Clicking a cell builds a replace request, may ask whether gems move to the
 * new piece, sends it and then calls the close callback given through InitCallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.NGuiExtend;
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    /// <summary>
    /// The public widget fields form the detail panel for the opened equipment; the matching
    /// per-cell widgets are found by child name when the page starts.
    /// </summary>
    class UIEquipSelect : UIBase, IPlayerEquipmentUIGroupMember
    {
        /// <summary>
        /// GetCellNum gives the number of cell objects, and GetItemIndexByCell maps a cell to its
        /// entry in _dataEquipments, or to -1 when the cell has no entry.
        /// </summary>
        public UIWrapContentItemExt uiwc;
        public UITable IconJewelUITable;
        public UILabel EmptyTipUILabel;
        public UISprite ItemIconBgUISprite;
        public UITexture ItemBgBorderUITexture;
        public UITexture ItemIconUITexture;
        public UITexture ItemIconBorderUITexture;
        public UISprite ItemBgBorder6UISprite;
        public UISprite ItemIconBorder6UISprite;
        public UISprite ItemIconEffectFrameSprite;
        public UISprite ItemIconEffectCentreSprite;
        public UISprite ItemCurTagUISprite;
        public UISprite ItemAdvTagUISprite;
        public UILabel ItemLevelUILabel;
        public UILabel ItemPartUILabel;
        public UILabel ItemNameUILabel;
        public UILabel ItemBaseFightUILabel;
        public UILabel ItemEnhanceFightUILabel;
        public UILabel ItemBaseInfoUILabel;
        public UILabel ItemRandomInfoLUILabel;
        public UILabel ItemRandomInfoRUILabel;
        public UILabel ItemRelicInfoUILabel;
        public UILabel ItemEnhanceLevelUILabel;

        /// <summary>
        /// Equipment the page was opened for. Its Part decides which inventory items are listed;
        /// while it is null, the list stays empty and the detail panel is not filled.
        /// </summary>
        private PlayerEquipment _curEquipment;
        /// <summary>
        /// Texture cache keyed by the template's PictureSmall name. A null value marks a load that
        /// has started but not finished, so a name is not requested again while its entry exists.
        /// </summary>
        private Dictionary<string, Texture2D> _itemTexture2Ds = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Each per-cell list holds one widget per wrap-content cell in cell order, so index i in
        /// every list belongs to child item i.
        /// </summary>
        private List<UITexture> _itemBgBorderUITextures = new List<UITexture>();
        private List<UITexture> _itemIconUITextures = new List<UITexture>();
        private List<UITexture> _itemIconBorderUITextures = new List<UITexture>();
        private List<UISprite> _itemIconBgUISprites = new List<UISprite>();
        private List<UISprite> _itemBgBorder6UISprites = new List<UISprite>();
        private List<UISprite> _itemIconBorder6UISprites = new List<UISprite>();
        private List<UISprite> _itemIconEffectFrameSprites = new List<UISprite>();
        private List<UISprite> _itemIconEffectCentreSprites = new List<UISprite>();
        private List<UISprite> _itemCurTagUISprites = new List<UISprite>();
        private List<UISprite> _itemAdvTagUISprites = new List<UISprite>();
        private List<UILabel> _itemLevelUILabels = new List<UILabel>();
        private List<UILabel> _itemPartUILabels = new List<UILabel>();
        private List<UILabel> _itemNameUILabels = new List<UILabel>();
        private List<UILabel> _itemBaseFightUILabels = new List<UILabel>();
        private List<UILabel> _itemEnhanceFightUILabels = new List<UILabel>();
        private List<UILabel> _itemBaseInfoUILabels = new List<UILabel>();
        private List<UILabel> _itemRandomInfoLUILabels = new List<UILabel>();
        private List<UILabel> _itemRandomInfoRUILabels = new List<UILabel>();
        private List<UILabel> _itemRelicInfoUILabels = new List<UILabel>();
        private List<UILabel> _itemEnhanceLevelUILabels = new List<UILabel>();
        /// <summary>
        /// Candidate equipment for the opened part, sorted from high to low base fight points; item
        /// indices from the wrap content point into this list.
        /// </summary>
        private List<PlayerEquipment> _dataEquipments = new List<PlayerEquipment>();
        private List<UITable> _itemDiamondUITables = new List<UITable>();
        /// <summary>
        /// Data index of the last clicked cell; stays -1 until the first click and is written only
        /// in OnClickItem.
        /// </summary>
        private int _selectIndex = -1;
        /// <summary>
        /// Set by InitCallbacks and invoked without a null check, so InitCallbacks has to run
        /// before a replace request finishes.
        /// </summary>
        private Action _closeCallback;
        /// <summary>
        /// Also set by InitCallbacks; the close button invokes it directly, so it must be set
        /// before that button is pressed.
        /// </summary>
        private Action<IUIParameter> _showOtherPageCallback;

        #region 初始化
        /// <summary>
        /// Walks every cell child once and caches its widgets by child name. ResetUi, UpdateItem
        /// and OnTextureLoaded all index these lists by cell number, so this must run before them.
        /// Each cell's click is routed to OnClickItem, which reads the cell number back from the
        /// object's name.
        /// </summary>
        private void InitUi()
        {
            int cellNum = uiwc.GetCellNum();
            for (int i = 0; i < cellNum; i++)
            {
                GameObject item = uiwc.GetChildItem(i);
                _itemBgBorderUITextures.Add(item.transform.Find("Bg").GetComponent<UITexture>());
                _itemIconUITextures.Add(item.transform.Find("Icon").GetComponent<UITexture>());
                _itemIconBorderUITextures.Add(item.transform.Find("Border").GetComponent<UITexture>());
                _itemIconBgUISprites.Add(item.transform.Find("IconBg").GetComponent<UISprite>());
                _itemBgBorder6UISprites.Add(item.transform.Find("Bg6").GetComponent<UISprite>());
                _itemIconBorder6UISprites.Add(item.transform.Find("Border6").GetComponent<UISprite>());
                _itemIconEffectFrameSprites.Add(item.transform.Find("EffectFrameSprite").GetComponent<UISprite>());
                _itemIconEffectCentreSprites.Add(item.transform.Find("EffectCentreSprite").GetComponent<UISprite>());
                _itemCurTagUISprites.Add(item.transform.Find("CurTag").GetComponent<UISprite>());
                _itemAdvTagUISprites.Add(item.transform.Find("AdvTag").GetComponent<UISprite>());
                _itemLevelUILabels.Add(item.transform.Find("Level").GetComponent<UILabel>());
                _itemPartUILabels.Add(item.transform.Find("Part").GetComponent<UILabel>());
                _itemNameUILabels.Add(item.transform.Find("Name").GetComponent<UILabel>());
                _itemBaseFightUILabels.Add(item.transform.Find("BaseFight").GetComponent<UILabel>());
                _itemEnhanceFightUILabels.Add(item.transform.Find("EnhanceFight").GetComponent<UILabel>());
                _itemBaseInfoUILabels.Add(item.transform.Find("BaseInfo").GetComponent<UILabel>());
                _itemRandomInfoLUILabels.Add(item.transform.Find("RandomInfoL").GetComponent<UILabel>());
                _itemRandomInfoRUILabels.Add(item.transform.Find("RandomInfoR").GetComponent<UILabel>());
                _itemRelicInfoUILabels.Add(item.transform.Find("RelicInfo").GetComponent<UILabel>());
                _itemEnhanceLevelUILabels.Add(item.transform.Find("ELevel").GetComponent<UILabel>());
                _itemDiamondUITables.Add(item.transform.Find("Table").GetComponent<UITable>());
                UIEventListener listener = item.GetComponent<UIEventListener>();
                listener.onClick = OnClickItem;
            }
        }

        /// <summary>
        /// Frees cached textures first. It then hides borders, effects and tags and blanks every
        /// label, on the detail panel and on every cell, so nothing from an earlier opening shows
        /// before the data arrives.
        /// </summary>
        private void ResetUi()
        {
            FreeRes();
            CommonUtility.SetEquipDiamondInfo(IconJewelUITable, false, null);
            ItemBgBorderUITexture.enabled = false;
            ItemIconBorderUITexture.enabled = false;
            ItemBgBorder6UISprite.enabled = false;
            ItemIconBorder6UISprite.enabled = false;
            ItemIconEffectFrameSprite.gameObject.SetActive(false);
            ItemIconEffectCentreSprite.gameObject.SetActive(false);
            ItemCurTagUISprite.enabled = false;
            ItemAdvTagUISprite.enabled = false;
            ItemLevelUILabel.text = string.Empty;
            ItemPartUILabel.text = string.Empty;
            ItemNameUILabel.text = string.Empty;
            ItemBaseFightUILabel.text = string.Empty;
            ItemEnhanceFightUILabel.text = string.Empty;
            ItemBaseInfoUILabel.text = string.Empty;
            ItemRandomInfoLUILabel.text = string.Empty;
            ItemRandomInfoRUILabel.text = string.Empty;
            ItemRelicInfoUILabel.text = string.Empty;
            ItemEnhanceLevelUILabel.text = string.Empty;
            int cellNum = uiwc.GetCellNum();
            for (int i = 0; i < cellNum; i++)
            {
                CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[i], false, null);
                _itemBgBorderUITextures[i].enabled = false;
                _itemIconBorderUITextures[i].enabled = false;
                _itemBgBorder6UISprites[i].enabled = false;
                _itemIconBorder6UISprites[i].enabled = false;
                _itemIconEffectFrameSprites[i].gameObject.SetActive(false);
                _itemIconEffectCentreSprites[i].gameObject.SetActive(false);
                _itemCurTagUISprites[i].enabled = false;
                _itemAdvTagUISprites[i].enabled = false;
                _itemLevelUILabels[i].text = string.Empty;
                _itemPartUILabels[i].text = string.Empty;
                _itemNameUILabels[i].text = string.Empty;
                _itemBaseFightUILabels[i].text = string.Empty;
                _itemEnhanceFightUILabels[i].text = string.Empty;
                _itemBaseInfoUILabels[i].text = string.Empty;
                _itemRandomInfoLUILabels[i].text = string.Empty;
                _itemRandomInfoRUILabels[i].text = string.Empty;
                _itemRelicInfoUILabels[i].text = string.Empty;
                _itemEnhanceLevelUILabels[i].text = string.Empty;
            }
        }

        /// <summary>
        /// Rebuilds the candidate list from the current player's inventory, keeping only items
        /// whose template Part equals the opened equipment's Part.
        /// </summary>
        private void ReLoadData()
        {
            _dataEquipments.Clear();
            // With no opened equipment there is no part to filter by, so the list is left empty
            // and InitData shows the empty tip.
            if (_curEquipment == null)
            {
                return;
            }
            else
            {
                foreach (var item in SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments)
                {
                    if (_curEquipment.Template.Part == item.Value.Template.Part)
                    {
                        _dataEquipments.Add(item.Value);
                    }
                }
                // Negating CompareTo gives a descending order. Base fight points 120, 300 and 200
                // end up as 300, 200, 120, so index 0 has the most base points; UpdateItem relies
                // on this for the advance tag.
                _dataEquipments.Sort((x, y) =>
                {
                    return -x.BaseFightPoint.CompareTo(y.BaseFightPoint);
                });
            }
        }

        /// <summary>
        /// Loads the data before telling the wrap content how many entries exist, then fills the
        /// detail panel and sets or blanks the empty tip.
        /// </summary>
        private void InitData()
        {
            ReLoadData();
            // Must follow ReLoadData, because the count comes from the freshly rebuilt list.
            uiwc.Init(_dataEquipments.Count);
            UpdateCurrentEquipInfo();
            if (_dataEquipments.Count == 0)
            {
                EmptyTipUILabel.text = "主人！还没有新装备啊，不如去试试快速战斗？".@_();
            }
            else
            {
                EmptyTipUILabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Fills the detail panel for the opened equipment with the same layout rules as
        /// UpdateItem, with two differences: the current tag is always shown, and relic attributes
        /// are joined on one line. Returns at once when no equipment was opened.
        /// </summary>
        private void UpdateCurrentEquipInfo()
        {
            if (_curEquipment == null)
            {
                return;
            }
            CommonUtility.SetEquipDiamondInfo(IconJewelUITable, true, _curEquipment);
            SpriteTools.Instance.SetIconBGByRarity(ItemIconBgUISprite, _curEquipment.Template.Rarity);
            byte itemRarity = _curEquipment.Template.Rarity;
            CommonUtility.SetBorderColor(HSBShader, ItemBgBorderUITexture, ItemBgBorder6UISprite, itemRarity);
            CommonUtility.SetBorderColor(HSBShader, ItemIconBorderUITexture, ItemIconBorder6UISprite, itemRarity);
            // The attribute type picks the icon effects. Normal shows none, Superior only the
            // frame, and Rare both frame and centre; any other value leaves the effects as they
            // were.
            switch (_curEquipment.GetAttribType())
            {
                case EquipAttribType.Normal:
                    ItemIconEffectFrameSprite.gameObject.SetActive(false);
                    ItemIconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Superior:
                    ItemIconEffectFrameSprite.gameObject.SetActive(true);
                    ItemIconEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Rare:
                    ItemIconEffectFrameSprite.gameObject.SetActive(true);
                    ItemIconEffectCentreSprite.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
            ItemCurTagUISprite.enabled = true;
            ItemAdvTagUISprite.enabled = false;
            // The icon is cleared before the lookup, so a pending load shows nothing rather than
            // an earlier picture.
            ItemIconUITexture.mainTexture = null;
            string textureName = _curEquipment.Template.PictureSmall;
            // A cached key whose value is still null just assigns null here; OnTextureLoaded
            // assigns the real texture later.
            if (_itemTexture2Ds.ContainsKey(textureName))
            {
                ItemIconUITexture.mainTexture = _itemTexture2Ds[textureName];
            }
            else
            {
                // Adding the null placeholder before starting the coroutine stops a second request
                // for the same name while the first is still loading.
                _itemTexture2Ds.Add(textureName, null);
                StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, int>(textureName, OnTextureLoaded, true));
            }
            PlayerEquipmentTemplate equipTemplate = _curEquipment.Template;
            ItemLevelUILabel.text = "LV" + equipTemplate.Level;
            ItemPartUILabel.text = CommonUtility.GetEquipPartName(_curEquipment.Template.Part);
            ItemNameUILabel.text = "LV" + equipTemplate.Level + " " + equipTemplate.Name + " +" + _curEquipment.EnhanceLevel;
            ItemBaseFightUILabel.text = "基础战斗力".@_() + " " + _curEquipment.BaseFightPoint;
            ItemEnhanceFightUILabel.text = "强化战斗力".@_() + " " + _curEquipment.EnhanceFightPoint;
            // Each fixed attribute becomes one line, and every line ends in a newline.
            List<string> bInfo = new List<string>();
            foreach (var item in _curEquipment.FixedAttributes)
            {
                string attName = CommonUtility.GetFightAttributeName(item.Key);
                bInfo.Add(attName + "+ " + item.Value.TotalAttributeValue);
            }
            string baseInfo = string.Empty;
            for (int i = 0; i < bInfo.Count; i++)
            {
                baseInfo = baseInfo + bInfo[i] + "\n";
            }
            ItemBaseInfoUILabel.text = baseInfo;
            List<string> rInfo = new List<string>();
            foreach (var item in _curEquipment.RandomAttributes)
            {
                string attName = CommonUtility.GetFightAttributeName(item.Key);
                rInfo.Add(attName + "加成+ " + item.Value.TotalAttributeValue);
            }
            string randomInfoL = string.Empty;
            string randomInfoR = string.Empty;
            // Random attributes alternate between two columns by position. With four entries, the
            // first and third go to the left label and the second and fourth to the right.
            for (int i = 0; i < rInfo.Count; i++)
            {
                if (i % 2 == 0)
                {
                    randomInfoL = randomInfoL + rInfo[i] + "\n";
                }
                else
                {
                    randomInfoR = randomInfoR + rInfo[i] + "\n";
                }
            }
            ItemRandomInfoLUILabel.text = randomInfoL;
            ItemRandomInfoRUILabel.text = randomInfoR;
            ItemRandomInfoLUILabel.color = CommonUtility.GetColorByRarity(equipTemplate.Rarity);
            ItemRandomInfoRUILabel.color = CommonUtility.GetColorByRarity(equipTemplate.Rarity);
            // The relic text starts empty. The first entry writes a header from that entry's
            // Level, and every entry then appends its template description and value followed by a
            // percent sign. With no relic attributes the label stays empty.
            string relicInfo = string.Empty;
            foreach (var item in _curEquipment.RelicAttributes)
            {
                if (relicInfo == string.Empty)
                {
                    relicInfo = "{0}星神器".@_();
                    relicInfo = string.Format(relicInfo, item.Value.Level) + "\n";
                }
                RelicAttributeTemplate relicTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<RelicAttributeTemplate>(item.Key);
                relicInfo += relicTemplate.Description + " +" + item.Value.AttributeValue + "%  ";
            }
            ItemRelicInfoUILabel.text = relicInfo;
            ItemEnhanceLevelUILabel.text = "+" + _curEquipment.EnhanceLevel;
        }

        /// <summary>
        /// Handler for the wrap content's ItemUpdateEvent: fills the widgets of cell cellIndex from
        /// entry itemIndex of the sorted list.
        /// </summary>
        private void UpdateItem(int cellIndex, int itemIndex)
        {
            // -1 means the cell has no entry. The method returns without touching the widgets, so
            // whatever the cell showed before stays.
            if (itemIndex == -1)
            {
                return;
            }
            byte itemRarity = _dataEquipments[itemIndex].Template.Rarity;
            SpriteTools.Instance.SetIconBGByRarity(_itemIconBgUISprites[cellIndex], itemRarity);
            CommonUtility.SetBorderColor(HSBShader, _itemBgBorderUITextures[cellIndex], _itemBgBorder6UISprites[cellIndex], itemRarity);
            CommonUtility.SetBorderColor(HSBShader, _itemIconBorderUITextures[cellIndex], _itemIconBorder6UISprites[cellIndex], itemRarity);
            switch (_dataEquipments[itemIndex].GetAttribType())
            {
                case EquipAttribType.Normal:
                    _itemIconEffectFrameSprites[cellIndex].gameObject.SetActive(false);
                    _itemIconEffectCentreSprites[cellIndex].gameObject.SetActive(false);
                    break;
                case EquipAttribType.Superior:
                    _itemIconEffectFrameSprites[cellIndex].gameObject.SetActive(true);
                    _itemIconEffectCentreSprites[cellIndex].gameObject.SetActive(false);
                    break;
                case EquipAttribType.Rare:
                    _itemIconEffectFrameSprites[cellIndex].gameObject.SetActive(true);
                    _itemIconEffectCentreSprites[cellIndex].gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
            // Cells never show the current tag. The advance tag is cleared first and can be turned
            // on only for the first entry.
            _itemCurTagUISprites[cellIndex].enabled = false;
            _itemAdvTagUISprites[cellIndex].enabled = false;
            // Only entry 0, which has the most base points after sorting, may show the advance
            // tag. It shows always when no equipment was opened; otherwise only when its
            // TotalFightPoint is strictly greater than the opened piece's. For example, totals of
            // 900 against 850 show it, but 850 against 850 do not.
            if (itemIndex == 0)
            {
                if (_curEquipment == null)
                {
                    _itemAdvTagUISprites[cellIndex].enabled = true;
                }
                else
                {
                    _itemAdvTagUISprites[cellIndex].enabled = _dataEquipments[itemIndex].TotalFightPoint > _curEquipment.TotalFightPoint;
                }
            }
            // Same cache rule as the detail panel: a cached texture is used at once, and an
            // unknown name gets a null placeholder and a load.
            _itemIconUITextures[cellIndex].mainTexture = null;
            string textureName = _dataEquipments[itemIndex].Template.PictureSmall;
            if (_itemTexture2Ds.ContainsKey(textureName))
            {
                _itemIconUITextures[cellIndex].mainTexture = _itemTexture2Ds[textureName];
            }
            else
            {
                _itemTexture2Ds.Add(textureName, null);
                StartCoroutine(SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, int>(textureName, OnTextureLoaded, true));
            }
            PlayerEquipmentTemplate equipTemplate = _dataEquipments[itemIndex].Template;
            _itemLevelUILabels[cellIndex].text = "LV" + equipTemplate.Level;
            _itemPartUILabels[cellIndex].text = CommonUtility.GetEquipPartName(_dataEquipments[itemIndex].Template.Part);
            _itemNameUILabels[cellIndex].text = "LV" + equipTemplate.Level + " " + equipTemplate.Name + " +" + _dataEquipments[itemIndex].EnhanceLevel;
            _itemBaseFightUILabels[cellIndex].text = "基础战斗力".@_() + " " + _dataEquipments[itemIndex].BaseFightPoint;
            _itemEnhanceFightUILabels[cellIndex].text = "强化战斗力".@_() + " " + _dataEquipments[itemIndex].EnhanceFightPoint;
            List<string> bInfo = new List<string>();
            foreach (var item in _dataEquipments[itemIndex].FixedAttributes)
            {
                string attName = CommonUtility.GetFightAttributeName(item.Key);
                bInfo.Add(attName + "+ " + item.Value.TotalAttributeValue);
            }
            string baseInfo = string.Empty;
            for (int i = 0; i < bInfo.Count; i++)
            {
                baseInfo = baseInfo + bInfo[i] + "\n";
            }
            _itemBaseInfoUILabels[cellIndex].text = baseInfo;
            List<string> rInfo = new List<string>();
            foreach (var item in _dataEquipments[itemIndex].RandomAttributes)
            {
                string attName = CommonUtility.GetFightAttributeName(item.Key);
                rInfo.Add(attName + "加成+ " + item.Value.TotalAttributeValue);
            }
            string randomInfoL = string.Empty;
            string randomInfoR = string.Empty;
            for (int i = 0; i < rInfo.Count; i++)
            {
                if (i%2==0)
                {
                    randomInfoL = randomInfoL + rInfo[i] + "\n";
                }
                else
                {
                    randomInfoR = randomInfoR + rInfo[i] + "\n";
                }
            }
            _itemRandomInfoLUILabels[cellIndex].text = randomInfoL;
            _itemRandomInfoRUILabels[cellIndex].text = randomInfoR;
            _itemRandomInfoLUILabels[cellIndex].color = CommonUtility.GetColorByRarity(equipTemplate.Rarity);
            _itemRandomInfoRUILabels[cellIndex].color = CommonUtility.GetColorByRarity(equipTemplate.Rarity);
            string relicInfo = string.Empty;
            foreach (var item in _dataEquipments[itemIndex].RelicAttributes)
            {
                if (relicInfo == string.Empty)
                {
                    relicInfo = "{0}星神器".@_();
                    relicInfo = string.Format(relicInfo, item.Value.Level) + "\n";
                }
                RelicAttributeTemplate relicTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<RelicAttributeTemplate>(item.Key);
                // In a cell, each relic attribute ends in a newline, giving one line per
                // attribute, unlike the single line on the detail panel.
                relicInfo += relicTemplate.Description + " +" + item.Value.AttributeValue + "%\n";
            }
            _itemRelicInfoUILabels[cellIndex].text = relicInfo;
            _itemEnhanceLevelUILabels[cellIndex].text = "+" + _dataEquipments[itemIndex].EnhanceLevel;
            // Gem info is filled last, from the entry itself.
            CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[cellIndex], true, _dataEquipments[itemIndex]);
        }

        /// <summary>
        /// Completion callback for every texture load started here. It stores the result under its
        /// name, then assigns it to each cell and to the detail panel that still has no texture and
        /// whose equipment uses that picture name. Cells already holding a texture are left alone,
        /// and a cell recycled to another entry meanwhile is filled only if its present entry needs
        /// this picture.
        /// </summary>
        private void OnTextureLoaded(string texId, Texture2D o, string v, global::Dalnolio.Pokemon.ClientLibrary.Core.Resource.ResourceLoadResult result, int data)
        {
            _itemTexture2Ds[texId] = o;
            for (int i = 0; i < uiwc.GetCellNum(); i++)
            {
                int itemIndex = uiwc.GetItemIndexByCell(i);
                if (itemIndex != -1 && _itemIconUITextures[i].mainTexture == null && _dataEquipments[itemIndex].Template.PictureSmall == texId)
                {
                    _itemIconUITextures[i].mainTexture = _itemTexture2Ds[texId];
                }
            }
            if (_curEquipment != null && ItemIconUITexture.mainTexture == null && _curEquipment.Template.PictureSmall == texId)
            {
                ItemIconUITexture.mainTexture = _itemTexture2Ds[texId];
            }
        }

        /// <summary>
        /// Called when the replace request finishes. On any code other than Success it shows the
        /// error text for two seconds; in every case it then calls the close callback, so the page
        /// closes after both success and failure.
        /// </summary>
        private void ReplaceCallBack(GameErrorCode gec)
        {
            if (gec != GameErrorCode.Success)
            {
                string failedMessage = SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(gec);
                Manager.ShowTipBox(failedMessage, 2.0f);
            }
            _closeCallback.Invoke();
        }

        /// <summary>
        /// Turns a click into an equipment replace for the part of the clicked entry.
        /// </summary>
        private void OnClickItem(GameObject go)
        {
            // The cell number is read from the object's name with the prefix removed, so a child
            // named Item3 gives cell 3. A name with any other text would make int.Parse throw.
            int cell = int.Parse(go.name.Replace("Item", string.Empty));
            _selectIndex = uiwc.GetItemIndexByCell(cell);
            PlayerEquipment dataItem = _dataEquipments[_selectIndex];
            // The piece now worn on that part is looked up by the clicked item's Part, so the
            // replacement is built against what is actually equipped.
            PlayerEquipment currentItem = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.PlayerEquipments[dataItem.Template.Part];
            List<FastChangePlayerEquipmentInfo<PlayerEquipment>> dataList = GameLogic.AutoDressLogic.GetSingleReplaceDressList(currentItem, dataItem);
            // When the replace list needs gems moved, the player is asked first; otherwise the
            // change is checked and sent straight away.
            bool needGemSwap = GameLogic.AutoDressLogic.CheckNeedAutoDressWithJewel(dataList);
            if (needGemSwap)
            {
                Player myPlayer = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer;
                ulong silversmithCost;
                uint goldCost;
                List<TemplateWithCount> itemsRequired;
                // Costs come back through out parameters: silversmithCost, goldCost and the list
                // of required items.
                GameLogic.AutoDressLogic.CalculateChangeEquipmentCost(myPlayer.ItemInventory, dataList, out silversmithCost, out goldCost, out itemsRequired);
                string tipString1;
                int jCount = 0;
                string jColor = "00ff00";
                int jsCount = 0;
                string jsColor = "00ff00";
                int hCount = 0;
                string hColor = "00ff00";
                // Only gemstone charge items count. Each of three specific template ids sets its
                // own count and switches its color code to the second value when the inventory
                // lacks enough of it. Any id not matched leaves the counts at zero.
                foreach (var item in itemsRequired)
                {
                    PokemonItemTemplate itemTemplate = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonItemTemplate>(item.TemplateId);
                    if (itemTemplate.Type != ItemType.GemstoneChargeItem)
                    {
                        continue;
                    }
                    GameErrorCode itemcheck = SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.ItemInventory.HasEnoughItem(item.TemplateId, item.Count);
                    if (item.TemplateId.Equals("item0157"))
                    {
                        jCount = item.Count;
                        if (itemcheck != GameErrorCode.Success)
                        {
                            jColor = "ff0000";
                        }
                    }
                    if (item.TemplateId.Equals("item0158"))
                    {
                        jsCount = item.Count;
                        if (itemcheck != GameErrorCode.Success)
                        {
                            jsColor = "ff0000";
                        }
                    }
                    if (item.TemplateId.Equals("item0159"))
                    {
                        hCount = item.Count;
                        if (itemcheck != GameErrorCode.Success)
                        {
                            hColor = "ff0000";
                        }
                    }
                }
                string goldColor = "00ff00";
                // goldCost is compared with RealMoney, and silversmithCost with GameMoney. Falling
                // short on either changes that value's color code.
                if (SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.RealMoney < goldCost)
                {
                    goldColor = "ff0000";
                }
                // The top line appears only when goldCost is above zero.
                tipString1 = goldCost > 0 ? string.Format("[ffe50f]所需道具不足,需要花费[{0}]{1}[-]钻石补足道具".@_(), goldColor, goldCost) + "\n" : string.Empty;
                string silverColor = "00ff00";
                if (SingletonMonoBehaviourBase<ClientApplication>.Instance.CurrentPlayer.GameMoney < silversmithCost)
                {
                    silverColor = "ff0000";
                }
                string tipString2 = "[ffe50f]是否传承宝石至新装备,共需消耗[{0}]{1}[-]个金锤子,[{2}]{3}[-]个银锤子,[{4}]{5}[-]个铜锤子,金币[{6}]{7}[-],原装备宝石将继承到新装备".@_();
                // The format slots follow the argument order: {0}{1} take the item0159 color and
                // count, {2}{3} item0158, {4}{5} item0157, and {6}{7} the silversmith cost.
                string tipInfo = string.Format(tipString2, hColor, hCount, jsColor, jsCount, jColor, jCount, silverColor, silversmithCost);
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowMessageBox("宝石传承".@_(), tipString1 + tipInfo,
                    "是".@_(),
                    "否".@_(),
                    false,
                    false,
                    false,
                    () =>
                    {
                        // Confirming sends the list unchanged, with the gem move included.
                        StartCoroutine(GameLogic.AutoDressLogic.CoSendAutoDressRequest(dataList, ReplaceCallBack));
                    },
                    () =>
                    {
                        // Declining turns off IsSwapJewel on every entry and runs
                        // CheckCanChangeEquipment on the changed list. Only Success sends the
                        // request; any other code shows its error text.
                        for (int i = 0; i < dataList.Count; i++)
                        {
                            dataList[i].IsSwapJewel = false;
                        }
                        GameErrorCode error1 = GameLogic.AutoDressLogic.CheckCanChangeEquipment(dataList);
                        string failedMessage = SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(error1);
                        if (error1 == GameErrorCode.Success)
                        {
                            StartCoroutine(GameLogic.AutoDressLogic.CoSendAutoDressRequest(dataList, ReplaceCallBack));
                        }
                        else
                        {
                            Manager.ShowTipBox(failedMessage, 2.0f);
                        }
                    });
            }
            else
            {
                // No gem move needed: the same check-then-send path as the declining answer,
                // without touching IsSwapJewel.
                GameErrorCode error2 = GameLogic.AutoDressLogic.CheckCanChangeEquipment(dataList);
                string failedMessage = SingletonMonoBehaviourBase<GameManager>.Instance.GetGameErrorCodeString(error2);
                if (error2 == GameErrorCode.Success)
                {
                    StartCoroutine(GameLogic.AutoDressLogic.CoSendAutoDressRequest(dataList, ReplaceCallBack));
                }
                else
                {
                    Manager.ShowTipBox(failedMessage, 2.0f);
                }
            }
        }

        /// <summary>
        /// Detaches every icon texture first, then releases each loaded texture through the
        /// ResourceManager and empties the cache. After this, later updates request their textures
        /// again.
        /// </summary>
        private void FreeRes()
        {
            ItemIconUITexture.mainTexture = null;
            for (int i = 0; i < _itemIconUITextures.Count; i++)
            {
                _itemIconUITextures[i].mainTexture = null;
            }
            // Loops over a copy of the keys because entries are written inside the loop. Null
            // entries are loads still in flight and are skipped.
            List<string> keys = new List<string>(_itemTexture2Ds.Keys);
            foreach (string key in keys)
            {
                if (_itemTexture2Ds[key] != null)
                {
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(_itemTexture2Ds[key]);
                    _itemTexture2Ds[key] = null;
                }
            }
            _itemTexture2Ds.Clear();
        }
        #endregion

        /// <summary>
        /// Switches to the Properties page and passes the opened equipment back, so that page shows
        /// the same piece.
        /// </summary>
        public void OnClickBtnClose()
        {
            _showOtherPageCallback.Invoke(new PlayerEquipmentUIParameter() { ShowPage = PlayerEquipmentUIPages.Properties, Equipment = _curEquipment });
        }

        #region 事件
        /// <summary>
        /// BindEvent and UnBindEvent must stay paired: OnDestroyInternal undoes the subscription
        /// made in OnStartInternal.
        /// </summary>
        private void BindEvent()
        {
            uiwc.ItemUpdateEvent += UpdateItem;
        }

        private void UnBindEvent()
        {
            uiwc.ItemUpdateEvent -= UpdateItem;
        }
        #endregion

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// Runs on each start. It takes the equipment from a PlayerEquipmentUIParameter; any other
        /// parameter type leaves _curEquipment unchanged. It then caches cell widgets, blanks them,
        /// subscribes UpdateItem and loads the data last. Subscribing before InitData lets any
        /// ItemUpdateEvent raised while uiwc.Init runs reach UpdateItem.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            PlayerEquipmentUIParameter parameter = param as PlayerEquipmentUIParameter;
            if (parameter != null)
            {
                _curEquipment = parameter.Equipment;
            }
            InitUi();
            ResetUi();
            BindEvent();
            InitData();
        }

        protected override void OnDisableInternal()
        {
        }

        /// <summary>
        /// Removes the UpdateItem subscription and releases the cached textures.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            UnBindEvent();
            FreeRes();
        }

        /// <summary>
        /// The close button is found by child name and routed to OnClickBtnClose, which switches
        /// page rather than invoking the close callback.
        /// </summary>
        protected override void InitializeComponents()
        {
            // the handler the page's prefab wired
            UIEventListener.Get(transform.Find("BtnClose").gameObject).onClick = go => OnClickBtnClose();
        }

        /// <summary>
        /// No loading work is done: the coroutine ends at once.
        /// </summary>
        public override System.Collections.IEnumerator CoOnLoad(Dalnolio.Pokemon.ClientLibrary.Core.Definations.IUIParameter paramter)
        {
            yield break;
        }

        /// <summary>
        /// Stores the two callbacks the page invokes: the close one after a replace request
        /// finishes, and the page-switch one from the close button.
        /// </summary>
        public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
        {
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }
    }
}
