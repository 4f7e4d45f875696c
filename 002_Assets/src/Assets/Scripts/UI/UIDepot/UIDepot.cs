/*
 * Shows the player's Pokémon depot as a recycled scroll list, and its behaviour depends on where
 * it was opened from: the menu bar, trade, evolution or adventure team. InitializeComponents finds
 * the child widgets and wires the click handlers. OnStartInternal then reads the
 * SpriteDepotParameter, subscribes to the list and UI events, and fills the list from the depot
 * data. When the wrap content asks for a cell, that cell is filled from _depotPokemonsList and its
 * icon is loaded asynchronously. Clicking a cell hands the chosen Pokémon to the calling screen or
 * opens the equip screen. Depot expansion and the "count/capacity" label are handled only in
 * menu-bar mode.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.NGuiExtend;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using EventArgs = System.EventArgs;

#endregion

namespace Assets.Scripts.UI.UIDepot
{
    internal class UIDepot : UIBase
    {
        private bool _needMainMenuMask;
        /// <summary>
        /// Always true; the _needMainMenuMask field is not consulted.
        /// </summary>
        public override bool NeedMainMenuMask => true;

        private UIScrollView _itemListUIScrollView;

        private UIWrapContentItemExt _wcieWrapContent;

        private UIButton _backButtonUIButton;

        private UILabel _backButtonUILabel;

        private UILabel _itemCountLabel;
        private UILabel _lbCapacityUILabel;

        private UIButton _enlargeUIButton;

        private UILabel _enlargeUILabel;

        private GameObject _shadeSprite;

        /// <summary>
        /// Cell components under the wrap content, collected once in InitGameObject. The wrap
        /// content reuses these cells as the list scrolls, so each one shows different Pokémon over
        /// time.
        /// </summary>
        private List<DepotContentItem> _pmitemList;

        private GameObject _showEnlargePage;

        /// <summary>
        /// Entry mode, fixed by OnStartInternal. It picks the page layout, the click action, the
        /// back-button action and the item display flags.
        /// </summary>
        private SpriteDepotParameter.EnterIntoDepot _intoDepotType;

        /// <summary>
        /// Set from the parameter's GridIndex. In trade mode it is the DepotChangeList slot to
        /// fill; in adventure-team mode it is passed on in the selection event args.
        /// </summary>
        private int _tradeSpriteGridIndex;
        private int _limitRarity;

        private Pokemon _currentSelectEvolutionPokemon;

        /// <summary>
        /// Data behind the list; a wrap-content item index is an index into this list.
        /// </summary>
        private List<Pokemon> _depotPokemonsList;

        private OperationType _teamOperation;

        protected override void OnEnableInternal()
        {
        }


        public override IEnumerator CoOnLoad(IUIParameter paramter) {
            yield return null;
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // Any other parameter type makes the method return before events are added or data is
            // loaded. The later methods assume this list and these fields are set.
            var parameter = param as SpriteDepotParameter;

            if (parameter == null) return;

            _intoDepotType = parameter.IntoDepot;
            _teamOperation = parameter.TeamOperation;
            _tradeSpriteGridIndex = parameter.GridIndex;
            _limitRarity = parameter.LimitRarity;
            _currentSelectEvolutionPokemon = parameter.CurrentSelectPokemon;

            // Subscriptions are added here and removed in OnDestroyInternal.
            AddEvent();

            InitValue(parameter);
            InitPage();
        }

        private void InitValue(SpriteDepotParameter parameter)
        {
            _backButtonUILabel.text = "返回".@_();
            _itemCountLabel.text = "0/0";
            _lbCapacityUILabel.text = "仓库".@_();
            _enlargeUILabel.text = "扩充仓库".@_();
            // Resets the list to zero cells before the depot data is fetched, then the second Init
            // sizes it to the real count.
            _wcieWrapContent.Init(0);


            _depotPokemonsList = GameManager.Instance.DepotLogic.GetDepotData(parameter);
            _wcieWrapContent.Init(_depotPokemonsList.Count);
            // Needs _depotPokemonsList, so it must run after the data is fetched.
            SetDepotNum();
        }


        private void InitPage()
        {
            // Only menu-bar mode shows the expand panel and hides the back button and shade; the
            // other three modes share one layout. An unlisted mode leaves the widgets as they
            // were.
            switch (_intoDepotType)
            {
                case SpriteDepotParameter.EnterIntoDepot.FromMenuBar:
                    _showEnlargePage.SetActive(true);
                    _backButtonUIButton.gameObject.SetActive(false);
                    _shadeSprite.SetActive(false);
                    // Opening the depot from the menu bar hides the main menu's new-item tip.
                    UIEventHolder.OnShowHideDepotNewItemTipInMainMenu(false);
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromTrade:
                    _showEnlargePage.SetActive(false);
                    _backButtonUIButton.gameObject.SetActive(true);
                    _shadeSprite.SetActive(true);
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromEvolution:
                    _showEnlargePage.SetActive(false);
                    _backButtonUIButton.gameObject.SetActive(true);
                    _shadeSprite.SetActive(true);
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromAdventureTeam:
                    _showEnlargePage.SetActive(false);
                    _backButtonUIButton.gameObject.SetActive(true);
                    _shadeSprite.SetActive(true);
                    break;
            }
        }


        private void AddEvent()
        {
            _wcieWrapContent.ItemUpdateEvent += wcieItemList_ItemUpdateEvent;
            EventCenter.UiEvents.FeedFinished += UpdateItemWhenChange;
            EventCenter.UiEvents.PokemonLockStateChanged += UpdateItemWhenChange;
            EventCenter.UiEvents.UpdateDepotAllItem += UpdateDepotAllItemEvent;
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal() {
            EventCenter.UiEvents.FeedFinished -= UpdateItemWhenChange;
            EventCenter.UiEvents.PokemonLockStateChanged -= UpdateItemWhenChange;
            EventCenter.UiEvents.UpdateDepotAllItem -= UpdateDepotAllItemEvent;

            if (_wcieWrapContent != null) {
                _wcieWrapContent.ItemUpdateEvent -= wcieItemList_ItemUpdateEvent;
            }

            // The list is null if OnStartInternal returned early. In menu-bar mode, leaving the
            // page clears the IsNew flag of every listed Pokémon.
            if (_depotPokemonsList != null && _intoDepotType == SpriteDepotParameter.EnterIntoDepot.FromMenuBar) {
                foreach (var p in _depotPokemonsList) {
                    p.IsNew = false;
                }
            }
        }

        protected override void InitializeComponents()
        {
            InitGameObject();
            AddUIEventListener();
        }

        private void InitGameObject()
        {
            // Paths are relative to this UI's root object, so renaming a child in the prefab
            // breaks the lookup here.
            _itemListUIScrollView = gameObject.transform.FindChild("ItemListBG/ScrollView").gameObject.GetComponent<UIScrollView>();
            _wcieWrapContent =
                gameObject.transform.FindChild("ItemListBG/ScrollView/WrapContent").gameObject
                    .GetComponent<UIWrapContentItemExt>();

            _backButtonUIButton = gameObject.transform.FindChild("BackButton").gameObject.GetComponent<UIButton>();
            _backButtonUILabel = gameObject.transform.FindChild("BackButton/Label").gameObject.GetComponent<UILabel>();

            _showEnlargePage = gameObject.transform.FindChild("ShowEnlarge").gameObject;
            _itemCountLabel = gameObject.transform.FindChild("ShowEnlarge/itemCountLabel").gameObject.GetComponent<UILabel>();
            _lbCapacityUILabel = gameObject.transform.FindChild("ShowEnlarge/lblCapacity").gameObject.GetComponent<UILabel>();
            _enlargeUIButton = gameObject.transform.FindChild("ShowEnlarge/btnEnlarge").gameObject.GetComponent<UIButton>();
            _enlargeUILabel = gameObject.transform.FindChild("ShowEnlarge/btnEnlarge/Label").gameObject.GetComponent<UILabel>();

            _shadeSprite = gameObject.transform.FindChild("shadeSprite").gameObject;

            _pmitemList = _wcieWrapContent.transform.GetComponentsInChildren<DepotContentItem>().ToList();
        }

        private void AddUIEventListener()
        {
            // Plain assignment replaces any onClick handler already set on these objects.
            UIEventListener.Get(_backButtonUIButton.gameObject).onClick = BackToPreviousPageBtn_Click;
            UIEventListener.Get(_enlargeUIButton.gameObject).onClick = EnlargeBtn_Click;

            foreach (var item in _pmitemList)
            {
                // The click target is each cell's icon texture; SelectItemEvent_Click walks up
                // from it to the DepotContentItem.
                UIEventListener.Get(item.ItemIconUITexture.gameObject).onClick = SelectItemEvent_Click;
            }
        }

        private void SelectItemEvent_Click(GameObject go)
        {
            var item = NGUITools.FindInParents<DepotContentItem>(go);

            switch (_intoDepotType)
            {
                case SpriteDepotParameter.EnterIntoDepot.FromMenuBar:
                    var param = new PlayerEquipTeamParameter
                    {
                        TeamEnter = PlayerEquipTeamEnterType.MainMenu,
                        PokemonData = new List<Pokemon> {item.PokemonInfo}
                    };

                    StartCoroutine(
                        UIManager.Instance.CoShowUI("UI_EquipTeam", this, param));
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromTrade:
                    // An occupied slot is only logged; the assignment below overwrites it anyway.
                    if (GameLogic.DepotLogic.DepotChangeList[_tradeSpriteGridIndex] != null) {
                        DebugLog.LogDebug(string.Format("error GameLogic.DepotLogic.DepotChangeList[{0}] is not null",
                                                        _tradeSpriteGridIndex));
                    }

                    GameLogic.DepotLogic.DepotChangeList[_tradeSpriteGridIndex] = item.PokemonInfo;
                    // The trade screen is shown before this page is hidden, as the coroutine waits
                    // on CoShowUI.
                    StartCoroutine(CoCloseThisUIAndShowTradeSpriteUI());
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromEvolution:
                    // Returns the choice together with the TeamOperation from the parameter, then
                    // closes the depot.
                    UIEventHolder.OnSelectPokemonFinished(item.PokemonInfo, _teamOperation);
                    Manager.HideUI(Id);
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromAdventureTeam:
                    UIEventHolder.OnSelectEvolutionPokemonFinished(new SelectPokemonToEvolutionEventArgs(
                        item.PokemonInfo, _tradeSpriteGridIndex));
                    Manager.HideUI(Id);
                    break;
            }
        }

        private IEnumerator CoCloseThisUIAndShowPlayerEquipUI(Pokemon pm)
        {
            var parameter = new PlayerEquipTeamParameter
            {
                TeamEnter = PlayerEquipTeamEnterType.MainMenu,
                PokemonData = new List<Pokemon> {pm}
            };

            yield return
                StartCoroutine(
                    UIManager.Instance.CoShowUI("UI_EquipTeam", this, parameter));
            Manager.HideUI(Id);
        }

        private void EnlargeBtn_Click(GameObject go)
        {
            // Cost and new capacity are fetched before the check so both message boxes can show
            // them in desc, where {0} is the cost and {1} is the new capacity.
            var cost = GameManager.Instance.DepotLogic.GetExpandCost();
            var newnum = GameManager.Instance.DepotLogic.GetExpandNewNum();

            var desc = "是否花费{0}钻石将精灵仓库容量扩展至{1}？".@_();

            var ret = GameManager.Instance.DepotLogic.CanExpandDepot();

            if (ret == GameErrorCode.Success)
            {
                UIManager.Instance.ShowMessageBox("扩充仓库".@_(), string.Format(desc, cost, newnum),
                    "确定".@_(), "取消".@_(), false, false, false, TryExpandDepot);
            }
            else if(ret == GameErrorCode.ExpandDepotFailedProperty)
            {
                UIManager.Instance.ShowMessageBox("扩充仓库".@_(), string.Format(desc, cost, newnum),
                    "确定".@_(), "取消".@_(), false, false, false, ExpandTipRealMoneyLess);
            }
            else if (ret == GameErrorCode.ExpandDepotFailedMax)
            {
                // At maximum capacity, only the error text is shown, with no callback. Any other
                // result code shows nothing.
                UIManager.Instance.ShowMessageBox("扩充仓库".@_(), GameManager.Instance.GetGameErrorCodeString(ret), "确定".@_(), "取消".@_(),
                    true, true, false);
            }
        }


        private void TryExpandDepot()
        {
            // The bag is expanded locally before the request is sent. The label is refreshed only
            // when the server callback arrives.
            GameManager.Instance.DepotLogic.ExpandPokemonBag();
            StartCoroutine(GameManager.Instance.DepotLogic.CoSendExpandDepot(ExpandDepotCallBack));
        }

        private void ExpandTipRealMoneyLess()
        {
            Manager.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(GameErrorCode.ExpandDepotFailedProperty), 2.0f);
            // Shows the shortage tip for 2 seconds, then raises the need-more-currency event.
            LogicEventHolder.OnNeedMoreRealMoney();
        }

        /// <summary>
        /// The success flag is ignored; the label is refreshed either way from the player's current
        /// cell count.
        /// </summary>
        public void ExpandDepotCallBack(bool ret)
        {
            SetDepotNum();
        }

        /// <summary>
        /// Example: 37 listed Pokémon and 50 cells give "37/50" and hide the main menu's depot-full
        /// tip. When the counts are equal, that tip is left unchanged.
        /// </summary>
        private void SetDepotNum() {
            var byteNum = ClientApplication.Instance.CurrentPlayer.PokemonInventory.PokemonBagCellCount;
            _itemCountLabel.text = _depotPokemonsList.Count + "/" + byteNum;
            if (_depotPokemonsList.Count != byteNum)
            {
                UIEventHolder.OnShowHideDepotFullTipInMainMenu(false);
            }
        }

        /// <summary>
        /// Refreshes only a cell currently showing the changed Pokémon. The Pokémon is first found
        /// in the data list by Id, then the matching recycled cell is searched; if it is scrolled
        /// out of view, nothing changes.
        /// </summary>
        private void UpdateItemWhenChange(GuidEventArgs e)
        {
            foreach (var p in _depotPokemonsList)
            {
                if (p.Id == e.Id)
                {
                    foreach (var item in _pmitemList)
                    {
                        // Cells that have not been filled yet hold no Pokémon.
                        if (item.PokemonInfo == null)
                        {
                            continue;
                        }
                        if (item.PokemonInfo.Id == e.Id)
                        {
                            // Passes true for both flags whatever the entry mode, unlike the
                            // per-mode flags in wcieItemList_ItemUpdateEvent.
                            item.SetItemInfo(p, true, true);
                            break;
                        }
                    }
                    break;
                }
            }
        }

        private void BackToPreviousPageBtn_Click(GameObject go)
        {
            // Menu-bar mode has no case here; its back button is hidden by InitPage.
            switch (_intoDepotType)
            {
                case SpriteDepotParameter.EnterIntoDepot.FromTrade:
                    StartCoroutine(CoCloseThisUIAndShowTradeSpriteUI());
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromEvolution:
                    Manager.HideUI(Id);
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromAdventureTeam:
                    Manager.HideUI(Id);
                    break;
            }
        }


        private IEnumerator CoCloseThisUIAndShowTradeSpriteUI()
        {
            // Reopens the trade screen under the same Parent and waits for it before hiding this
            // page.
            yield return StartCoroutine(Manager.CoShowUI("UI_TradeSprite", Parent, null));
            Manager.HideUI(Id);
        }

        private void wcieItemList_ItemUpdateEvent(int cellindex, int itemindex)
        {
            // A negative item index means the cell has no data to show.
            if (itemindex < 0) {
                return;
            }
            
            var item = _wcieWrapContent.GetChildItem(cellindex).GetComponent<DepotContentItem>();
            switch (_intoDepotType)
            {
                case SpriteDepotParameter.EnterIntoDepot.FromMenuBar:
                    // Menu-bar mode passes true for the second SetItemInfo flag; the selection
                    // modes pass false.
                    item.SetItemInfo(_depotPokemonsList[itemindex], true, false);
                    break;
                case SpriteDepotParameter.EnterIntoDepot.FromTrade:
                case SpriteDepotParameter.EnterIntoDepot.FromEvolution:
                case SpriteDepotParameter.EnterIntoDepot.FromAdventureTeam:
                    item.SetItemInfo(_depotPokemonsList[itemindex], false, false);
                    break;
            }

            // The icon loads separately, so the cell is filled first and gets its texture later.
            StartCoroutine(CoLoadFightPlayersIcon(_depotPokemonsList[itemindex].Temeplate.PictureLittle, itemindex, cellindex));
        }

        private IEnumerator CoLoadFightPlayersIcon(string assetId, int itemIndex, int cellIndex)
        {
            Texture2D tex = null;
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, string>(assetId,
                (id, o, arg3, arg4,arg5) => { 
                    tex = o;
                }));

            // The cell may have been recycled while the texture loaded. For example, if cell 3 was
            // asked to show item 10 and a scroll moved it to item 18, the texture for item 10 is
            // dropped instead of shown on the wrong Pokémon.
            if (_wcieWrapContent.GetItemIndexByCell(cellIndex) != itemIndex) {
                DebugLog.LogDebug("Has move out of window");
                yield break;
            }

            var item = _wcieWrapContent.GetChildItem(cellIndex).GetComponent<DepotContentItem>();

            item.SetIcon(tex);
        }

        private void UpdateDepotAllItemEvent()
        {
            // Always reloads with a menu-bar parameter, whatever mode this page was opened in.
            var param = new SpriteDepotParameter
            {
                IntoDepot = SpriteDepotParameter.EnterIntoDepot.FromMenuBar
            };

            _depotPokemonsList = GameManager.Instance.DepotLogic.GetDepotData(param);
            // Only resizes the list, which re-requests the visible cells through ItemUpdateEvent;
            // the count label is not updated here.
            _wcieWrapContent.Init(_depotPokemonsList.Count);
        }
    }
}
