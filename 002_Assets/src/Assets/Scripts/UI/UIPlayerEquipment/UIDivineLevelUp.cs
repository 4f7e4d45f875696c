/*
 * Runs a panel where one equipment item absorbs up to six others placed in slots, and shows the
 * target's relic level, experience bar and gold cost. The target and the slot choices live in
 * static fields, so they persist when the page starts again. Arriving from the divine list sets a
 * new target and empties the slots. Returning from the equipment selection page writes the picked
 * item into the slot whose index was stored on click. OnStartInternal rebuilds slot references,
 * resets the view and repaints it through InitData, UpdateSelectedItems and UpdateEquipInfo;
 * eating runs a local check, sends a request and applies the result in a callback.
 */
namespace Assets.Scripts.UI.UIPlayerEquipment
{
    #region

    using Dalnolio.Pokemon.ClientLibrary.Core;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters;
    using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UI.Tools;
    using UnityEngine;
    using Dalnolio.Pokemon.ServerClientShared.Definations;

    #endregion

    /// <summary>
    /// Acts as one page of the player equipment group; the group supplies its close and page-switch
    /// callbacks through IPlayerEquipmentUIGroupMember.
    /// </summary>
    internal class UIDivineLevelUp : UIBase, IPlayerEquipmentUIGroupMember
    {
        public UITable IconJewelUITable;

        public UILabel TipUILabel;

        public UILabel RelicLevelUILabel;

        public UILabel ExpUILabel;

        public UILabel CostUILabel;

        public UIProgressBar ExpUIProgressBar;

        public UISprite ExpBarUISprite;

        public UISprite ExpLightUISprite;

        public UILabel NameUILabel;

        public UILabel LevelUILabel;

        public UILabel PartUILabel;

        public UILabel EnhanceLevelUILabel;

        public UISprite DesIconBgUISprite;

        public UITexture DesIconUITexture;

        public UITexture DesBorderUITexture;

        public UISprite DesBorder6UISprite;

        public UISprite DesEffectFrameSprite;

        public UISprite DesEffectCentreSprite;

        #region Private Fields

        /// <summary>
        /// The per-slot lists below are filled together in one loop in InitUi, so index i in each
        /// list refers to the child named Item(i + 1).
        /// </summary>
        private readonly List<UITable> _itemDiamondUITables = new List<UITable>();

        /// <summary>
        /// Number of consumable slots. It bounds each per-slot loop and the auto-fill in
        /// OnClickBtnFilter, and has to match the Item children of the prefab.
        /// </summary>
        private int _itemCount = 6;

        private readonly List<UISprite> _itemIconBgUISprites = new List<UISprite>();

        private readonly List<UITexture> _itemIconUITextures = new List<UITexture>();

        private readonly List<UITexture> _itemBorderUITextures = new List<UITexture>();

        private readonly List<UISprite> _itemBorder6UISprites = new List<UISprite>();

        /// <summary>
        /// Holds the loaded icon for each slot so FreeItemRes can return it to the resource
        /// manager; null means nothing is loaded there.
        /// </summary>
        private readonly List<Texture2D> _itemTexture2Ds = new List<Texture2D>();

        private readonly List<UISprite> _itemEffectFrameSprites = new List<UISprite>();

        private readonly List<UISprite> _itemEffectCentreSprites = new List<UISprite>();

        /// <summary>
        /// Rebuilt on each click of an empty slot so the selection page leaves out the target and
        /// the items already chosen.
        /// </summary>
        private readonly HashSet<Guid> _exceptEquipmentIds = new HashSet<Guid>();

        private Texture2D _desTexture2D;

        /// <summary>
        /// One entry per slot, null for an empty slot. Because it is static, it survives while the
        /// player leaves for the selection page and this page is started again.
        /// </summary>
        private static readonly List<PlayerEquipment> _dataEquipments = new List<PlayerEquipment>();

        /// <summary>
        /// Compact copy of the filled slots, taken in OnClickBtnEat; EatCallBack passes this same
        /// list on once the server replies.
        /// </summary>
        private List<PlayerEquipment> _dataEquipmentsExt = new List<PlayerEquipment>();

