/*
 * Runs the shop screen: it shows the player's two currencies and a grid of shop entries, and
 * handles buying, refreshing and recharging. When the screen loads, it asks the server for the
 * shop contents and fills the screen through UpdateData; if that request fails, the load is
 * cancelled. Awake collects the entry slots from the grid and hands this script to them and to the
 * detail panel. The detail panel stores its loaded icons in IconsDictionary, and this script
 * releases them when it is destroyed. A server-time timer refreshes the shop each day, and the buy
 * and refresh actions check first, then run a coroutine, then redraw through UpdateData when it
 * succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using UnityEngine;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIShop
{
    class UIShop : UIBase
    {
        public UILabel LblGameMoney;
        public UILabel LblRealMoney;
        public UIButton BtnBuy;
        public UIButton BtnBuyAll;
        public UIButton BtnRecharge;
        public UIButton BtnExit;
        public UILabel LblResetHint;
        public UIGrid GrdEntry;//商店条目的Grid
        /// <summary>
        /// Filled once in Awake from the grid's children. UpdateData writes server item i into slot
        /// i, so the grid needs at least as many slots as the shop has items.
        /// </summary>
        private List<UIShopItem> _shopItemList;//UIGrid中所有的UIShopItem
        public UIButton BtnRefresh;
        public UIShopDetails ShopDetails;

        /// <summary>
        /// Id of the daily auto-refresh timer. OnDestroyInternal cancels it so the callback stops
        /// along with the screen.
        /// </summary>
        private Guid _autoRefreshEventId;

        #region 创建资源字典

        /// <summary>
        /// Icons loaded by UIShopDetails, keyed by asset id and added once per id. They are
        /// released through ResourceManager in OnDestroyInternal.
        /// </summary>
        internal Dictionary<string, Texture2D> IconsDictionary = new Dictionary<string, Texture2D>();//存储已加载资源

        #endregion 创建资源字典

        #region 脚本初始化
        private void Awake()
        {
            UIEventListener.Get(BtnExit.gameObject).onClick = btnExit_Click;
            UIEventListener.Get(BtnBuy.gameObject).onClick = btnBuy_Click;
            BtnBuy.transform.FindChild("Label").GetComponent<UILabel>().text = _("购买");
            UIEventListener.Get(BtnBuyAll.gameObject).onClick = btnBuyAll_Click;
            BtnBuyAll.transform.FindChild("Label").GetComponent<UILabel>().text = _("全部购买");
            UIEventListener.Get(BtnRecharge.gameObject).onClick = btnRecharge_Click;
            BtnRecharge.transform.FindChild("Label").GetComponent<UILabel>().text = _("充值");
            LblResetHint.text = _("商城的物品每天0点重置");
            // The slots are found once here and reused on every redraw, so slots added to the grid
            // later are not picked up.
            _shopItemList = GrdEntry.GetComponentsInChildren<UIShopItem>().ToList();
            foreach (var shopItem in _shopItemList)
            {
                shopItem.SetBackpackScript(this);
            }
            UIEventListener.Get(BtnRefresh.gameObject).onClick = btnRefresh_Click;
            ShopDetails.SetBackpackScript(this);
        }

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield return StartCoroutine(CoGetShopInfo());
        }

        protected override void InitializeComponents()
        {
            // The first call comes at the next midnight of the calculated server time, then once
            // every day. For example, at 15:30 server time the first auto-refresh fires at 00:00
            // the next day.
            _autoRefreshEventId = ServerTimerLogic.RegisterServerTimerEvent(GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime().Date.AddDays(1), new TimeSpan(1, 0, 0, 0), AutoRefresh);
            UITools.Instance.HideGameObject(ShopDetails.gameObject);
        }

        protected override void OnStartInternal(IUIParameter param)
        {

        }

        protected override void OnEnableInternal()
        {
            // Money labels follow currency events only while the screen is enabled. Paired with
            // OnDisableInternal so handlers are not added twice across enable cycles.
            LogicEventHolder.Instance.GameMoneyChanged += UpdateGameMoney;
            LogicEventHolder.Instance.RealMoneyChanged += UpdateRealMoney;
        }

        protected override void OnDisableInternal()
        {
            LogicEventHolder.Instance.GameMoneyChanged -= UpdateGameMoney;
            LogicEventHolder.Instance.RealMoneyChanged -= UpdateRealMoney;
        }

        protected override void OnDestroyInternal()
        {
            // Releasing the timer first stops AutoRefresh from running while the textures are
            // being released.
            ServerTimerLogic.CancelEvent(_autoRefreshEventId);
            if (IconsDictionary != null && IconsDictionary.Count > 0)
            {
                // Walks the dictionary by index rather than with foreach. Replacing a value
                // through the indexer does not change Count, and the collection is only cleared
                // after the loop.
                for (int i = 0; i < IconsDictionary.Count; i++)
                {
                    var icon = IconsDictionary.ElementAt(i).Value;
                    IconsDictionary[IconsDictionary.ElementAt(i).Key] = null;
                    ResourceManager.Instance.DestroyCachedResource(icon);
                }
                IconsDictionary.Clear();
            }
        }
        #endregion 脚本初始化

        #region 获取信息
        /// <summary>
        /// 从服务端请求商城信息
        /// </summary>
        private IEnumerator CoGetShopInfo()
        {
            // The wrapped coroutine exposes the server result in ReturnValue once ActualCoroutine
            // has finished.
            var co = StartCoroutine<GameErrorCode>(ShopLogic.CoGetShopFromSever());
            yield return co.ActualCoroutine;
            if (co.ReturnValue == GameErrorCode.Success)
            {
                UpdateData();
            }
            else
            {
                Manager.ShowTipBox(string.Format(_("{0}"), co.ReturnValue), 4f);
                // Aborts opening this UI, so the shop is never shown without shop data.
                CancelLoad();
                yield break;
            }

        }
        #endregion 获取信息

        #region 更新信息
        internal void UpdateData()
        {
            UpdateGameMoney();
            UpdateRealMoney();
            UpdateBuyButtonState();
            // Each server item is written to the slot at the same position; slots past the item
            // count keep whatever they showed before.
            for (byte i = 0; i < ShopLogic.ShopInfo.ShopItems.Count; i++)
            {
                _shopItemList[i].UpdateData(ShopLogic.ShopInfo.ShopItems[i]);
            }
            // The refresh button label shows the current cost of a manual refresh.
            BtnRefresh.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(_("刷新{0}"), ShopLogic.ManualRefreshShopCost);
        }

        /// <summary>
        /// 更新购买按钮的可用情况
        /// </summary>
        internal void UpdateBuyButtonState()
        {
            // Disabled once the remaining number of game-money purchases reaches zero.
            BtnBuy.isEnabled = ShopLogic.LeftCountOfBuyGameMoney() > 0;
        }

        private void UpdateGameMoney()
        {
            LblGameMoney.text = ClientApplication.Instance.CurrentPlayer.GameMoney.ToString();
        }

        private void UpdateRealMoney()
        {
            LblRealMoney.text = ClientApplication.Instance.CurrentPlayer.RealMoney.ToString();
        }
        #endregion 更新信息

        #region 购买
        /// <summary>
        /// 购买按钮，打开购买金币界面
        /// </summary>
        private void btnBuy_Click(GameObject go)
        {
            // Checked again at click time, because the count can change after the button state was
            // last set.
            var leftCountOfBuyGameMoney = ShopLogic.LeftCountOfBuyGameMoney();
            if (leftCountOfBuyGameMoney <= 0)
            {
                Manager.ShowTipBox(_("剩余购买金币次数不足。"));
                return;
            }
            //打开购买金币UI
            StartCoroutine(Manager.CoShowUI("UI_BuyGameMoney", this, null, false));
        }

        /// <summary>
        /// 购买全部的按钮
        /// </summary>
        private void btnBuyAll_Click(GameObject go)
        {
            // Only Success starts the purchase. NotEnoughRealMoney also raises the
            // need-more-real-money event, NotEnoughGameMoney offers to open the game-money
            // purchase screen, and any other code only shows a tip.
            var code = ShopLogic.CheckCanBuyAllShopItems();
            if (code == GameErrorCode.Success)
            {
                StartCoroutine(CoBuyAll());
            }
            else
            {
                Manager.ShowTipBox(string.Format(_("{0}"), GetGameErrorCodeString(code)));
                if (code == GameErrorCode.NotEnoughRealMoney)
                {
                    Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
                }
                if (code == GameErrorCode.NotEnoughGameMoney)
                {
                    UIManager.Instance.ShowMessageBox(_("金币不足"), _("金币不足，是否前往购买金币？"), _("确定"), _("取消"), false, false, true,
                                                      JumpToBuyGameMoney);
                }
            }
        }

        private void JumpToBuyGameMoney()
        {
            StartCoroutine(UIManager.Instance.CoShowUI("UI_BuyGameMoney", this, null, false));
        }

        /// <summary>
        /// 购买全部物品
        /// </summary>
        private IEnumerator CoBuyAll()
        {
            // UpdateData is passed to ShopLogic, which uses it to redraw the screen. This
            // coroutine itself only reports failure.
            var co = StartCoroutine<GameErrorCode>(ShopLogic.CoBuyAllShopItems(UpdateData));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(string.Format(_("{0}"), GetGameErrorCodeString(co.ReturnValue)));
            }
        }
        #endregion 购买

        #region 充值
        /// <summary>
        /// 充值按钮，打开充值UI
        /// </summary>
        private void btnRecharge_Click(GameObject go)
        {
            StartCoroutine(UIManager.Instance.CoShowUI("UI_RechargeVip", this));
        }
        #endregion 充值

        #region 自动刷新
        /// <summary>
        /// 检查能否自动刷新商店，能则进行自动刷新
        /// </summary>
        private void AutoRefresh()
        {
            // Called by the daily timer. A failed check shows a tip and the shop stays as it is.
            var checkResult = ShopLogic.CheckCanAutoRefreshShopItems();
            if (checkResult == GameErrorCode.Success)
            {
                StartCoroutine(CoAutoRefresh());
            }
            else
            {
                Manager.ShowTipBox(string.Format(_("无法自动刷新商店，{0}。"), GetGameErrorCodeString(checkResult)));
            }
        }

        /// <summary>
        /// 进行自动刷新
        /// </summary>
        private IEnumerator CoAutoRefresh()
        {
            var co = StartCoroutine<GameErrorCode>(ShopLogic.CoAutoRefreshShop());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(string.Format(_("自动刷新商店失败，{0}。"), GetGameErrorCodeString(co.ReturnValue)));
            }
            else
            {
                // Redraws only after the server has confirmed the refresh.
                UpdateData();
            }
        }
        #endregion 自动刷新

        #region 手动刷新
        /// <summary>
        /// 手动刷新按钮
        /// </summary>
        private void btnRefresh_Click(GameObject go)
        {
            // A manual refresh costs real money, so a shortfall also raises the
            // need-more-real-money event.
            var checkResult = ShopLogic.CheckCanManualRefreshShopItems();
            if (checkResult == GameErrorCode.Success)
            {
                StartCoroutine(CoManualRefresh());
            }
            else
            {
                Manager.ShowTipBox(string.Format(_("无法刷新商店，{0}。"), GetGameErrorCodeString(checkResult)));
                if (checkResult == GameErrorCode.NotEnoughRealMoney)
                {
                    Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders.LogicEventHolder.OnNeedMoreRealMoney();
                }
            }
        }

        private IEnumerator CoManualRefresh()
        {
            var co = StartCoroutine<GameErrorCode>(ShopLogic.CoManualRefreshShopItems());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
            {
                Manager.ShowTipBox(string.Format(_("刷新商店失败，{0}。"), GetGameErrorCodeString(co.ReturnValue)));
            }
            else
            {
                UpdateData();
            }
        }
        #endregion 手动刷新

        private void btnExit_Click(GameObject go)
        {
            // Hides this screen by its UI id.
            Manager.HideUI(Id);
        }
    }
}
