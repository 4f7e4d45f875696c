/*
 * Shows two timed gifts, a countdown gift and a second-day login gift. Each has its reward text, a
 * time label and a claim button that is hidden while ActivityLogic returns no template for it.
 * OnStartInternal fills the view once and registers a one-second server timer that reruns
 * UpdateData. The timer's id is kept in _perSecond so OnDestroyInternal can cancel it. Both claims
 * run through ActivityLogic coroutines and end in UpdateData; only the countdown claim is checked
 * locally first.
 */
using System;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// 倒计时礼包界面 "UI_CountdwonGiftDetails" (opened by the main menu on entering while a countdown gift or a login
    /// pokemon gift is left): written from the calls the code makes for it (ActivityOperations' countdown gift and
    /// second day gift parts).
    /// </summary>
    class UICountdwonGiftDetails : UIBase
    {
        public UILabel LblCountdownGift;
        public UILabel LblCountdownTime;
        public UIButton BtnGetCountdownGift;
        public UILabel LblLoginGift;
        public UILabel LblLoginTime;
        public UIButton BtnGetLoginGift;
        public UIButton BtnExit;
        /// <summary>
        /// Id returned by RegisterServerTimerEvent; OnDestroyInternal passes it to CancelEvent.
        /// </summary>
        private Guid _perSecond;

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield break;
        }

        protected override void InitializeComponents()
        {
            UIEventListener.Get(BtnGetCountdownGift.gameObject).onClick = BtnGetCountdownGift_Click;
            UIEventListener.Get(BtnGetLoginGift.gameObject).onClick = go => StartCoroutine(CoGetLoginGift());
            UIEventListener.Get(BtnExit.gameObject).onClick = go => Manager.HideUI(Id);
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            UpdateData();
            // Starts at the computed server time and repeats every second, so both remaining-time
            // labels count down once per second.
            _perSecond = ServerTimerLogic.RegisterServerTimerEvent(ServerTimerLogic.GetCaculatedServerTime(), new TimeSpan(0, 0, 0, 1), UpdateData);
        }

        private void UpdateData()
        {
            var countdownGift = ActivityLogic.GetCountdownGiftTemplate();
            BtnGetCountdownGift.gameObject.SetActive(countdownGift != null);
            // When a gift has no template, its labels are set to empty, so no old text stays after
            // the gift is gone.
            LblCountdownGift.text = countdownGift == null ? string.Empty : string.Format("{0} x{1}", TemplateName(countdownGift.TemplateId), countdownGift.Count);
            LblCountdownTime.text = countdownGift == null ? string.Empty : TimeText(ActivityLogic.CountdownGiftRemainTimeSpan());

            var loginGift = ActivityLogic.GetSecondDayGiftTemplate();
            BtnGetLoginGift.gameObject.SetActive(loginGift != null);
            // Each award becomes "name xCount" and the parts are joined by spaces; two awards with
            // counts 1 and 5 give "A x1 B x5".
            LblLoginGift.text = loginGift == null ? string.Empty
                : string.Join(" ", loginGift.Awards.ConvertAll(award => string.Format("{0} x{1}", TemplateName(award.TemplateId), award.Count)).ToArray());
            LblLoginTime.text = loginGift == null ? string.Empty : TimeText(ActivityLogic.SecondDayGiftRemainTimeSpan());
        }

        private static string TimeText(TimeSpan left)
        {
            // Hours come from TotalHours, so spans over a day stay in hours: 1 day 2 h 3 min 4 s
            // shows 26:03:04. A zero or negative span shows the claimable text instead.
            return left.TotalSeconds > 0 ? string.Format(_("{0:D2}:{1:D2}:{2:D2}后可领取"), (int)left.TotalHours, left.Minutes, left.Seconds) : _("可领取");
        }

        private static string TemplateName(string templateId)
        {
            // The id is looked up as an item, a pokemon and an equipment template, all three every
            // time. The first found name wins in that order, and the raw id is returned when none
            // match.
            var item = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(templateId);
            var pokemon = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(templateId);
            var equipment = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(templateId);
            return item != null ? item.Name : pokemon != null ? pokemon.Name : equipment != null ? equipment.Name : templateId;
        }

        private void BtnGetCountdownGift_Click(GameObject go)
        {
            // Checked locally so a claim it rejects shows its error without a server request.
            var code = ActivityLogic.CheckCanReciveCountdwonGiftClock();
            if (code != GameErrorCode.Success)
            {
                Manager.ShowTipBox(GetGameErrorCodeString(code));
                return;
            }
            StartCoroutine(CoGetCountdownGift());
        }

        private IEnumerator CoGetCountdownGift()
        {
            var co = StartCoroutine<GameErrorCode>(ActivityLogic.CoGetCountdwonGift());
            yield return co.ActualCoroutine;
            if (co.ReturnValue != GameErrorCode.Success)
                Manager.ShowTipBox(GetGameErrorCodeString(co.ReturnValue));
            UpdateData();
        }

        private IEnumerator CoGetLoginGift()
        {
            var co = StartCoroutine<GameErrorCode>(ActivityLogic.CoGetLoginPokemonGift());
            yield return co.ActualCoroutine;
            // Unlike the countdown claim, this path shows a tip on success as well as on failure.
            Manager.ShowTipBox(co.ReturnValue == GameErrorCode.Success ? _("领取成功") : GetGameErrorCodeString(co.ReturnValue));
            UpdateData();
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            // Stops the per-second timer registered in OnStartInternal.
            ServerTimerLogic.CancelEvent(_perSecond);
        }
    }
}