        /// <summary>
        /// The item that absorbs the others. It is static, so it stays set when the page returns
        /// from the selection page, whose parameter carries the picked item instead.
        /// </summary>
        private static PlayerEquipment _curEquipment;

        /// <summary>
        /// Slot last clicked, kept so the item returned from the selection page lands in that slot.
        /// </summary>
        private static int _dataEquipIndex;

        /// <summary>
        /// Set by CheckCanRelicEquipmentEat in OnClickBtnEat and handed to RelicEquipmentEat after
        /// the server answers OK.
        /// </summary>
        private uint _needGold;

        private PlayerEquipmentUIPages _fromUIPages = PlayerEquipmentUIPages.DivineList;

        private Action _closeCallback;

        private Action<IUIParameter> _showOtherPageCallback;

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds children Item1 to Item6 by name and caches their widgets; each child also gets a
        /// click listener, and OnClickItem recovers the slot from that same name.
        /// </summary>
        private void InitUi()
        {
            TipUILabel.text = @"熔炼装备将获得熔炼值,同时可能获得更高品质装备".@_();

            for (var i = 0; i < _itemCount; i++)
            {
                var item = transform.Find("Item" + (i + 1));

                _itemIconBgUISprites.Add(item.Find("IconBg").GetComponent<UISprite>());
                _itemIconUITextures.Add(item.Find("Icon").GetComponent<UITexture>());
                _itemBorderUITextures.Add(item.Find("Border").GetComponent<UITexture>());
                _itemBorder6UISprites.Add(item.Find("Border6").GetComponent<UISprite>());
                _itemEffectFrameSprites.Add(item.Find("EffectFrameSprite").GetComponent<UISprite>());
                _itemEffectCentreSprites.Add(item.Find("EffectCentreSprite").GetComponent<UISprite>());
                // Null placeholder keeps the texture list as long as the widget lists so it can be
                // indexed by slot later.
                _itemTexture2Ds.Add(null);

                _itemDiamondUITables.Add(item.gameObject.transform.Find("Table").GetComponent<UITable>());

                var listener = item.gameObject.AddComponent<UIEventListener>();

                listener.onClick = OnClickItem;
            }
        }

        /// <summary>
        /// Returns the view to a blank state and releases loaded textures; InitData repaints it
        /// afterwards.
        /// </summary>
        private void ResetUi()
        {
            FreeRes();

            CommonUtility.SetEquipDiamondInfo(IconJewelUITable, false, null);

            RelicLevelUILabel.text = @"神器等级：".@_();
            ExpUILabel.text = @"经验：".@_();
            CostUILabel.text = string.Empty;

            ExpUIProgressBar.value = 0;
            ExpLightUISprite.enabled = false;

            NameUILabel.text = string.Empty;
            LevelUILabel.text = string.Empty;
            PartUILabel.text = string.Empty;
            EnhanceLevelUILabel.text = string.Empty;

            DesBorderUITexture.enabled = false;
            DesBorder6UISprite.enabled = false;
            DesEffectFrameSprite.gameObject.SetActive(false);
            DesEffectCentreSprite.gameObject.SetActive(false);

            for (var i = 0; i < _itemCount; i++)
            {
                _itemBorderUITextures[i].enabled = false;
                _itemBorder6UISprites[i].enabled = false;
                _itemEffectFrameSprites[i].gameObject.SetActive(false);
                _itemEffectCentreSprites[i].gameObject.SetActive(false);

                CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[i], false, null);
            }
        }

        /// <summary>
        /// Clears the target icon and releases its cached texture, then the texture of every slot.
        /// </summary>
        private void FreeRes()
        {
            DesIconUITexture.mainTexture = null;

            if (_desTexture2D != null)
            {
                ResourceManager.Instance.DestroyCachedResource(_desTexture2D);
                _desTexture2D = null;
            }

            FreeAllItems();
        }

        private void FreeAllItems()
        {
            for (var i = 0; i < _itemIconUITextures.Count; i++)
            {
                FreeItemRes(i);
            }
        }

