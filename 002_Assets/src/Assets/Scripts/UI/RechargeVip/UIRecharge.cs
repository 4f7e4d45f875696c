/*
 * Drives the recharge and VIP screen: it waits for card validity days from the server before
 * building anything, then lists recharge products and hands purchases to the payment SDK.
 * OnStartInternal hides the background and both panels and requests the days. The first successful
 * GetCardValidTimeCallBack runs InitData once, which loads templates, binds the wrap-content cells
 * and events and schedules an end-of-day refresh, then opens the VIP or recharge panel as the
 * start parameter asked. Clicking a cell maps it to a recharge template and either fetches payment
 * parameters from the server through a polling coroutine or generates an order id locally;
 * CallSdkPay then builds PayParams. Event bindings are removed in OnDestroyInternal.
 */
namespace Assets.Scripts.UI.RechargeVip
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Assets.Scripts.ThirdPartySDK;
    using UnityEngine;
    using Dalnolio.Pokemon.ClientLibrary.Core;
    using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
    using Dalnolio.Pokemon.ClientLibrary.Core.Events;
    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
    using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
    using Dalnolio.Pokemon.ServerClientShared.Definations;
    using Dalnolio.Pokemon.ServerClientShared.Templates;

using UIParameters = Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
    internal class UIRecharge : UIBase
    {
        public UILabel VipTipUILabel;
        public UILabel CurrentVipUILabel;
        public UILabel NextVipUILabel;
        public UISlider VipBarUISlider;
        public UILabel ExchageTipUILabel;
        public GameObject BgGameObject;
        public GameObject RechargePanel;
        public GameObject VipPanel;
        public NGuiExtend.UIWrapContentItemExt UwciExt;
        /// <summary>
        /// Indexed by wrap-content cell, not by template; filled once in InitData, in cell order.
        /// </summary>
        private readonly List<UIRechargeItem> _rechargeItems = new List<UIRechargeItem>();
        private List<RechargeTemplate> _rechargeTemplates;
        private List<VipTemplate> _vipTemplates;
        private List<VipBoxTemplate> _vipBoxTemplates;
        public UIVip _uiVip;
        /// <summary>
        /// Set true by CoGetPaySecretAndPay and cleared by GetPaySecretAndPayCallback; the
        /// coroutine yields each frame while it stays true.
        /// </summary>
        private bool _paySecretQueryInProcess = false;
        /// <summary>
        /// Written by the same callback and read by the coroutine once the query flag clears.
        /// </summary>
        private bool _paySecretQuerySuccess = false;
        private bool _viewVipMode = false;
        public UISprite BtnVipRedTipUISprite; //VIP礼包红点提示

        /// <summary>
        /// Makes InitData run only on the first successful validity reply; later replies just
        /// refresh the days on visible cells.
        /// </summary>
        private bool _initReady = false;
        /// <summary>
        /// Handle returned by RegisterServerTimerEvent, kept so UnBindEvent can cancel the
        /// end-of-day refresh.
        /// </summary>
        private Guid _forceUpdateDays;
        /// <summary>
        /// Maps recharge template Id to remaining valid days. It stays null until the first
        /// successful reply, so UpdateRechargeItem must not run before then.
        /// </summary>
        private Dictionary<string, uint> _cardValidDays;
        private void UpdateData()
        {
            var player = ClientApplication.Instance.CurrentPlayer;
            // The last template is taken as the highest VIP level, and _vipTemplates is indexed
            // directly by VIP level below.
            var maxLevel = _vipTemplates[_vipTemplates.Count - 1].Level;
            if (player.VipLevel < maxLevel)
            {
                var total = player.RechargeDataEntity.BaseRealMoneyCount;
                // Example: a total of 300 and a next RealMoney of 500 give need 200 and a slider
                // value of 0.6.
                var next = _vipTemplates[player.VipLevel + 1].RealMoney;
                var need = next - total;

                var tip = _("再充值 [ffe50f]{0}[-] 钻石获得 [ffe50f]VIP{1}[-] 及专属礼包");
                VipTipUILabel.text = string.Format(tip, need, player.VipLevel + 1);
                VipBarUISlider.value = player.RechargeDataEntity.BaseRealMoneyCount / (float)next;
                CurrentVipUILabel.text = "" + player.VipLevel;
                NextVipUILabel.text = "" + (player.VipLevel + 1);
            }
            else
            {
                // At the top level the bar is full and both labels show the maximum level.
                VipTipUILabel.text = _("您已是最高VIP等级了");
                CurrentVipUILabel.text = "" + maxLevel;
                NextVipUILabel.text = " " + (maxLevel);
                VipBarUISlider.value = 1;
            }
        }

        private void InitData()
        {
            // Templates are loaded before anything reads them; _uiVip.InitData receives the VIP
            // lists and the current level.
            _vipTemplates = GameLogic.PlayerLogic.GetVipTemplates();
            _vipBoxTemplates = GameLogic.PlayerLogic.GetVipBoxTemplates();
            _rechargeTemplates = GameLogic.PlayerLogic.GetRechargeTemplates();

            _uiVip.InitData(_vipTemplates,
                _vipBoxTemplates,
                ClientApplication.Instance.CurrentPlayer.VipLevel);

            // _rechargeItems starts empty, so list position i matches cell i; the _initReady guard
            // keeps this loop from appending a second time.
            for (int i = 0; i < UwciExt.GetCellNum(); i++)
            {
                _rechargeItems.Add(UwciExt.GetChildItem(i).GetComponent<UIRechargeItem>());
                _rechargeItems[i].GetComponent<UIEventListener>().onClick = OnClickRechargeItem;
            }

            UpdateData();

            // BindEvent runs before UwciExt.Init, so UpdateRechargeItem is already subscribed to
            // ItemUpdateEvent when the wrap content is sized to the template count.
            BindEvent();

            UwciExt.Init(_rechargeTemplates.Count);

            var tip = _("{0}元 = {1}钻石");
            // The exchange tip is built from fixed numbers, not from templates.
            ExchageTipUILabel.text = string.Format(tip, 1, 10);

            var needRedTip = GameLogic.RechargeLogic.IsMoreVipBoxsReady();
            BtnVipRedTipUISprite.enabled = needRedTip;
        }

        /// <summary>
        /// Subscribed to RechargeFinished; it refreshes VIP progress and then every cell, and cells
        /// mapped to -1 are skipped inside UpdateRechargeItem.
        /// </summary>
        public void UpdateRechargeItemState(string productId)
        {
            UpdateData();
            for (int i = 0; i < UwciExt.GetCellNum(); i++)
            {
                var itemIndex = UwciExt.GetItemIndexByCell(i);
                UpdateRechargeItem(i, itemIndex);
            }
        }

        private void OnClickRechargeItem(GameObject go)
        {
            // The cell index comes from the clicked object's name, so "Item3" gives cell 3; a name
            // that is not "Item" followed by an integer makes int.Parse throw.
            var cellIndex = int.Parse(go.name.Replace("Item", string.Empty));
            var rechargeItemIndex = UwciExt.GetItemIndexByCell(cellIndex);
            var productId = _rechargeTemplates[rechargeItemIndex].Id;
            var productName = _rechargeTemplates[rechargeItemIndex].Name;
            var count = _rechargeTemplates[rechargeItemIndex].Count;
            var amount = _rechargeTemplates[rechargeItemIndex].Amount;
            var rawRealMoneyAmount = _rechargeTemplates[rechargeItemIndex].BaseRealMoneyCount;
            // The template Code string must parse as an int to serve as the SDK wares id.
            var waresId = int.Parse(_rechargeTemplates[rechargeItemIndex].Code);
            var kind = _rechargeTemplates[rechargeItemIndex].Kind;

            SendRechargeRequest(productId, productName, count, amount, rawRealMoneyAmount, waresId, kind);
        }

        private void SendRechargeRequest(string productId, string productName, int productCount, uint amount, uint rawRealMoneyAmount, int waresId, OrderType kind)
        {
            // If the SDK config needs a pay secret or a third-party order id, the parameters come
            // from the server first; otherwise an order id is generated on the client.
            if (SDKConfigHelper.GetConfig().NeedPaySecret || SDKConfigHelper.GetConfig().NeedThirdPartyOrderId)
            {
                StartCoroutine(CoGetPaySecretAndPay(productId, productName, productCount, amount, rawRealMoneyAmount, waresId, kind));
            }
            else
            {
                var orderId = GameLogic.RechargeLogic.GenerateOrderId(productId);
                // On the local path the same order id fills both order id slots, and the pay
                // secret and submit time are empty.
                CallSdkPay(orderId, orderId, productId, productName, productCount, amount, rawRealMoneyAmount, string.Empty, waresId, kind, string.Empty);
            }
        }

        private IEnumerator CoGetPaySecretAndPay(string productId, string productName, int productCount, uint amount, uint rawRealMoneyAmount, int waresId, OrderType kind)
        {
            // Set before the request is sent, so a callback that fires during
            // GetPayParamsFromServer clears it rather than being overwritten by it.
            _paySecretQueryInProcess = true;
            GameLogic.RechargeLogic.GetPayParamsFromServer(productId, GetPaySecretAndPayCallback);
            while (_paySecretQueryInProcess)
            {
                yield return null;
            }

            // On failure the player gets a tip box and no payment is started.
            if (!_paySecretQuerySuccess)
            {
                Manager.ShowTipBox(_("无法完成支付请求，请联系客服"), 2);
                yield break;
            }

            // On success the order ids, pay secret and submit time are all read from
            // RechargeLogic.PayParams.
            CallSdkPay(GameLogic.RechargeLogic.PayParams.OrderId, GameLogic.RechargeLogic.PayParams.ThirdPartyOrderId, productId, productName, productCount, amount, rawRealMoneyAmount,
                GameLogic.RechargeLogic.PayParams.PaySecret, waresId, kind, GameLogic.RechargeLogic.PayParams.SubmitTime);
        }

        private void GetPaySecretAndPayCallback(GameErrorCode err)
        {
            _paySecretQueryInProcess = false;
            _paySecretQuerySuccess = err == GameErrorCode.GeSuccess;
        }

        private void CallSdkPay(string orderId, string thirdPartySdkOrderId, string productId, string productName, int productCount, uint amount, uint rawRealMoneyAmount, string paySecret, int waresId, OrderType kind, string submitTime)
        {
            var localCurrency = 0f;
            // amount is divided by 100 and then by the template's base real-money count: amount
            // 600 and rawRealMoneyAmount 60 give 6 / 60 = 0.1. Because the division is in float, a
            // zero rawRealMoneyAmount yields Infinity, or NaN when amount is also 0.
            localCurrency = ((float)amount / 100) / rawRealMoneyAmount;
            var payParams = new PayParams(
                    (int)amount,
                    thirdPartySdkOrderId,
                    ClientApplication.Instance.CurrentPlayer.Id.ToString(),
                    ClientApplication.Instance.CurrentPlayer.Name,
                    ClientApplication.Instance.CurrentUser.ThirdPartyUid,
                    (int)ClientApplication.Instance.CurrentPlayer.Level,
                    SDKConfigHelper.GetConfig().PayNotifyUrl,
                    productId,
                    productName,
                    productCount,
                    NetworkManager.Instance.CurrentServerTemplate.ServerId.ToString(),
                    NetworkManager.Instance.CurrentServerTemplate.ServerName,
                    ClientApplication.Instance.CurrentPlayer.GuildName,
                    (int)ClientApplication.Instance.CurrentPlayer.RealMoney,
                    (int)ClientApplication.Instance.CurrentPlayer.VipLevel,
                    paySecret,
                    localCurrency,
                    orderId,
                    waresId,
                    submitTime);

            // The recharge-requested event is raised before the SDK pay call and carries the same
            // PayParams.
            EventSenders.LogicEventHolder.OnRechargeRequested(payParams);
            SdkProvider.Instance.Pay(payParams);
        }

        public void OnClickBtnViewVip()
        {
            // Showing VIP hides the recharge panel, fixes the VIP panel's depth and refreshes it
            // for the current VIP level.
            VipPanel.SetActive(true);
            FixPanelDepth(VipPanel.GetComponent<UIPanel>(), -1);
            RechargePanel.SetActive(false);
            _uiVip.UpdateData(ClientApplication.Instance.CurrentPlayer.VipLevel);
        }

        public void OnClickBtnRecharge()
        {
            RechargePanel.SetActive(true);
            FixPanelDepth(RechargePanel.GetComponent<UIPanel>(), -1);
            VipPanel.SetActive(false);
            // The wrap content is initialised again with the template count each time the recharge
            // panel is shown.
            UwciExt.Init(_rechargeTemplates.Count);
        }

        public override bool NeedMainMenuMask
        {
            get { return false; }
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            // A missing or differently typed parameter leaves _viewVipMode at its current value.
            var rechargeParam = param as UIParameters.RechargeParameter;
            if (rechargeParam != null)
            {
                _viewVipMode = rechargeParam.ViewVipInfo;
            }

            // Everything stays hidden until the validity-days reply arrives, because the items are
            // not built without it.
            BgGameObject.SetActive(false);
            RechargePanel.SetActive(false);
            VipPanel.SetActive(false);

            SendGetCardValidTimeMsg();
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            // Removes the subscriptions and cancels the end-of-day timer made by BindEvent.
            UnBindEvent();
        }

        protected override void InitializeComponents()
        {
            // the handlers the screen's prefab wired
            UIEventListener.Get(transform.Find("BtnViewVip").gameObject).onClick = go => OnClickBtnViewVip();
            UIEventListener.Get(transform.Find("BtnRecharge").gameObject).onClick = go => OnClickBtnRecharge();
            UIEventListener.Get(transform.Find("BtnClose").gameObject).onClick = go => OnClickBtnClose();
            // The VIP box and arrow buttons belong to _uiVip but are wired here to its handlers.
            UIEventListener.Get(_uiVip.BtnBuyBoxUIButton.gameObject).onClick = go => _uiVip.OnClickBtnBuyGift();
            UIEventListener.Get(_uiVip.BtnArrowLeft.gameObject).onClick = go => _uiVip.OnClickBtnLeft();
            UIEventListener.Get(_uiVip.BtnArrowRight.gameObject).onClick = go => _uiVip.OnClickBtnRight();
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        private void UpdateRechargeItem(int cellIndex, int itemIndex)
        {
            // -1 means the cell currently maps to no recharge template.
            if (itemIndex == -1)
            {
                return;
            }

            var needButtonEnableTag = true;
            var rechargeTemplate = _rechargeTemplates[itemIndex];
            var rechargeItemBuyRecord = ClientApplication.Instance.CurrentPlayer.RechargeDataEntity.OrderDetails;
            if (rechargeItemBuyRecord.ContainsKey(rechargeTemplate.Id))
            {
                // A product with a purchase record keeps its button enabled only while the
                // recorded value is 0; products without a record stay enabled.
                needButtonEnableTag = rechargeItemBuyRecord[rechargeTemplate.Id] == 0;
            }


            uint days = 0;
            // A template absent from _cardValidDays is shown with 0 days.
            if (_cardValidDays.ContainsKey(rechargeTemplate.Id))
                days = _cardValidDays[rechargeTemplate.Id];
            _rechargeItems[cellIndex].UpdateItem(rechargeTemplate, days, needButtonEnableTag);
        }

        private void BindEvent()
        {
            // Every subscription here has a matching removal in UnBindEvent.
            UwciExt.ItemUpdateEvent += UpdateRechargeItem;
            EventCenter.LogicEvents.PlayerVipLevelChanged += UpdateData;
            EventCenter.LogicEvents.RechargeFinished += UpdateRechargeItemState;
            EventCenter.LogicEvents.VipBoxBuyFinished += UpdateBtnVipPrivilegeTip;
            //到23.59分强制刷新
            PlanForceUpdateCardValidTime();
        }

        private void UnBindEvent()
        {
            UwciExt.ItemUpdateEvent -= UpdateRechargeItem;
            EventCenter.LogicEvents.PlayerVipLevelChanged -= UpdateData;
            EventCenter.LogicEvents.RechargeFinished -= UpdateRechargeItemState;
            EventCenter.LogicEvents.VipBoxBuyFinished -= UpdateBtnVipPrivilegeTip;

            //取消强制更新的计数器事件。
            GameLogic.ServerTimerLogic.CancelEvent(_forceUpdateDays);
        }

        private void UpdateBtnVipPrivilegeTip(string vipBoxId)
        {
            var needRedTip = GameLogic.RechargeLogic.IsMoreVipBoxsReady();
            BtnVipRedTipUISprite.enabled = needRedTip;
        }

        public void OnClickBtnClose()
        {
            Manager.HideUI(Id);
        }

        private void GetCardValidTimeCallBack(GameErrorCode ge, Dictionary<string,uint> data )
        {
            // Success replaces the whole days map; failure shows the error text and closes the
            // screen.
            if (ge == GameErrorCode.GeSuccess)
            {
                _cardValidDays = data;
                //第一次初始数据，因为有有效天数数据才初始物品，
                //物品价格和VIP礼包需要黑色皮肤
                if (!this._initReady)
                {
                    this.BgGameObject.SetActive(true);
                    this._initReady = true;
                    // InitData builds the cells, then the parameter read in OnStartInternal
                    // decides which panel opens.
                    this.InitData();
                    if (_viewVipMode == true)
                    {
                        this.VipPanel.SetActive(true);
                        this.FixPanelDepth(this.VipPanel.GetComponent<UIPanel>(), -1);
                        this._uiVip.UpdateData(ClientApplication.Instance.CurrentPlayer.VipLevel);
                    }
                    else
                    {
                        this.RechargePanel.SetActive(true);
                        this.FixPanelDepth(this.RechargePanel.GetComponent<UIPanel>(), -1);
                    }
                }
                else
                {
                    // Later replies, including the end-of-day forced one, only update the days on
                    // cells reported as in view, leaving prices and buttons as they are.
                    var minCellIndex = UwciExt.GetItemIndexMinInView();
                    var maxCellIndex = UwciExt.GetItemIndexMaxInView();
                    int itemIndex = 0;
                    for (int cellIndex = minCellIndex; cellIndex <= maxCellIndex; cellIndex++)
                    {
                        itemIndex = UwciExt.GetItemIndexByCell(cellIndex);
                        if (itemIndex == -1) continue;
                        var rechargeTemplate = this._rechargeTemplates[itemIndex];
                        
                        uint days = 0;
                        if (this._cardValidDays.ContainsKey(rechargeTemplate.Id))
                            days = this._cardValidDays[rechargeTemplate.Id];
                        _rechargeItems[cellIndex].UpdateItemDaysInfo(rechargeTemplate, days);

                    }
                }


            }
            else
            { 
                Manager.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(ge),2);
                Manager.HideUI(Id);
            }
        }

        private void SendGetCardValidTimeMsg()
        {
            StartCoroutine(GameLogic.RechargeLogic.CoSendGetCardValidPeriodMsg(GetCardValidTimeCallBack, false));
        }
        /// <summary>
        /// Sends the same request as SendGetCardValidTimeMsg but with the flag set to true; it is
        /// the callback registered for the end-of-day timer.
        /// </summary>
        private void ForceUpdateCardValidTime()
        {
            StartCoroutine(GameLogic.RechargeLogic.CoSendGetCardValidPeriodMsg(GetCardValidTimeCallBack, true));
        }

        private void PlanForceUpdateCardValidTime()
        {
            var now = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            //获取当前这一天的截止时间
            var goal = DateTime.Parse(now.ToShortDateString() + " 23:59:59");
            TimeSpan ts = new TimeSpan();
            ts = goal - now;
            // Only the hours, minutes and seconds of the difference are used, so at 22:30:15 the
            // delay is 1:29:44 and any milliseconds are dropped. The timer is registered once per
            // BindEvent, and ForceUpdateCardValidTime does not schedule another.
            _forceUpdateDays = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(now, 
                new TimeSpan(0,ts.Hours,ts.Minutes,ts.Seconds), ForceUpdateCardValidTime);
        }
    }
}
