/*
 * Lets the player buy game money with real money, one purchase per click. On load it asks the
 * server for shop info only when ShopLogic holds none yet. The buttons are wired in
 * InitializeComponents, and the labels are filled on start. A buy click is first checked locally
 * by CheckCanBuyGameMoney, then sent as a server coroutine. That coroutine's record callback shows
 * the money gained, and the labels are refreshed after the request whatever its result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// 购买金币界面 "UI_BuyGameMoney" (opened by the main menu's gold, the shop, equipment, skill and evolution screens):
    /// written from the calls the code makes for it (ShopOperations' Buy GameMoney part).
    /// </summary>
    class UIBuyGameMoney : UIBase
    {
        public UILabel LblLeftCount;
        public UILabel LblCost;
        public UILabel LblAmount;
        public UIButton BtnBuy;
        public UIButton BtnExit;

        /// <summary>
        /// When shop info is already cached, loading ends at once. If the request fails or still
        /// leaves ShopInfo null, the error text is shown and CancelLoad is called.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            if (ShopLogic.ShopInfo != null)
                yield break;
            var co = StartCoroutine<GameErrorCode>(ShopLogic.CoGetShopFromSever());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success || ShopLogic.ShopInfo == null)
            {
                Manager.ShowTipBox(GetGameErrorCodeString(co.ReturnValue));
                CancelLoad();
            }
        }

        protected override void InitializeComponents()
        {
            UIEventListener.Get(BtnBuy.gameObject).onClick = btnBuy_Click;
            UIEventListener.Get(BtnExit.gameObject).onClick = go => Manager.HideUI(Id);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            UpdateData();
        }

        private void UpdateData()
        {
            // All three labels describe a single purchase, matching the 1 used by btnBuy_Click and
            // CoBuyGameMoney.
            LblLeftCount.text = string.Format(_("今日剩余购买次数：{0}"), ShopLogic.LeftCountOfBuyGameMoney());
            LblCost.text = ShopLogic.CostRealMoneyOfBuyGameMoney(1).ToString();
            LblAmount.text = ShopLogic.AmountOfBuyGameMoney().ToString();
        }

        private void btnBuy_Click(GameObject go)
        {
            // The local check runs first, so a purchase it rejects never reaches the server.
            var code = ShopLogic.CheckCanBuyGameMoney(1);
            if (code != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GetGameErrorCodeString(code));
                return;
            }
            StartCoroutine(CoBuyGameMoney());
        }

        private IEnumerator CoBuyGameMoney()
        {
            // The records of the purchase go to BuyGameMoneyCallback; this coroutine only shows
            // the error code when the result is not Success.
            var co = StartCoroutine<GameErrorCode>(ShopLogic.CoBuyGameMoney(1, BuyGameMoneyCallback));
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
                Manager.ShowTipBox(GetGameErrorCodeString(co.ReturnValue));
            // Runs after success and failure alike, so the left count and cost are read again
            // either way.
            UpdateData();
        }

        private void BuyGameMoneyCallback(List<BuyGameMoneyRecord> records)
        {
            // The largest CriticalCount among the records picks the message, and the amounts are
            // summed as long. For example, increases of 1000 and 2000 with critical counts 1 and 2
            // give critical 2, so the critical format shows 3000 with ×2.
            var critical = records.Max(r => r.CriticalCount);
            Manager.ShowTipBox(string.Format(_(critical > 1 ? "暴击×{1}！获得{0}金币" : "获得{0}金币"), records.Sum(r => (long)r.GameMoneyIncrease), critical));
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
        }
    }
}