        private void FreeItemRes(int index)
        {
            _itemIconUITextures[index].mainTexture = null;

            // A slot index with a widget but no texture entry stops here after the icon is
            // cleared.
            if (index >= _itemTexture2Ds.Count)
            {
                return;
            }

            if (_itemTexture2Ds[index] != null)
            {
                ResourceManager.Instance.DestroyCachedResource(_itemTexture2Ds[index]);
                _itemTexture2Ds[index] = null;
            }
        }

        private void UpdateEquipInfo()
        {
            EnhanceLevelUILabel.text = "+" + _curEquipment.EnhanceLevel;
            NameUILabel.text = _curEquipment.Template.Name;
            LevelUILabel.text = "LV" + _curEquipment.Template.Level;
            PartUILabel.text = CommonUtility.GetEquipPartName(_curEquipment.Template.Part);
            // Shows the level of the first relic attribute in the equipment's dictionary, so at
            // least one entry is required.
            RelicLevelUILabel.text = @"神器等级：".@_() + " LV" + _curEquipment.RelicAttributes.Values.ElementAt(0).Level;

            var needExp = PlayerEquipmentLogic.GetNeedRelicExpToNextLevel(_curEquipment);

            // Bar fraction from current and needed experience: for example 30 of 120 gives 0.25.
            var exp = (float)_curEquipment.RelicExp / needExp;

            ExpUILabel.text = @"经验：".@_() + " " + _curEquipment.RelicExp + "/" + needExp;

            // Cost counts only filled slots, so the shown gold follows the current selection and
            // changes as slots are filled or emptied.
            var selectedEquipments = new List<PlayerEquipment>();
            foreach (var item in _dataEquipments)
            {
                if (item != null)
                {
                    selectedEquipments.Add(item);
                }
            }

            var needCost = PlayerEquipmentLogic.GetEatNeedGold(_curEquipment, selectedEquipments);

            var currentCost = ClientApplication.Instance.CurrentPlayer.GameMoney;

            CostUILabel.text = "金币".@_() + needCost + " （" + "当前拥有：".@_() + currentCost + "）";

            ExpUIProgressBar.value = exp;

            ExpLightUISprite.enabled = true;
            // The light marker follows the filled end of the bar: a 400-wide bar at 0.25 gives a
            // width of 100, putting the marker at x = -295.
            var width = ExpBarUISprite.width * ExpUIProgressBar.value;
            var position = ExpLightUISprite.transform.localPosition;
            ExpLightUISprite.transform.localPosition = new Vector3(-395f + width, position.y, position.z);
        }

        /// <summary>
        /// Paints the target's diamond info, its small picture loaded asynchronously, its rarity
        /// background and border, and its effect sprites, then hands on to UpdateSelectedItems for
        /// the slots and text.
        /// </summary>
        private void InitData()
        {
            CommonUtility.SetEquipDiamondInfo(IconJewelUITable, true, _curEquipment);

            var url = _curEquipment.Template.PictureSmall;
            StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(url, (id, o, version, result, data) =>
            {
                // A failed load leaves the icon empty; nothing retries it.
                if (result != ResourceLoadResult.Success)
                {
                    return;
                }

                _desTexture2D = o;

                DesIconUITexture.mainTexture = _desTexture2D;
            }, true, false, false, null));

            var rarity = _curEquipment.Template.Rarity;

            SpriteTools.Instance.SetIconBGByRarity(DesIconBgUISprite, rarity);
            CommonUtility.SetBorderColor(HSBShader, DesBorderUITexture, DesBorder6UISprite, rarity);

            // Normal shows no effect sprite, Except only the frame, Unique both frame and centre;
            // the slots use the same mapping.
            switch (_curEquipment.GetAttribType())
            {
                case EquipAttribType.Normal:
                    DesEffectFrameSprite.gameObject.SetActive(false);
                    DesEffectCentreSprite.gameObject.SetActive(false);
                    break;

                case EquipAttribType.Except:
                    DesEffectFrameSprite.gameObject.SetActive(true);
                    DesEffectCentreSprite.gameObject.SetActive(false);
                    break;
                case EquipAttribType.Unique:
                    DesEffectFrameSprite.gameObject.SetActive(true);
                    DesEffectCentreSprite.gameObject.SetActive(true);
                    break;
            }

