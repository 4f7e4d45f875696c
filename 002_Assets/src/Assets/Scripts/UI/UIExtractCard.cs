/*
 * Runs the gacha screen. On load it initialises the gacha logic and waits for the special-item
 * list, which it shows as names joined by spaces. On start it fills the price, item-count and
 * free-draw labels and registers a one-second server timer that refreshes them; the timer is
 * cancelled on destroy. The four buttons draw one or ten, normal or rare: Gacha checks locally and
 * sends the request, and on success GachaCallback applies the draw locally, lists the pokemons and
 * items received and refreshes the labels, while refusals and failures show a tip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using UnityEngine;
using Pokemon = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// 精灵乐园（抽卡）界面 "UI_ExtractCard" (opened by the main menu's ButtonPark): written from the calls the code
    /// offers for it (GachaOperations, GachaInfoOperations.CoSendSpecialItemsRequest).
    /// </summary>
    class UIExtractCard : UIBase
    {
        public UILabel LblNormalPrice;
        public UILabel LblRarePrice;
        public UILabel LblFreeTime;
        public UILabel LblFirstRare;
        public UILabel LblSpecialItems;
        public UILabel LblResult;
        public UIButton BtnNormalOne;
        public UIButton BtnNormalTen;
        public UIButton BtnRareOne;
        public UIButton BtnRareTen;
        public UIButton BtnExit;
        /// <summary>
        /// Id of the per-second timer event, kept so OnDestroyInternal can cancel it.
        /// </summary>
        private System.Guid _perSecond;

        private static GachaOperations GachaLogic
        {
            get { return GameLogic.GachaLogic; }
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            GachaLogic.InitMembers();
            // The coroutine waits for the request, and ShowSpecialItems is its callback.
            yield return StartCoroutine(GameLogic.GachaInfoLogic.CoSendSpecialItemsRequest(ShowSpecialItems));
        }

        protected override void InitializeComponents()
        {
            UIEventListener.Get(BtnNormalOne.gameObject).onClick = go => Gacha(false, 1);
            UIEventListener.Get(BtnNormalTen.gameObject).onClick = go => Gacha(false, 10);
            UIEventListener.Get(BtnRareOne.gameObject).onClick = go => Gacha(true, 1);
            UIEventListener.Get(BtnRareTen.gameObject).onClick = go => Gacha(true, 10);
            UIEventListener.Get(BtnExit.gameObject).onClick = go => Manager.HideUI(Id);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            UpdateData();
            // The timer starts at the calculated server time and repeats every second (0 days, 0
            // hours, 0 minutes, 1 second), so the free-draw countdown label ticks.
            _perSecond = ServerTimerLogic.RegisterServerTimerEvent(ServerTimerLogic.GetCaculatedServerTime(), new System.TimeSpan(0, 0, 0, 1), UpdateData);
        }

        private void UpdateData()
        {
            var items = CurrentPlayer.ItemInventory;
            var normalItem = OperatorBase.CoreSetting.NormalGachaItemTemplateId;
            var rareItem = OperatorBase.CoreSetting.RareGachaItemTemplateId;
            // Each price line takes three values in order: the money per draw, the draw item's
            // name and how many of that item the player holds.
            LblNormalPrice.text = string.Format(_("{0}金币/次  {1}：{2}"), GachaLogic.GameMoneyOfNormalGachaItem,
                GachaOperations.GetGachaItemName(normalItem), items.GetItemCount(normalItem));
            LblRarePrice.text = string.Format(_("{0}钻石/次  {1}：{2}"), GachaLogic.RealMoneyOfRareGachaItem,
                GachaOperations.GetGachaItemName(rareItem), items.GetItemCount(rareItem));
            // While free-draw seconds remain, the label shows the remaining time; at zero or below
            // it shows the fixed free text.
            LblFreeTime.text = GachaLogic.GetFreeGachaLeftTimeBySeconds() > 0
                ? string.Format(_("{0}后免费"), GachaLogic.GetFreeGachaLeftTime())
                : _("本次免费");
            LblFirstRare.text = _("首次珍稀抽卡");
            LblFirstRare.gameObject.SetActive(GachaLogic.IsFirstRareGacha());
        }

        private void ShowSpecialItems(List<GachaSpecialItemInfo> infos)
        {
            // An empty list gives an empty label, since joining no names gives an empty string.
            LblSpecialItems.text = string.Join(" ", infos.Select(i => GachaOperations.GetGachaItemName(i.TemplateId)).ToArray());
        }

        private void Gacha(bool rare, int count)
        {
            bool needCost;
            // The check matching rare runs before anything is sent, so a refused draw sends no
            // request.
            var code = rare ? GachaLogic.CheckCanRareGacha(count, out needCost) : GachaLogic.CheckCanNormalGacha(count, out needCost);
            if (code != GameErrorCode.Success)
            {
                Manager.ShowTipBox(RefusalText(code));
                return;
            }
            // The adapter drops the isNormal flag the logic passes and uses this call's rare and
            // count, so GachaCallback applies the same kind and number of draws that was
            // requested.
            System.Action<bool, List<Pokemon>, List<TemplateWithCount>, bool> done =
                (isNormal, pokemons, items, fromMail) => GachaCallback(rare, count, pokemons, items, fromMail);
            StartCoroutine(rare
                ? GachaLogic.CoSendRareGachaRequest(count, done, GachaFailed)
                : GachaLogic.CoSendNormalGachaRequest(count, done, GachaFailed));
        }

        private void GachaCallback(bool rare, int count, List<Pokemon> pokemons, List<TemplateWithCount> items, bool fromMail)
        {
            // Local gacha state changes only after the server has answered with a result.
            if (rare)
                GachaLogic.ExcuteRareGacha(count);
            else
                GachaLogic.ExcuteNormalGacha(count);
            // Pokemons come first, one line each with a star when IsGachaItemNeedShow holds for
            // them, then one line per item as name and count, e.g. two of an item give "name x2".
            var lines = pokemons.Select(p => GachaOperations.GetGachaItemName(p.TemplateId) + (GachaLogic.IsGachaItemNeedShow(p.TemplateId) ? "★" : ""))
                .Concat(items.Select(i => GachaOperations.GetGachaItemName(i.TemplateId) + " x" + i.Count)).ToList();
            if (fromMail)
                lines.Add(_("精灵背包已满，精灵已通过邮件发送"));
            LblResult.text = string.Join("\n", lines.ToArray());
            UpdateData();
        }

        private void GachaFailed(GameErrorCode code)
        {
            Manager.ShowTipBox(RefusalText(code));
        }

        /// <summary>The tip for a refused draw (the gacha level codes have no text of their own).</summary>
        private static string RefusalText(GameErrorCode code)
        {
            // Both level codes share one text built from the gacha level limit in the core
            // setting; any other code uses the shared error text.
            switch (code)
            {
                case GameErrorCode.PlayerLevelNotReachedGachaLevelLimited:
                case GameErrorCode.LevelLimited:
                    return string.Format(_("需要达到{0}级才能进入精灵乐园"), OperatorBase.CoreSetting.GachaLevelLimited);
                default:
                    return GetGameErrorCodeString(code);
            }
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            // Stops the per-second refresh registered in OnStartInternal.
            ServerTimerLogic.CancelEvent(_perSecond);
        }
    }
}
