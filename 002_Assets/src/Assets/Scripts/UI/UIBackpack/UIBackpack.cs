/*
 * Drives the backpack screen, which shows either the player's equipment or their goods in one
 * recycled list, with a bottom bar that depends on the active tab and on whether goods batch-sell
 * mode is on. Awake sets the labels and click handlers. OnEnableInternal subscribes to the list's
 * per-cell update event and to the inventory-change events, and OnDisableInternal removes them
 * again. When the list asks for a cell, the handler reads BackpackLogic's equipment or item list
 * by data index and passes that entry to the matching UIBackpackEntry. Icon textures are loaded
 * once per assetId and cached for the life of the screen. The shared fields _enmBackpackPanel,
 * IsPatchSell and the two selection lists decide what the list shows, what the labels say and what
 * gets sold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.UI.NGuiExtend;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;

using Dalnolio.Pokemon.ClientLibrary.Core.Events;
namespace Assets.Scripts.UI.UIBackpack
{
    /// <summary>
    /// Screen class built on UIBase. It asks for the main-menu mask and keeps its own icon cache,
    /// which it releases in OnDestroyInternal.
    /// </summary>
    internal class UIBackpack : UIBase
    {
        #region 子面板定义

        /// <summary>
        /// Selects the list source and the bottom bar. Equipment uses PlayerEquipmentList and
        /// TfmBottomEqu, and Goods uses ItemList and TfmBottomGoods.
        /// </summary>
        internal enum BackpackPanel
        {
            Equipment,
            Goods,
        }

        #endregion

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        #region 私有成员

        /// <summary>
        /// Starts as Equipment, the first enum member, which matches Awake switching the equipment
        /// toggle on.
        /// </summary>
        private BackpackPanel _enmBackpackPanel = default(BackpackPanel);
        /// <summary>
        /// True only during goods batch selling. btnPatchSellGoods_Click sets it, and the tab
        /// toggles and CancelPatchSell clear it; while it is set, ShowSubPanel shows only the
        /// batch-sell bar.
        /// </summary>
        internal bool IsPatchSell = false;

        /// <summary>
        /// 装备缓存，装备有很多不同的assetId，在内部用时发送请求缓存下来
        /// </summary>
        private readonly Dictionary<string, Texture2D> _equipmentItemIconDict = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Listeners get true when goods batch selling starts and false whenever selection should
        /// end: on a tab switch, after the sell button, or after a successful sale.
        /// </summary>
        internal System.Action<bool> ItemCanBeSelectedDelegate;

        /// <summary>
        /// 装备的列表
        /// </summary>
        internal readonly List<PlayerEquipment> SelectedEquList = new List<PlayerEquipment>();

        /// <summary>
        /// 道具的列表
        /// </summary>
        internal List<Item> SelectedItemList = new List<Item> ();

        /// <summary>
        /// 回调，设置UITexture为一个可以引用的Icon
        /// </summary>
        /// <param name="assetId">asseId</param>
        internal void SetIconByAssetId(UITexture asseTexture, string assetId, Action<string> callback = null)
        {
            // The null placeholder marks the asset as requested. A second request for the same
            // assetId while it is still loading takes the else branch and gets a null texture
            // instead of starting a second load; the optional callback lets the caller spread the
            // finished texture, as TranverseEquipmentItemListSetIconCallback does by assetId.
            if (!this._equipmentItemIconDict.ContainsKey(assetId))
            {
                // 放个空值在这
                this._equipmentItemIconDict.Add(assetId, null);
                // 请求Texture
                this.StartCoroutine(CoLoadIconAndPutinDict(asseTexture, assetId, callback));
            }
            else
            {
                // 已经在字典中，设定他即可
                asseTexture.mainTexture = this._equipmentItemIconDict[assetId];
            }
        }

        /// <summary>
        /// 加载texture并设置
        /// </summary>
        private IEnumerator CoLoadIconAndPutinDict(UITexture asseTexture, string assetId, Action<string> callback = null)
        {
            // Clears the texture first, so a reused cell does not keep showing its previous icon
            // while the load runs.
            asseTexture.mainTexture = null;

            // Waiting for the inner load coroutine makes sure the dictionary already holds the
            // texture when the callback below runs.
            yield return StartCoroutine(
                SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(assetId,
                    (id, o, v, result, data) =>
                        {
                            // Replaces the null placeholder with the loaded texture, so later
                            // SetIconByAssetId calls for this assetId take the cached branch.
                            this._equipmentItemIconDict[assetId] = o;
                            asseTexture.mainTexture = this._equipmentItemIconDict[assetId];
                        }));
            
            if(null != callback) callback(assetId);
        }

        #endregion

        #region 组件变量

        #region Top
        public UIToggle TglEqu;
        public UIToggle TglGoods;
        public UIWrapContentItemExt WcieItemList;
        /// <summary>
        /// Collected once in Awake. The list's update event indexes it by cell index, so its order
        /// must match the cell indices the wrap content reports.
        /// </summary>
        private List<UIBackpackEntry> _bpEntryList;
        #endregion

        #region Bottom
        public Transform TfmBottomEqu;
        public Transform TfmBottomGoods;
        public Transform TfmBottomPatchSell;
        public UIButton BtnPatchSellEqu;
        public UIButton BtnEnlarge;
        public UILabel LblCapacity;
        public UIButton BtnSell;
        public UILabel LblSelectNum;
        public UIButton BtnPatchSellGoods;
        public UIButton BtnOpenTreasureBox;
        #endregion

        public UIBackpackBatchSell BpBatchSell;

        #endregion

        /// <summary>
        /// Hands every cached texture back to ResourceManager.DestroyCachedResource, then empties
        /// the cache. Assets still loading only hold their null placeholder at that point.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            if (this._equipmentItemIconDict != null && this._equipmentItemIconDict.Count > 0)
            {
                for (int i = 0; i < this._equipmentItemIconDict.Count; i++)
                {
                    var texture = this._equipmentItemIconDict.ElementAt(i).Value;
                    this._equipmentItemIconDict[this._equipmentItemIconDict.ElementAt(i).Key] = null;
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(texture);
                }
                this._equipmentItemIconDict.Clear();
            }
        }

        void Awake()
        {
            // Each label text goes through the localisation call _ before display, and each click
            // is routed through UIEventListener to the handlers below.
            TglEqu.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("装备");
            UIEventListener.Get(TglEqu.gameObject).onClick = tglEqu_Click;
            TglGoods.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("物品");
            UIEventListener.Get(TglGoods.gameObject).onClick = tglGoods_Click;
            UIEventListener.Get(BtnPatchSellEqu.gameObject).onClick = btnPatchSellEqu_Click;

            BtnPatchSellEqu.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("批量出售");

            UIEventListener.Get(BtnPatchSellGoods.gameObject).onClick = btnPatchSellGoods_Click;
            BtnPatchSellGoods.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("批量出售");

            UIEventListener.Get(BtnOpenTreasureBox.gameObject).onClick = BtnOpenTreasureBox_Click;
            BtnOpenTreasureBox.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("开宝箱");

            UIEventListener.Get(BtnEnlarge.gameObject).onClick = btnEnlarge_Click;
            BtnEnlarge.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("扩充背包");

            UIEventListener.Get(BtnSell.gameObject).onClick = btnSell_Click;
            BtnSell.transform.FindChild("Label").GetComponent<UILabel>().text = ExtendedMonoBehaviour._("出售");

            // Starts on the equipment tab and shows the equipment bottom bar, which agrees with
            // the default value of _enmBackpackPanel.
            UITools.Instance.SetToggleValue(this.TglEqu, true);
            this.ShowSubPanel();

            // Gives each recycled cell a back-reference to this screen, so it can use the icon
            // cache and the selection state.
            _bpEntryList = WcieItemList.transform.GetComponentsInChildren<UIBackpackEntry>().ToList();
            foreach (UIBackpackEntry uibpe in _bpEntryList) uibpe.SetBackpackScript(this);
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
           yield break;
        }

        protected override void InitializeComponents()
        {
            // Putting both toggles in the same group makes them mutually exclusive, so exactly one
            // tab reads as active.
            TglEqu.group = TglGoods.group = 1;
            UITools.Instance.HideGameObject(BpBatchSell.gameObject);
            // Starts with zero items. OnStartInternal fills the list with the equipment count.
            WcieItemList.Init(0);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // Fills the list for the default equipment tab and shows the current capacity.
            WcieItemList.Init(GameLogic.BackpackLogic.PlayerEquipmentList.Count);
            UpdateBackCapacity();

        }

        // ReSharper disable once InconsistentNaming
        protected override void OnEnableInternal()
        {
            // Each += here has a matching -= in OnDisableInternal, so a hidden screen receives no
            // refreshes and is not subscribed twice when shown again.
            this.WcieItemList.ItemUpdateEvent += this.wcieItemList_ItemUpdateEvent;
            SingletonBase<LogicEventHolder>.Instance.PlayerEquipmentInventroyChanged += this.InstanceOnPlayerEquipmentInventroyChanged;
            GameLogic.BackpackLogic.RefreshPlayerEquipmentListAction += RefreshEquipmentList;
            // Item changes rebuild whichever tab is active while keeping the scroll position, and
            // also refresh the capacity label.
            SingletonBase<LogicEventHolder>.Instance.ItemInventoryChanged += this.RefreshListOnCurrentPos;
        }

        // ReSharper disable once InconsistentNaming
        protected override void OnDisableInternal()
        {
            this.WcieItemList.ItemUpdateEvent -= this.wcieItemList_ItemUpdateEvent;
            SingletonBase<LogicEventHolder>.Instance.PlayerEquipmentInventroyChanged -= this.InstanceOnPlayerEquipmentInventroyChanged;
            if (null != GameLogic.BackpackLogic.RefreshPlayerEquipmentListAction) GameLogic.BackpackLogic.RefreshPlayerEquipmentListAction -= RefreshEquipmentList;
            SingletonBase<LogicEventHolder>.Instance.ItemInventoryChanged -= this.RefreshListOnCurrentPos;
        }

        // ReSharper disable once InconsistentNaming
        private void InstanceOnPlayerEquipmentInventroyChanged(PlayerEquipment equipment, bool addOrDelete)
        {
            // The changed equipment and the add/delete flag are ignored; the whole list is rebuilt
            // from the current count.
            RefreshEquipmentList();
        }


        private void RefreshEquipmentList()
        {
            // Only acts on the equipment tab. The goods tab is untouched, and tglEqu_Click
            // re-inits with the fresh count when the player switches back.
            if (this._enmBackpackPanel == BackpackPanel.Equipment)
            {
                WcieItemList.Init(GameLogic.BackpackLogic.PlayerEquipmentList.Count);
                UpdateBackCapacity();
            }
        }

        /// <summary>
        /// Set by UpdateEquipmentBackpack and cleared by RefreshListOnCurrentPos; inside this class
        /// it is only exposed through the property.
        /// </summary>
        private bool _needRefreshEquipmentBackpack = false;
        internal bool NeedRefreshEquipmentBackpack
        {
            get { return _needRefreshEquipmentBackpack; }
        }

        internal void UpdateEquipmentBackpack()
        {
            _needRefreshEquipmentBackpack = true;
        }

        private void ShowSubPanel()
        {
            // Hides all three bars and then shows exactly one. In batch-sell mode the tab toggles
            // are left as they are.
            UITools.Instance.HideGameObject(this.TfmBottomEqu.gameObject, this.TfmBottomGoods.gameObject, this.TfmBottomPatchSell.gameObject);
            if (IsPatchSell)
            {
                UITools.Instance.ShowGameObject(this.TfmBottomPatchSell.gameObject);
            }
            else
            {
                if (this._enmBackpackPanel == BackpackPanel.Equipment)
                {
                    UITools.Instance.ShowGameObject(this.TfmBottomEqu.gameObject);
                    UITools.Instance.SetToggleValue(this.TglEqu, true);
                }
                else if (this._enmBackpackPanel == BackpackPanel.Goods)
                {
                    UITools.Instance.ShowGameObject(this.TfmBottomGoods.gameObject);
                    UITools.Instance.SetToggleValue(this.TglGoods, true);
                }
            }
        }

        /// <summary>
        /// pcellindex picks the visual cell in _bpEntryList, and pitemindex is the position in the
        /// data list; -1 means the cell has no data.
        /// </summary>
        private void wcieItemList_ItemUpdateEvent(int pcellindex, int pitemindex)
        {
            if (pitemindex == -1) return;

            if (this._enmBackpackPanel == BackpackPanel.Equipment)
            {
                if (GameLogic.BackpackLogic.PlayerEquipmentList.Count > 0)
                {
                    // Guards against an index from a list that has since shrunk. For example, with
                    // 5 equipments an index of 5 returns and leaves that cell unchanged.
                    if (pitemindex >= GameLogic.BackpackLogic.PlayerEquipmentList.Count) return;
                    var equipment = GameLogic.BackpackLogic.PlayerEquipmentList[pitemindex];
                    // ReSharper disable once PossibleNullReferenceException 可以确定的空引用
                    this._bpEntryList[pcellindex].UpdateData(equipment);
                }
            }
            else if (this._enmBackpackPanel == BackpackPanel.Goods)
            {
                // Unlike the equipment branch, ItemList is checked for null before it is used.
                if (null != GameLogic.BackpackLogic.ItemList && GameLogic.BackpackLogic.ItemList.Count > 0)
                {
                    if (pitemindex >= GameLogic.BackpackLogic.ItemList.Count) return;
                    this._bpEntryList[pcellindex].UpdateData(GameLogic.BackpackLogic.ItemList[pitemindex]);
                }
            }
        }


        /// <summary>
        /// 在Wrap的回调中设置装备Icon
        /// </summary>
        /// <param name="assetId">asssetId</param>
        internal void TranverseEquipmentItemListSetIconCallback(string assetId)
        {
            // Every visible cell whose equipment small picture or item picture matches assetId
            // gets the texture, so several cells showing the same asset are all filled from one
            // load.
            foreach (UIBackpackEntry uibpe in this._bpEntryList)
            {
                if (null != uibpe.EquipmentData && uibpe.EquipmentData.Template.PictureSmall == assetId)
                {
                    uibpe.texIcon.mainTexture = this._equipmentItemIconDict[assetId];
                }
                else if (null != uibpe.ItemData && uibpe.ItemData.Template.Picture == assetId)
                {
                    uibpe.texIcon.mainTexture = this._equipmentItemIconDict[assetId];
                }
            }
        }

        /// <summary>
        /// Leaves batch-sell mode, rebuilds the list from the equipment count, turns off selection
        /// for listeners and discards the goods selection.
        /// </summary>
        void tglEqu_Click(GameObject pbutton)
        {
            IsPatchSell = false;
            this._enmBackpackPanel = BackpackPanel.Equipment;
            this.ShowSubPanel();

            WcieItemList.Init(GameLogic.BackpackLogic.PlayerEquipmentList.Count);

            if (null != ItemCanBeSelectedDelegate) ItemCanBeSelectedDelegate(false);
            // Replacing the list instead of clearing it leaves any reference to the old list with
            // its old contents.
            SelectedItemList = new List<Item>();
        }

        void tglGoods_Click(GameObject pbutton)
        {
            IsPatchSell = false;
            this._enmBackpackPanel = BackpackPanel.Goods;
            this.ShowSubPanel();

            WcieItemList.Init(GameLogic.BackpackLogic.ItemList.Count);

            if (null != ItemCanBeSelectedDelegate) ItemCanBeSelectedDelegate(false);
            // Switching to goods empties the equipment selection in place, because SelectedEquList
            // is readonly.
            SelectedEquList.Clear();
        }

        void btnEnlarge_Click(GameObject pbutton)
        {
            // Checks eligibility before asking. The confirm box shows the diamond cost and the new
            // cap, and only the confirm button runs ExpandBagEnsure.
            var errorCode = GameLogic.BackpackLogic.CheckCanExpandPlayerEquipmentBag();
            if (errorCode == GameErrorCode.NoError)
            {
                Manager.ShowMessageBox(ExtendedMonoBehaviour._("扩充背包"), 
                    string.Format(ExtendedMonoBehaviour._("是否花费{0}钻石将背包容量扩展至{1}？"), GameLogic.BackpackLogic.ExpandEquipmentBagCost, GameLogic.BackpackLogic.ExpandEquipmentBagTopLimit),
                    ExtendedMonoBehaviour._("确定"), ExtendedMonoBehaviour._("取消"), false, false, false, () => { this.ExpandBagEnsure(); });
            }
            else
            {
                Manager.ShowTipBox(string.Format(ExtendedMonoBehaviour._("无法扩充背包，{0}"), GameLogic.GetGameErrorCodeString(errorCode)),
                    2);
                // Besides the tip, a shortage of real money raises the need-more-real-money event.
                if(errorCode == GameErrorCode.NotEnoughRealMoney) EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
            }
        }

        private void ExpandBagEnsure()
        {
            StartCoroutine(CoExpandBag());
        }

        private IEnumerator CoExpandBag()
        {
            // StartCoroutine<GameErrorCode> wraps the logic coroutine; yielding ActualCoroutine
            // waits for it, after which ReturnValue holds its result code.
            var co = StartCoroutine<GameErrorCode>(GameLogic.BackpackLogic.CoExpandPlayerEquipmentBag());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.NoError)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2);
            }
            else
            {
                Manager.ShowTipBox(ExtendedMonoBehaviour._("扩充成功"), 2);
                // The capacity label is refreshed only after a successful expansion.
                this.UpdateBackCapacity();
            }
        }

        internal void UpdateBackCapacity()
        {
            // Reads the player's inventory directly. For example, 37 equipments in a 50-cell bag
            // show as "37/50".
            this.LblCapacity.text = string.Format("{0}/{1}",
                ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.Equipments.Count,
                ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.EquipmentBagCellCount);
        }

        /// <summary>
        /// Equipment batch selling opens the separate BpBatchSell panel and leaves IsPatchSell
        /// unchanged.
        /// </summary>
        void btnPatchSellEqu_Click(GameObject pbutton)
        {
            UITools.Instance.ShowGameObject(this.BpBatchSell.gameObject);
            this.BpBatchSell.SetBackpackScript(this);
            this.BpBatchSell.UpdateData();
        }

        void btnPatchSellGoods_Click(GameObject pbutton)
        {
            // Enters goods batch selling with a fresh empty selection, lets cells be selected and
            // resets the summary label to zero.
            IsPatchSell = true;
            this.ShowSubPanel();
            SelectedItemList = new List<Item>();
            
            if(null != ItemCanBeSelectedDelegate) ItemCanBeSelectedDelegate(true);
            this.Update_lblSelectNum();
        }

        /// <summary>
        /// Equipment counts one per selected entry and adds only game money. Goods add the stack
        /// counts and multiply the prices by them: stacks of 3 and 2 at 10 gold each give a count
        /// of 5 and 50 gold.
        /// </summary>
        internal void Update_lblSelectNum()
        {
            int count = 0;
            ulong gameMoney = 0, realMoney = 0;
            string mutype = string.Empty;
            if (this._enmBackpackPanel == BackpackPanel.Equipment)
            {
                mutype = ExtendedMonoBehaviour._("装备");
                if (null != this.SelectedEquList && this.SelectedEquList.Count > 0)
                {
                    count = this.SelectedEquList.Count;
                    foreach (var equ in this.SelectedEquList)
                    {
                        gameMoney += equ.Template.SellGameMoney;
                    }
                }
            }
            else if (this._enmBackpackPanel == BackpackPanel.Goods)
            {
                mutype = ExtendedMonoBehaviour._("道具");
                if (null != this.SelectedItemList && this.SelectedItemList.Count > 0)
                {
                    foreach (var item in this.SelectedItemList)
                    {
                        count += item.Count;
                        gameMoney += item.Template.SellGameMoney * (ulong)item.Count;
                        realMoney += item.Template.SellRealMoney * (ulong)item.Count;
                    }
                }
            }
            this.LblSelectNum.text = string.Format(ExtendedMonoBehaviour._("已选择{0}件{1}，出售后可获得{2}"), count, mutype, this.SellGameRealMoneyStr(gameMoney, realMoney));
        }

        void btnSell_Click(GameObject pbutton)
        {
            if (this._enmBackpackPanel == BackpackPanel.Equipment)
            {
            }
            else if (this._enmBackpackPanel == BackpackPanel.Goods)
            {
                if (null != this.SelectedItemList && this.SelectedItemList.Count > 0)
                {
                    // Pre-checks the selection. On failure the message box is shown and the method
                    // returns, so batch mode, the selection and the selection flag all stay as
                    // they are.
                    var cancode = GameLogic.BackpackLogic.CanSellItems(this.SelectedItemList);
                    if (cancode == GameErrorCode.NoError)
                    {
                        // The coroutine only advances after this method returns, so
                        // CancelPatchSell and the false selection call below run before the sale
                        // result arrives.
                        StartCoroutine(CoSellItems());
                    }
                    else
                    {
                        Manager.ShowMessageBox(ExtendedMonoBehaviour._("出售道具"), string.Format(ExtendedMonoBehaviour._("无法出售，{0}"), GameLogic.GetGameErrorCodeString(cancode)), ExtendedMonoBehaviour._("确定"), ExtendedMonoBehaviour._(string.Empty), true, true, false);
                        return;
                    }
                } 
                else 
                {
                    Manager.ShowTipBox(string.Format(ExtendedMonoBehaviour._("无法出售，未选择道具")), 2);
                }
                // Reached after a started sale and after an empty selection, so both leave batch
                // mode.
                this.CancelPatchSell();
            }
            if(null != ItemCanBeSelectedDelegate) ItemCanBeSelectedDelegate(false);
        }
        
        private IEnumerator CoSellItems()
        {
            // Sells the current SelectedItemList. The reward shown afterwards comes from
            // BackpackLogic's gain fields, not from the preview sums.
            var co = StartCoroutine<GameErrorCode>(GameLogic.BackpackLogic.CoSellItems(SelectedItemList));
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.NoError)
            {
                if(null != ItemCanBeSelectedDelegate) ItemCanBeSelectedDelegate(false);
                this.Update_lblSelectNum();
                Manager.ShowTipBox(string.Format(ExtendedMonoBehaviour._("出售成功，获得{0}"),
                    this.SellGameRealMoneyStr(GameLogic.BackpackLogic.GainGameMoneyOfSellItem, GameLogic.BackpackLogic.GainRealMoneyOfSellItem)), 2);
                // Rebuilds the goods list in place, so the sold items disappear without the list
                // jumping back to the top.
                this.RefreshListOnCurrentPos();
            }
            else
            {
                Manager.ShowTipBox(string.Format(ExtendedMonoBehaviour._("{0}"), co.ReturnValue), 4);
            }
        }

        /// <summary>
        /// If both amounts are positive, gold comes first and diamonds are appended after it.
        /// </summary>
        private string SellGameRealMoneyStr(ulong gameMoney, ulong realMoney)
        {
            string str = string.Empty;
            if (gameMoney > 0) str = string.Format(ExtendedMonoBehaviour._("{0}金币"), gameMoney);
            if (realMoney > 0) str += string.Format(ExtendedMonoBehaviour._("{0}钻石"), realMoney);
            return str;
        }

        private void CancelPatchSell()
        {
            IsPatchSell = false;
            this.ShowSubPanel();
        }


        private void BtnOpenTreasureBox_Click(GameObject go)
        {
           // Opens the treasure-box screen through Manager and passes this screen as its
           // parameter.
           StartCoroutine(Manager.CoShowUI("UI_OpenTreasureBox", this));
        }

        /// <summary>
        /// Saves the scroll position, re-inits the list with the count of the active tab, restores
        /// the position, clears the pending-refresh flag and updates the capacity label.
        /// </summary>
        internal void RefreshListOnCurrentPos()
        {
            Vector3 lastpos = this.WcieItemList.GetLastPos();
            this.WcieItemList.Init(this._enmBackpackPanel == BackpackPanel.Goods
                ? GameLogic.BackpackLogic.ItemList.Count : GameLogic.BackpackLogic.PlayerEquipmentList.Count);
            this.WcieItemList.SetLastPos(lastpos);
            _needRefreshEquipmentBackpack = false;
            this.UpdateBackCapacity();
        }
    }
}