            UpdateSelectedItems();
        }

        /// <summary>
        /// Sets or clears each slot's visuals from _dataEquipments and then refreshes labels and
        /// cost; _dataEquipments must already hold _itemCount entries.
        /// </summary>
        private void UpdateSelectedItems()
        {
            for (var i = 0; i < _itemCount; i++)
            {
                if (_dataEquipments[i] != null)
                {
                    CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[i], true, _dataEquipments[i]);

                    var url = _dataEquipments[i].Template.PictureSmall;
                    // The slot index goes in as the load's data argument and comes back as data,
                    // so each callback stores its texture in the slot it was started for.
                    StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(url, (id, o, version, result, data) =>
                    {
                        if (result != ResourceLoadResult.Success)
                        {
                            return;
                        }

                        _itemTexture2Ds[data] = o;

                        _itemIconUITextures[data].mainTexture = _itemTexture2Ds[data];
                    }, true, false, false, i));

                    var rarity = _dataEquipments[i].Template.Rarity;

                    _itemIconBgUISprites[i].enabled = true;
                    SpriteTools.Instance.SetIconBGByRarity(_itemIconBgUISprites[i], rarity);

                    CommonUtility.SetBorderColor(HSBShader, _itemBorderUITextures[i], _itemBorder6UISprites[i], rarity);

                    switch (_dataEquipments[i].GetAttribType())
                    {
                        case EquipAttribType.Normal:
                            _itemEffectFrameSprites[i].gameObject.SetActive(false);
                            _itemEffectCentreSprites[i].gameObject.SetActive(false);
                            break;

                        case EquipAttribType.Except:
                            _itemEffectFrameSprites[i].gameObject.SetActive(true);
                            _itemEffectCentreSprites[i].gameObject.SetActive(false);
                            break;
                        case EquipAttribType.Unique:
                            _itemEffectFrameSprites[i].gameObject.SetActive(true);
                            _itemEffectCentreSprites[i].gameObject.SetActive(true);
                            break;
                    }
                }
                else
                {
                    _itemIconBgUISprites[i].enabled = false;

                    CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[i], false, null);

                    _itemBorderUITextures[i].enabled = false;
                    _itemBorder6UISprites[i].enabled = false;
                    _itemEffectFrameSprites[i].gameObject.SetActive(false);
                    _itemEffectCentreSprites[i].gameObject.SetActive(false);
                }
            }

            UpdateEquipInfo();
        }

        /// <summary>
        /// The slot index comes from the object's name, so Item3 gives 2. Clicking a filled slot
        /// empties it; clicking an empty slot opens the selection page.
        /// </summary>
        private void OnClickItem(GameObject go)
        {
            _dataEquipIndex = int.Parse(go.name.Replace("Item", string.Empty)) - 1;

            if (_dataEquipments[_dataEquipIndex] != null)
            {
                _itemIconBgUISprites[_dataEquipIndex].enabled = false;

                CommonUtility.SetEquipDiamondInfo(_itemDiamondUITables[_dataEquipIndex], false, null);

                _itemBorderUITextures[_dataEquipIndex].enabled = false;
                _itemBorder6UISprites[_dataEquipIndex].enabled = false;
                _itemEffectFrameSprites[_dataEquipIndex].gameObject.SetActive(false);
                _itemEffectCentreSprites[_dataEquipIndex].gameObject.SetActive(false);

                // The texture is released and the slot nulled before UpdateEquipInfo, so the cost
                // shown drops the removed item.
                FreeItemRes(_dataEquipIndex);
                _dataEquipments[_dataEquipIndex] = null;
                UpdateEquipInfo();
            }
            else
            {
                // The exclude set holds the target and every filled slot, so the selection page
                // cannot offer the same item twice.
                _exceptEquipmentIds.Clear();

                _exceptEquipmentIds.Add(_curEquipment.Id);

                foreach (var item in _dataEquipments.Where(item => item != null))
                {
                    _exceptEquipmentIds.Add(item.Id);
                }

                // Construct filter for player's equipments
                IFilter<PlayerEquipment> parentFilter = new EmptyFilter();

                // Each filter wraps the one before: candidates eligible for relic eating, minus
                // the excluded IDs, then sorted.
                parentFilter = new RelicFilter(parentFilter, PlayerEquipmentOperations.RelicType.EquipmentEat);
                parentFilter = new ExcludeFilter(parentFilter, _exceptEquipmentIds);
                parentFilter = new SortFilter(parentFilter, true);

                // The selection page comes back through OnStartInternal with PreviousPage
                // EquipSelect, and _dataEquipIndex still names this slot.
                _showOtherPageCallback(new PlayerEquipmentUIParameter
                {
                    ShowPage = PlayerEquipmentUIPages.EquipSelect,
                    PreviousPage = PlayerEquipmentUIPages.DivineLevelUp,
                    EquipmentFilter = parentFilter
                });
            }
        }

        #endregion

        #region Button Click

        /// <summary>
        /// Slots are emptied before control goes back to the group.
        /// </summary>
        public void OnClickBtnClose()
        {
            ClearSelectState();
            _closeCallback();
        }

        /// <summary>
        /// Auto-fills the slots with the first eligible sorted items, excluding only the target,
        /// and replaces any earlier picks. For example, 4 candidates fill Item1 to Item4 and leave
        /// Item5 and Item6 empty.
        /// </summary>
        public void OnClickBtnFilter()
        {
            var exceptEquipmentIds = new HashSet<Guid>();

            exceptEquipmentIds.Add(_curEquipment.Id);

            // Construct filter for player's equipments
            IFilter<PlayerEquipment> parentFilter = new EmptyFilter();

            parentFilter = new RelicFilter(parentFilter, PlayerEquipmentOperations.RelicType.EquipmentEat);
            parentFilter = new ExcludeFilter(parentFilter, exceptEquipmentIds);
            parentFilter = new SortFilter(parentFilter, true);

            var allEquipmentsFiltered = PlayerEquipmentLogic.GetFilterPlayerEquipmentList(parentFilter);

            var count = allEquipmentsFiltered.Count < _itemCount ? allEquipmentsFiltered.Count : _itemCount;

            _dataEquipments.Clear();

            for (var i = 0; i < count; i++)
            {
                _dataEquipments.Add(allEquipmentsFiltered[i]);
            }

            // Padding keeps the list at _itemCount entries, which UpdateSelectedItems indexes
            // directly.
            for (var i = count; i < _itemCount; i++)
            {
                _dataEquipments.Add(null);
            }

            UpdateSelectedItems();
        }

        /// <summary>
        /// On an error, RequestBuyGameMoney brings up a prompt whose confirm button opens the gold
        /// purchase UI, and other errors show a tip. On OK the eat is applied locally with the list
        /// and gold stored by OnClickBtnEat, then the slots are cleared.
        /// </summary>
        private void EatCallBack(GameErrorCode gameErrorCode)
        {
            if (gameErrorCode != GameErrorCode.OK)
            {
                var error = GameLogic.GetGameErrorCodeString(gameErrorCode);

                if (gameErrorCode == GameErrorCode.RequestBuyGameMoney)
                {
                    UIManager.Instance.ShowMessageBox(
                        @"友情提示".@_(),
                        error,
                        @"购买".@_(),
                        @"取消".@_(),
                        false,
                        false,
                        false,
                        delegate { StartCoroutine(UIManager.Instance.CoShowUI("UI_BuyGameMoney", this, null, false)); },
                        null);
                }
                else
                {
                    Manager.ShowTipBox(error, 2f);
                }
            }
            else
            {
                PlayerEquipmentLogic.RelicEquipmentEat(_curEquipment, _dataEquipmentsExt, _needGold);

                // Slot textures are released here because ClearSelectState only nulls the data and
                // hides the frames.
                FreeAllItems();

                UpdateEquipInfo();

                ClearSelectState();

                Manager.ShowTipBox(@"神器吞噬完成!".@_(), 2f);
            }
        }

        /// <summary>
        /// Empties every slot, repaints slots and cost, and points the stored index back at the
        /// first slot.
        /// </summary>
        private void ClearSelectState()
        {
            //需要将selected 的全部清除
            for (var i = 0; i < _itemCount; i++)
            {
                _dataEquipments[i] = null;
            }

            UpdateSelectedItems();

            _dataEquipIndex = 0;
        }

        /// <summary>
        /// Gathers the filled slots and stops with a tip when there are none. Otherwise the local
        /// check also works out the gold, and the IDs go to the server only if that check returns
        /// OK.
        /// </summary>
        public void OnClickBtnEat()
        {
            _dataEquipmentsExt.Clear();

            for (var i = 0; i < _itemCount; i++)
            {
                if (_dataEquipments[i] != null)
                {
                    _dataEquipmentsExt.Add(_dataEquipments[i]);
                }
            }

            if (_dataEquipmentsExt.Count == 0)
            {
                Manager.ShowTipBox(@"请选择被吞噬神器!".@_(), 2);
            }
            else
            {
                var errorCode = PlayerEquipmentLogic.CheckCanRelicEquipmentEat(_curEquipment, _dataEquipmentsExt, out _needGold);

                if (errorCode == GameErrorCode.OK)
                {
                    var idList = new List<Guid>();
                    for (var i = 0; i < _dataEquipmentsExt.Count; i++)
                    {
                        idList.Add(_dataEquipmentsExt[i].Id);
                    }

                    StartCoroutine(PlayerEquipmentLogic.CoSendRelicEquipmentEat(_curEquipment.Id, idList, EatCallBack));
                }
                else
                {
                    var error = GameLogic.GetGameErrorCodeString(errorCode);
                    Manager.ShowTipBox(error, 2f);
                }
            }
        }
        #endregion

        #region Override

        public override bool NeedMainMenuMask => true;

        protected override void OnEnableInternal()
        {
        }

        private void InitSelectItems()
        {
            _dataEquipIndex = 0;

            _dataEquipments.Clear();

            for (var i = 0; i < _itemCount; i++)
            {
                _dataEquipments.Add(null);
            }
        }

        /// <summary>
        /// From the divine list the parameter sets the target and empties the slots; from the
        /// selection page it fills the remembered slot. A null parameter or another previous page
        /// keeps the static state as it was.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            var parameter = param as PlayerEquipmentUIParameter;
            if (parameter != null)
            {
                _fromUIPages = parameter.PreviousPage;

                if (_fromUIPages == PlayerEquipmentUIPages.DivineList)
                {
                    _curEquipment = parameter.Equipment;

                    InitSelectItems();
                }
                else if (_fromUIPages == PlayerEquipmentUIPages.EquipSelect)
                {
                    // A null equipment from the selection page leaves the slot as it was.
                    if (parameter.Equipment != null)
                    {
                        _dataEquipments[_dataEquipIndex] = parameter.Equipment;
                    }
                }
            }

            // The order matters: widgets must be cached before ResetUi blanks them, and InitData
            // repaints over the blank view.
            InitUi();
            ResetUi();
            InitData();
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            // Releases the target and slot textures when the page is destroyed.
            FreeRes();
        }

        /// <summary>
        /// Wires the close, auto-fill and eat buttons by child name.
        /// </summary>
        protected override void InitializeComponents()
        {
            // the handlers the page's prefab wired
            UIEventListener.Get(transform.Find("BtnClose").gameObject).onClick = go => OnClickBtnClose();
            UIEventListener.Get(transform.Find("BtnFilter").gameObject).onClick = go => OnClickBtnFilter();
            UIEventListener.Get(transform.Find("BtnEat").gameObject).onClick = go => OnClickBtnEat();
        }

        /// <summary>
        /// Nothing to load ahead of time, so the coroutine ends at once.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        #endregion

        #region IPlayerEquipmentUIGroupMember

        /// <summary>
        /// Has to run before close or slot clicks, since those call the stored callbacks directly.
        /// </summary>
        public void InitCallbacks(Action closeCallback, Action<IUIParameter> showOtherPageCallback)
        {
            _closeCallback = closeCallback;
            _showOtherPageCallback = showOtherPageCallback;
        }

        #endregion
    }
}
