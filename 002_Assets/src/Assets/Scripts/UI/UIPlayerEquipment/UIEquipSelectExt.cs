/*
 * Shows a scrollable list of the player's equipment so one piece can be chosen, and sends the
 * choice back to whichever equipment page opened it. On start it reads the opening page and filter
 * from the parameter. It caches each pooled cell's child widgets and blanks them, then subscribes
 * UpdateItem to the wrap content's item-update event. Finally it loads the filtered equipment and
 * sizes the list. UpdateItem fills a recycled cell on request, and icons load asynchronously into
 * a path-keyed texture cache that OnTextureLoaded pushes into waiting cells. Item clicks and the
 * close button route through the callbacks from InitCallbacks, chosen by the opening page.
 */
using Assets.Scripts.UI.NGuiExtend;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    /// <summary>
    /// A page of the player-equipment UI group. Its behaviour is set entirely by _fromUIPages,
    /// which OnStartInternal takes from the parameter's PreviousPage.
    /// </summary>
    internal class UIEquipSelectExt : UIBase, IPlayerEquipmentUIGroupMember
    {
        /// <summary>
        /// Holds a fixed pool of cells that are reused while scrolling, so a cell index (0 to
        /// GetCellNum()-1) and an index into _dataEquipments are different things.
        /// GetItemIndexByCell maps the first to the second.
        /// </summary>
        public UIWrapContentItemExt uiwc;

        /// <summary>
        /// Holds the empty-list hint when the filtered list has no entries, and is blank otherwise.
        /// </summary>
        public UILabel EmptyTipUILabel;
        /// <summary>
        /// Set only when opened from SelfPokemon. It is handed back unchanged on both item click
        /// and close, so the calling page still knows which equipment was being replaced.
        /// </summary>
        private PlayerEquipment _oldEquipment;
        /// <summary>
        /// Comes from the start parameter and is passed as-is to GetFilterPlayerEquipmentList in
        /// ReLoadData.
        /// </summary>
        private IFilter<PlayerEquipment> _equipmentFilter;

        /// <summary>
        /// Icon cache keyed by the template's PictureSmall path. A key mapped to null means a load
        /// for that path has been started but has not finished, which stops other cells from
        /// starting a second load.
        /// </summary>
        private Dictionary<string, Texture2D> _itemTexture2Ds = new Dictionary<string, Texture2D>();
        /// <summary>
        /// This and the following widget lists are parallel arrays indexed by cell index. InitUi
        /// appends to all of them in the same order, once per cell.
        /// </summary>
        private List<UITexture> _itemBgBorderUITextures = new List<UITexture>();
        private List<UITexture> _itemIconUITextures = new List<UITexture>();
        private List<UITexture> _itemIconBorderUITextures = new List<UITexture>();
        private List<UISprite> _itemIconEffectFrameSprites = new List<UISprite>();
        private List<UISprite> _itemIconEffectCentreSprites = new List<UISprite>();
        private List<UISprite> _itemIconBgUISprites = new List<UISprite>();
        private List<UISprite> _itemBgBorder6UISprites = new List<UISprite>();
        private List<UISprite> _itemIconBorder6UISprites = new List<UISprite>();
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
        private List<UILabel> _itemEnhanceLevelUILabels = new List<UILabel>();
        private List<UILabel> _itemRelicInfoUILabels = new List<UILabel>();
        /// <summary>
        /// Equipment currently listed. UpdateItem, OnTextureLoaded and OnClickItem index into it
        /// with item indices obtained from uiwc.
        /// </summary>
        private List<PlayerEquipment> _dataEquipments = new List<PlayerEquipment>();
        /// <summary>
        /// Both callbacks are invoked directly by OnClickItem and OnClickBtnClose, so InitCallbacks
        /// has to run before the user can click anything.
        /// </summary>
        private Action _closeCallback;
        private Action<IUIParameter> _showOtherPageCallback;
        private List<UITable> _itemDiamondUITables = new List<UITable>();
        /// <summary>
        /// Defaults to Main. ReLoadData has no case for Main, so without a parameter the list stays
        /// empty and the empty hint is shown. Neither click handler acts for Main.
        /// </summary>
        private PlayerEquipmentUIPages _fromUIPages = PlayerEquipmentUIPages.Main;

        #region IUIEntity members
        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        protected override void OnEnableInternal()
        {

        }

        /// <summary>
        /// The order of these calls matters. ResetUi indexes the lists that InitUi fills. BindEvent
        /// runs before InitData so that item updates raised once uiwc.Init sizes the list reach
        /// UpdateItem.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            var uiParam = param as PlayerEquipmentUIParameter;
            if (uiParam != null)
            {
                // The page that opened this one becomes this page's mode for loading, clicking and
                // closing.
                _fromUIPages = uiParam.PreviousPage;
                if (_fromUIPages == PlayerEquipmentUIPages.SelfPokemon)
                {
                    _oldEquipment = uiParam.Equipment;
                }
                _equipmentFilter = uiParam.EquipmentFilter;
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
        /// Unsubscribes from uiwc before releasing the cached icon textures.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            UnBindEvent();
            FreeRes();
        }
        #region 其他

        /// <summary>
        /// Routes the close button to OnClickBtnClose, which decides where to go based on
        /// _fromUIPages.
        /// </summary>
        protected override void InitializeComponents()
        {
            // the handler the page's prefab wired
            UIEventListener.Get(transform.Find("BtnClose").gameObject).onClick = go => OnClickBtnClose();
        }



        #endregion
        #endregion

        #region IPlayerEquipmentGroupMember members

        /// <summary>
        /// Nothing is preloaded, so the coroutine ends immediately.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        /// <summary>
        /// Called by the owning group to supply the close and page-switch actions used later by the
        /// click handlers.
        /// </summary>
        public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
        {
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }

        #endregion

        #region private methods

        /// <summary>
        /// For every pooled cell, looks up the named children and stores their components at that
        /// cell's index. Transform.Find returns null for a missing name, so the prefab must contain
        /// every child named here. Each cell's own UIEventListener gets OnClickItem as its click
        /// handler.
        /// </summary>
        private void InitUi()
        {
            int totalCell = uiwc.GetCellNum();
            for (int i = 0; i < totalCell; i++)
            {
                var item = uiwc.GetChildItem(i);
                _itemBgBorderUITextures.Add(item.transform.Find("Bg").GetComponent<UITexture>());
                _itemIconUITextures.Add(item.transform.Find("Icon").GetComponent<UITexture>());
                _itemIconBorderUITextures.Add(item.transform.Find("Border").GetComponent<UITexture>());
                _itemIconEffectFrameSprites.Add(item.transform.Find("EffectFrameSprite").GetComponent<UISprite>());
                _itemIconEffectCentreSprites.Add(item.transform.Find("EffectCentreSprite").GetComponent<UISprite>());
                _itemIconBgUISprites.Add(item.transform.Find("IconBg").GetComponent<UISprite>());
                _itemBgBorder6UISprites.Add(item.transform.Find("Bg6").GetComponent<UISprite>());
                _itemIconBorder6UISprites.Add(item.transform.Find("Border6").GetComponent<UISprite>());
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
                _itemEnhanceLevelUILabels.Add(item.transform.Find("ELevel").GetComponent<UILabel>());
                _itemRelicInfoUILabels.Add(item.transform.Find("RelicInfo").GetComponent<UILabel>());
                _itemDiamondUITables.Add(item.transform.Find("Table").GetComponent<UITable>());
                var uiEventListener = item.GetComponent<UIEventListener>();
                uiEventListener.onClick = OnClickItem;
            }
        }

        /// <summary>
        /// Releases any cached icons first, then hides the borders, effects and tags and blanks
        /// every label. The result is that cells without data show nothing.
        /// </summary>
        private void ResetUi()
        {
            FreeRes();
            int totalCell = uiwc.GetCellNum();
            for (int i = 0; i < totalCell; i++)
            {
                CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[i], false, null);
                _itemBgBorderUITextures[i].enabled = false;
                _itemIconBorderUITextures[i].enabled = false;
                _itemIconEffectFrameSprites[i].gameObject.SetActive(false);
                _itemIconEffectCentreSprites[i].gameObject.SetActive(false);
                _itemBgBorder6UISprites[i].enabled = false;
                _itemIconBorder6UISprites[i].enabled = false;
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
                _itemEnhanceLevelUILabels[i].text = string.Empty;
                _itemRelicInfoUILabels[i].text = string.Empty;
            }

        }

        /// <summary>
        /// All four supported modes load through the same filter call. Any other mode leaves the
        /// list empty after Clear.
        /// </summary>
        private void ReLoadData()
        {
            _dataEquipments.Clear();
            switch (_fromUIPages)
            {
                case PlayerEquipmentUIPages.SelfPokemon:    // 更换装备
                    _dataEquipments = GameLogic.PlayerEquipmentLogic.GetFilterPlayerEquipmentList(_equipmentFilter);
                    break;
                case PlayerEquipmentUIPages.CanSmelt:
                    _dataEquipments = GameLogic.PlayerEquipmentLogic.GetFilterPlayerEquipmentList(_equipmentFilter);
                    break;
                case PlayerEquipmentUIPages.CanCombine:
                    _dataEquipments = GameLogic.PlayerEquipmentLogic.GetFilterPlayerEquipmentList(_equipmentFilter);
                    break;
                case PlayerEquipmentUIPages.EquipPool:
                    _dataEquipments = GameLogic.PlayerEquipmentLogic.GetFilterPlayerEquipmentList(_equipmentFilter);
                    break;
            }
        }

        /// <summary>
        /// uiwc is sized to the loaded count, so with zero entries no cell maps to an item.
        /// </summary>
        private void InitData()
        {
            ReLoadData();
            uiwc.Init(_dataEquipments.Count);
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
        /// 根据索引的初始化数据
        /// </summary>
        /// <param name="cellIndex">UI位置 0 - uiwc.GetCellNum()</param>
        /// <param name="itemIndex">子项索引</param>
        private void UpdateItem(int cellIndex, int itemIndex)
        {
            // uiwc reports -1 for a cell that has no item behind it, and that cell is left as it
            // is.
            if (itemIndex == -1)
                return;
            CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[cellIndex], true, _dataEquipments[itemIndex]);

            // Rarity drives the icon background, both border colours and the colour of the
            // random-attribute text below.
            byte rarity = _dataEquipments[itemIndex].Template.Rarity;

            SpriteTools.Instance.SetIconBGByRarity(_itemIconBgUISprites[cellIndex], rarity);


            CommonUtility.SetBorderColor(HSBShader, _itemBgBorderUITextures[cellIndex], _itemBgBorder6UISprites[cellIndex], rarity);
            CommonUtility.SetBorderColor(HSBShader, _itemIconBorderUITextures[cellIndex], _itemIconBorder6UISprites[cellIndex], rarity);
            // Common shows no effect, Combined shows only the frame, and Advance shows both the
            // frame and the centre.
            switch (_dataEquipments[itemIndex].GetAttribType())
            {
                case EquipAttribType.Common:
                    _itemIconEffectFrameSprites[cellIndex].gameObject.SetActive(false);
                    _itemIconEffectCentreSprites[cellIndex].gameObject.SetActive(false);
                    break;
                case EquipAttribType.Combined:
                    _itemIconEffectFrameSprites[cellIndex].gameObject.SetActive(true);
                    _itemIconEffectCentreSprites[cellIndex].gameObject.SetActive(false);
                    break;
                case EquipAttribType.Advance:
                    _itemIconEffectFrameSprites[cellIndex].gameObject.SetActive(true);
                    _itemIconEffectCentreSprites[cellIndex].gameObject.SetActive(true);
                    break;
            }

            // 绿色角标
            _itemCurTagUISprites[cellIndex].enabled = false;
            _itemAdvTagUISprites[cellIndex].enabled = false;
            // Both tags are cleared first because the cell may be reused from another item. Only
            // the item at index 0 gets the advance tag, and only in EquipPool mode. CurTag is
            // never turned on here.
            if (itemIndex == 0 && _fromUIPages == PlayerEquipmentUIPages.EquipPool)
            {
                _itemAdvTagUISprites[cellIndex].enabled = true;
            }


            // Clears the icon first so a recycled cell does not keep the previous item's picture
            // while this one loads.
            _itemIconUITextures[cellIndex].mainTexture = null;
            var texPath = _dataEquipments[itemIndex].Template.PictureSmall;
            // If the key exists but its value is still null because a load is in flight, the icon
            // stays empty. OnTextureLoaded fills it when that load completes.
            if (_itemTexture2Ds.ContainsKey(texPath))
            {
                _itemIconUITextures[cellIndex].mainTexture = _itemTexture2Ds[texPath];
            }
            else
            {
                // Reserves the path with a null entry before loading, so other cells using the
                // same picture do not start a duplicate load.
                _itemTexture2Ds.Add(texPath, null);
                StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(texPath, OnTextureLoaded));
            }

            var template = _dataEquipments[itemIndex].Template;

            _itemLevelUILabels[cellIndex].text = "LV" + template.Level;
            _itemPartUILabels[cellIndex].text = CommonUtility.GetEquipPartName(_dataEquipments[itemIndex].Template.Part);
            // For example, Level 30, Name "Sword" and EnhanceLevel 5 produce "LV30 Sword +5".
            _itemNameUILabels[cellIndex].text = "LV" + template.Level + " " + template.Name + " +" + _dataEquipments[itemIndex].EnhanceLevel;
            _itemBaseFightUILabels[cellIndex].text = "基础战斗力".@_() + " " + _dataEquipments[itemIndex].BaseFightPoint;
            _itemEnhanceFightUILabels[cellIndex].text = "强化战斗力".@_() + " " + _dataEquipments[itemIndex].EnhanceFightPoint;

            // 固定属性
            List<string> fixs = new List<string>();
            // Builds one line per fixed attribute in the form "name+ value". Each line ends with a
            // newline, including the last.
            foreach (var item in _dataEquipments[itemIndex].FixedAttributes)
            {
                var attName = CommonUtility.GetFightAttributeName(item.Key);

                fixs.Add(attName + "+ " + item.Value.TotalAttributeValue);
            }
            var sumFix = string.Empty;
            for (int i = 0; i < fixs.Count; i++)
            {
                sumFix += fixs[i] + "\n";
            }

            _itemBaseInfoUILabels[cellIndex].text = sumFix;

            // 随机属性
            List<string> randoms = new List<string>();
            foreach (var item in _dataEquipments[itemIndex].RandomAttributes)
            {
                var attName = CommonUtility.GetFightAttributeName(item.Key);

                randoms.Add(attName + "加成+ " + item.Value.TotalAttributeValue);
            }

            var sumRandomL = string.Empty;
            var sumRandomR = string.Empty;
            // Random attributes alternate between two columns. Even positions go left and odd
            // positions go right, so five attributes give three lines on the left (0, 2, 4) and
            // two on the right (1, 3).
            for (int i = 0; i < randoms.Count; i++)
            {
                if (i % 2 == 0)
                {
                    sumRandomL += randoms[i] + "\n";
                }
                else
                {
                    sumRandomR += randoms[i] + "\n";
                }
            }

            _itemRandomInfoLUILabels[cellIndex].text = sumRandomL;
            _itemRandomInfoRUILabels[cellIndex].text = sumRandomR;
            _itemRandomInfoLUILabels[cellIndex].color = CommonUtility.GetColorByRarity(template.Rarity);
            _itemRandomInfoRUILabels[cellIndex].color = CommonUtility.GetColorByRarity(template.Rarity);

            // 神器属性
            string relicInfo = string.Empty;
            // The header is formatted from the first relic entry's Level only. After it comes one
            // line per entry of the form "description +value%". With Level 3 and a value of 12,
            // the output is the formatted header for 3 followed by "description +12%". No relic
            // attributes leaves the label blank.
            foreach (var item in _dataEquipments[itemIndex].RelicAttributes)
            {
                if (relicInfo == string.Empty)
                {
                    relicInfo = "{0}星神器".@_();
                    relicInfo = string.Format(relicInfo, item.Value.Level) + "\n";
                }
                RelicAttributeTemplate relicTemplate = TemplateManager.Instance.FindTemplateFromCache<RelicAttributeTemplate>(item.Key);
                relicInfo += relicTemplate.Description + " +" + item.Value.AttributeValue + "%\n";
            }
            _itemRelicInfoUILabels[cellIndex].text = relicInfo;

            _itemEnhanceLevelUILabels[cellIndex].text = "+" + _dataEquipments[itemIndex].EnhanceLevel;
        }

        /// <summary>
        /// Stores the loaded texture under its path, which also re-adds the key if FreeRes cleared
        /// the cache during the load. It then scans the visible cells and fills only those whose
        /// icon is still empty and whose current item uses this same path. Cells scrolled onto
        /// other items are skipped.
        /// </summary>
        private void OnTextureLoaded(string texId, Texture2D o, string assetBundlepath, ResourceLoadResult result, int data)
        {
            _itemTexture2Ds[texId] = o;
            // 刷新图像
            for (int i = 0; i < uiwc.GetCellNum(); i++)
            {
                var index = uiwc.GetItemIndexByCell(i);
                if (index == -1)
                    continue;
                if (_itemIconUITextures[i].mainTexture == null && _dataEquipments[index].Template.PictureSmall == texId)
                {
                    _itemIconUITextures[i].mainTexture = _itemTexture2Ds[texId];
                }
            }
        }

        /// <summary>
        /// Cells are expected to be named "Item" followed by their cell index, so "Item3" gives
        /// cell 3, which is then mapped to an item index. int.Parse throws on a name that does not
        /// follow this pattern.
        /// </summary>
        private void OnClickItem(GameObject go)
        {
            var index = int.Parse(go.name.Replace("Item", string.Empty));
            var itemIndex = uiwc.GetItemIndexByCell(index);
            switch (_fromUIPages)
            {
                case PlayerEquipmentUIPages.SelfPokemon: //选择完毕返回
                {
                    // Returns to the SelfPokemon page with the equipment being replaced
                    // (Equipment) and the chosen one (Equipment2).
                    _showOtherPageCallback(new PlayerEquipmentUIParameter()
                    {
                        ShowPage = _fromUIPages,
                        Equipment = _oldEquipment,
                        Equipment2 = _dataEquipments[itemIndex]
                    });
                    break;
                }
                case PlayerEquipmentUIPages.CanSmelt: // 装备强化
                {
                    // The selection is handed to the equipment logic before returning to the
                    // enhance page.
                    GameLogic.PlayerEquipmentLogic.SelectEquipmentCallback(_dataEquipments[itemIndex]);
                    _showOtherPageCallback(new PlayerEquipmentUIParameter()
                    {
                        ShowPage = _fromUIPages,
                        PreviousPage = PlayerEquipmentUIPages.SelfPokemonDetail
                    });
                    break;
                }
                case PlayerEquipmentUIPages.CanCombine: // 装备锻造
                {
                    // Returns to the combine page with the chosen equipment as its Equipment.
                    _showOtherPageCallback(new PlayerEquipmentUIParameter()
                    {
                        ShowPage = _fromUIPages,
                        Equipment = _dataEquipments[itemIndex],
                        PreviousPage = PlayerEquipmentUIPages.SelfPokemonDetail
                    });
                    break;
                }
                case PlayerEquipmentUIPages.EquipPool: // 专属军备
                {
                    var selectEquipment = _dataEquipments[itemIndex];
                    // In EquipPool mode the selection goes out as an event, and the page closes
                    // instead of switching to another page.
                    UIEventHolder.OnSelectPlayerEquipFinished(selectEquipment);
                    _closeCallback();
                    break;
                }
            }
        }

        /// <summary>
        /// Unbinds every icon before destroying the textures. The keys are copied first because
        /// assigning through the indexer while enumerating Keys directly would invalidate the
        /// enumerator. Null entries (loads still in flight) are skipped, and Clear then drops every
        /// key, including those placeholders.
        /// </summary>
        private void FreeRes()
        {
            for (int i = 0; i < _itemIconUITextures.Count; i++)
            {
                _itemIconUITextures[i].mainTexture = null;
            }

            var keys = new List<string>(_itemTexture2Ds.Keys);
            foreach (var key in keys)
            {
                if (_itemTexture2Ds[key] != null)
                {
                    ResourceManager.Instance.DestroyCachedResource(_itemTexture2Ds[key]);
                    _itemTexture2Ds[key] = null;
                }

            }
            _itemTexture2Ds.Clear();

        }
        #endregion
        /// <summary>
        /// Closing mirrors OnClickItem but carries no new selection. SelfPokemon gets back only the
        /// old equipment, CanCombine gets a null Equipment, and EquipPool simply closes.
        /// </summary>
        public void OnClickBtnClose()
        {
            switch (_fromUIPages)
            {
                case PlayerEquipmentUIPages.CanSmelt:
                    _showOtherPageCallback(new PlayerEquipmentUIParameter()
                    {
                        ShowPage = _fromUIPages,
                        PreviousPage = PlayerEquipmentUIPages.SelfPokemonDetail
                    });
                    break;
                case PlayerEquipmentUIPages.SelfPokemon:
                    _showOtherPageCallback(new PlayerEquipmentUIParameter()
                    {
                        ShowPage = _fromUIPages,
                        Equipment = _oldEquipment
                    });
                    break;
                case PlayerEquipmentUIPages.CanCombine:
                    _showOtherPageCallback(new PlayerEquipmentUIParameter()
                    {
                        ShowPage = _fromUIPages,
                        Equipment = null,
                        PreviousPage = PlayerEquipmentUIPages.SelfPokemonDetail
                    });
                    break;
                case PlayerEquipmentUIPages.EquipPool:
                    _closeCallback();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 绑定UI事件
        /// </summary>
        private void BindEvent()
        {
            // Lets uiwc ask this page to fill a cell each time it assigns an item to that cell.
            uiwc.ItemUpdateEvent += UpdateItem;
        }
        /// <summary>
        /// 主动注销UI事件
        /// </summary>
        private void UnBindEvent()
        {
            // Paired with BindEvent, so that uiwc stops calling into this page once it is
            // destroyed.
            uiwc.ItemUpdateEvent -= UpdateItem;
        }
    }
}
