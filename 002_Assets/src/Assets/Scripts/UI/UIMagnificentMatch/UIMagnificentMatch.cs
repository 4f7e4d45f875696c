/*
 * Drives the grouped boss-match screen: it loads the group's fight state from the match logic,
 * fills the player, medal and monster entries, and keeps them current through two server-timer
 * events and several match-logic events. A per-turn timer re-requests the fight info and rebuilds
 * the view, while a one-second timer refreshes the countdowns, medals, buff and monster charge.
 * Attack rounds reported by the match logic are replayed as a coroutine, spaced evenly over the
 * time left in the turn. Timers and event handlers are registered in Awake and OnStartInternal and
 * must all be removed in OnDestroyInternal, since the logic objects can outlive this screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIMagnificentMatch
{

    using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

    internal class UIMagnificentMatch : UIBase
    {
        /// <summary>
        /// Set in Awake and read through Instance; it is never cleared on destroy, so it points at
        /// the most recently awoken screen.
        /// </summary>
        private static UIMagnificentMatch _instance;
        public UILabel LblKillMonster;
        public UILabel LblLeftTime;
        public UIGrid GrdOthers;
        /// <summary>
        /// Set true on each load and cleared by the first attack round handled, so the Supply
        /// trimming in AttackActionCallback runs only once per load.
        /// </summary>
        private bool _isFirstTimeIn = true;
        /// <summary>
        /// Player slots gathered from the GrdOthers children in Awake; paired by index with
        /// _othersMedalList, so both grids are expected to hold the same number of entries.
        /// </summary>
        private List<UIPlayerEntry> _othersBattleList;

        public UIPlayerEntry MeEntry;
        public UIButton BtnResurgence;
        public UILabel LblResurgenceTime;
        public UILabel LblProtectCount;
        public UILabel LblBuff;
        public UIPokemonEntry MonsterEntry;

        public UIGrid GrdOthersMedal;
        private List<UIPlayerEntry> _othersMedalList;
        public UILabel LblMyMedal;
        public UILabel LblMyBuff;
        public UIButton BtnResetTime;
        public UIButton BtnRule;
        public UIButton BtnBattleLog;

        public UIPanel PneRule;
        public UILabel LblRuleTitle;
        public UILabel LblRuleContent;
        public UIButton BtnRuleExit;

        /// <summary>
        /// Handles returned by RegisterServerTimerEvent, kept so OnDestroyInternal can cancel both
        /// repeating timers.
        /// </summary>
        private Guid _turnCountDownEventGuid;
        private Guid _doPerSecond;

        internal static UIMagnificentMatch Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Caches the child entries, wires the buttons and fills static texts; the cost labels read
        /// CoreSetting so they match the amounts checked in the click handlers. AttackAction is
        /// subscribed here rather than in OnStartInternal, so it is active from the first frame.
        /// </summary>
        private void Awake()
        {
            _instance = this;
            _othersBattleList = GrdOthers.transform.GetComponentsInChildren<UIPlayerEntry>().ToList();
            _othersMedalList = GrdOthersMedal.transform.GetComponentsInChildren<UIPlayerEntry>().ToList();

            UIEventListener.Get(BtnResurgence.gameObject).onClick = BtnResurgence_Click;

            BtnResurgence.transform.FindChild("Label").GetComponent<UILabel>().text =
                string.Format(_("购买保护\n{0}钻"), CoreSetting.GroupBuyLifeConsumeRealMoney);

            UIEventListener.Get(BtnResetTime.gameObject).onClick = BtnResetTime_Click;

            BtnResetTime.transform.FindChild("Label").GetComponent<UILabel>().text =
                string.Format(_("重置时间\n{0}钻石"), CoreSetting.ResetPvpTimeConsumeRealMoney);

            UIEventListener.Get(BtnRule.gameObject).onClick = BtnRule_Click;

            BtnRule.transform.FindChild("Label").GetComponent<UILabel>().text = _("规则说明");

            UIEventListener.Get(BtnBattleLog.gameObject).onClick = BtnBattleLog_Click;

            BtnBattleLog.transform.FindChild("Label").GetComponent<UILabel>().text = _("战 报");

            LblKillMonster.text = _("击杀怪物，与其他玩家争夺，努力获得更多奖章，赢取丰厚奖励！");
            LblBuff.text = _("击杀神兽的玩家可获得20%伤害提升BUFF");
            UIEventListener.Get(BtnRuleExit.gameObject).onClick = BtnRuleExit_Click;
            LblRuleTitle.text = _("规则说明");

            LblRuleContent.text =
                _("1.大赛将最多10名战力接近训练师分配至同1组\n" +
                  "2.与BOSS战斗可获得各种奖励，并有几率获得持续20%攻击加成效果\n" +
                  "3.最终击杀BOSS的训练师可获得奖章和额外奖励\n" +
                  "4.购买保护效果将使训练师免受1次BOSS攻击，保护次数可累加\n" +
                  "5.通过争夺奖杯，可抢夺其他玩家的部分奖章，而挑战失败则将失去部分奖章\n" +
                  "6.比赛持续2天，结束后将按组内排名和奖章数量结算奖励，并发放至各位训练师的邮箱中");

            GameManager.Instance.MagnificentMatchLogic.AttackAction += AttackActionCallback;
        }

        /// <summary>
        /// Hiding the screen on pause means it is loaded again, and the fight info fetched again,
        /// after the app resumes.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                Manager.HideUI(Id);
            }
        }

        public override bool NeedMainMenuMask
        {
            get { return true; }
        }

        /// <summary>
        /// A return of GameErrorCode.Invalid is treated as success; any other code shows its
        /// message for 2 seconds and cancels the load instead of showing stale data.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            _isFirstTimeIn = true;
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MagnificentMatchLogic.CoGetGroupPveFightInfo());

            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.Invalid)
            {
                Manager.ShowTipBox(string.Format(_("{0}"), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 2);
                CancelLoad();
            }
            else
            {
                InitData();
            }
        }

        protected override void InitializeComponents()
        {
            // Running the exit handler at setup makes the rule panel start hidden.
            BtnRuleExit_Click(BtnRuleExit.gameObject);
        }

        /// <summary>
        /// The per-turn request first fires 500 ms after the first automatic request time and then
        /// repeats every TurnInseonds seconds; the one-second timer starts at the current server
        /// time.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            _turnCountDownEventGuid = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(
                GameLogic.MagnificentMatchLogic.GetFirstAutoRequestPveTime().AddMilliseconds(500),
                new TimeSpan(0, 0, (int)CoreSetting.TurnInseonds),
                GetPveInfo);

            _doPerSecond = GameLogic.ServerTimerLogic.RegisterServerTimerEvent(GameLogic.ServerTimerLogic.GetCaculatedServerTime(), new TimeSpan(0, 0, 0, 1), DoPerSecond);
            GameLogic.MagnificentMatchLogic.PvpCountingDownAction += UpdateBtnResetTime;
            GameLogic.MagnificentMatchLogic.PlayerListPointChanged += UpdatePlayerMedal;
        }

        protected override void OnEnableInternal()
        {
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
            GameLogic.ServerTimerLogic.CancelEvent(_turnCountDownEventGuid);
            GameLogic.ServerTimerLogic.CancelEvent(_doPerSecond);
            GameLogic.MagnificentMatchLogic.PlayerListPointChanged -= UpdatePlayerMedal;
            GameLogic.MagnificentMatchLogic.PvpCountingDownAction -= UpdateBtnResetTime;
            GameLogic.MagnificentMatchLogic.AttackAction -= AttackActionCallback;
        }

        private void DoPerSecond()
        {
            UpdateMatchCountDown();
            UpdateMyMedal();
            UpdateMyBuff();
            UpdateResurgenceTime();
            MonsterEntry.UpdateCharge();
        }

        /// <summary>
        /// Timer callback for the per-turn event; it only starts the coroutine, since the timer
        /// expects a plain method.
        /// </summary>
        private void GetPveInfo()
        {
            StartCoroutine(CoGetPveInfo());
        }

        /// <summary>
        /// Same request as CoOnLoad, but a failure here hides the whole screen because loading has
        /// already finished.
        /// </summary>
        private IEnumerator CoGetPveInfo()
        {
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MagnificentMatchLogic.CoGetGroupPveFightInfo());

            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.Invalid)
            {
                Manager.ShowTipBox(string.Format(_("{0}"), GameLogic.GetGameErrorCodeString(co.ReturnValue)), 2);
                Manager.HideUI(Id);
            }
            else
            {
                InitData();
            }
        }

        /// <summary>
        /// Splits PlayerList into the local player, shown in MeEntry, and everyone else, who fill
        /// the slots in list order.
        /// </summary>
        private void InitData()
        {
            var othersMemberList = new List<GroupMemberMemoryData>();
            if (GameLogic.MagnificentMatchLogic.PlayerList != null && GameLogic.MagnificentMatchLogic.PlayerList.Count > 0)
            {
                foreach (var memberMemoryData in GameLogic.MagnificentMatchLogic.PlayerList)
                {
                    if (memberMemoryData.MemberId != GameLogic.MagnificentMatchLogic.Me.MemberId)
                    {
                        othersMemberList.Add(memberMemoryData);
                    }
                    else
                    {
                        MeEntry.InitData(memberMemoryData);
                    }
                }
            }

            // Each slot is shown first and hidden again only if no player falls on it. With 10
            // slots and 6 other players, slots 0–5 are filled and slots 6–9 are hidden.
            for (int i = 0; i < _othersBattleList.Count; i++)
            {
                UITools.Instance.ShowGameObject(_othersBattleList[i].gameObject, _othersMedalList[i].gameObject);
                if (i >= othersMemberList.Count)
                {
                    UITools.Instance.HideGameObject(_othersBattleList[i].gameObject, _othersMedalList[i].gameObject);
                    continue;
                }

                _othersBattleList[i].InitData(othersMemberList[i]);
                _othersMedalList[i].InitData(othersMemberList[i]);
            }

            MonsterEntry.InitData(GameLogic.MagnificentMatchLogic.TurnBeginMonster);

            if (GameLogic.MagnificentMatchLogic.IsPlayerAlive(GameLogic.MagnificentMatchLogic.Me))
            {
                UITools.Instance.HideGameObject(LblResurgenceTime.gameObject);
            }
            else
            {
                UITools.Instance.ShowGameObject(LblResurgenceTime.gameObject);
            }

            UpdateLblProtectCount();
        }

        /// <summary>
        /// Refreshes only the medal counts, relying on the slots keeping the player order set by
        /// the last InitData, so it rebuilds no entries and does not touch the battle slots' data.
        /// </summary>
        private void UpdatePlayerMedal()
        {
            var othersMemberList = new List<GroupMemberMemoryData>();
            if (GameLogic.MagnificentMatchLogic.PlayerList != null && GameLogic.MagnificentMatchLogic.PlayerList.Count > 0)
            {
                foreach (var memberMemoryData in GameLogic.MagnificentMatchLogic.PlayerList)
                {
                    if (memberMemoryData.MemberId != GameLogic.MagnificentMatchLogic.Me.MemberId)
                    {
                        othersMemberList.Add(memberMemoryData);
                    }
                    
                }
            }

            for (int i = 0; i < _othersBattleList.Count; i++)
            {
                UITools.Instance.ShowGameObject(_othersBattleList[i].gameObject, _othersMedalList[i].gameObject);
                if (i >= othersMemberList.Count)
                {
                    UITools.Instance.HideGameObject(_othersBattleList[i].gameObject, _othersMedalList[i].gameObject);
                    continue;
                }

                _othersMedalList[i].UpdateMedalCount();
            }

            UpdateMyMedal();
        }
        private void UpdateMatchCountDown()
        {
            LblLeftTime.text = string.Format(_("本次大赛剩余时间：{0}"), GameLogic.MagnificentMatchLogic.GetCurrentMatchLeftTime());
        }

        private void UpdateResurgenceTime()
        {
            string countDown = GameLogic.MagnificentMatchLogic.GetResurgenceLeftTime();

            LblResurgenceTime.text = string.Format(_("复活时间{0}"),countDown);
        }

        private void UpdateLblProtectCount()
        {
            LblProtectCount.text = string.Format(_("保护次数 {0}次"), GameLogic.MagnificentMatchLogic.GetInvincibleTimes(GameLogic.MagnificentMatchLogic.Me));
        }

        private void UpdateMyBuff()
        {
            LblMyBuff.text = string.Format(_("您已获得伤害+20% 剩余{0}"),GameLogic.MagnificentMatchLogic.MyBuffCountDown());
        }

        /// <summary>
        /// Returns early when Me is null, because this also runs from the one-second timer before
        /// any fight info may have arrived.
        /// </summary>
        internal void UpdateMyMedal()
        {
            if (GameLogic.MagnificentMatchLogic.Me == null)
            {
                return;
            }
            LblMyMedal.text = string.Format(_("我的       :{0}            下次可争夺时间{1}"),
                GameLogic.MagnificentMatchLogic.Me.Point,
                GameLogic.MagnificentMatchLogic.PvpCountDown());
        }

        /// <summary>
        /// Receives the PvP countdown state: the reset button is clickable only while a countdown
        /// is running.
        /// </summary>
        private void UpdateBtnResetTime(bool isCountingDown)
        {
            BtnResetTime.isEnabled = isCountingDown;
        }

        /// <summary>
        /// Checks the balance locally before sending anything; when it is short, the request is
        /// never sent and the shared need-more-money event is raised instead.
        /// </summary>
        private void BtnResurgence_Click(GameObject go)
        {
            if (ClientApplication.Instance.CurrentPlayer.RealMoney < CoreSetting.GroupBuyLifeConsumeRealMoney)
            {
                LogicEventHolder.OnNeedMoreRealMoney();
                return;
            }

            StartCoroutine(CoInviciblePlayerInGroupCompetition());
        }

        /// <summary>
        /// Requests one protection; the protect count label is refreshed only on success.
        /// </summary>
        private IEnumerator CoInviciblePlayerInGroupCompetition()
        {
            var co = StartCoroutine<GameErrorCode>(GameLogic.MagnificentMatchLogic.CoInviciblePlayerInGroupCompetition(1u));

            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.Invalid)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2);
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("购买保护次数成功"), 2);
                UpdateLblProtectCount();
            }
        }

        private void BtnResetTime_Click(GameObject go)
        {
            if (ClientApplication.Instance.CurrentPlayer.RealMoney < CoreSetting.ResetPvpTimeConsumeRealMoney)
            {
                LogicEventHolder.OnNeedMoreRealMoney();
                return;
            }

            StartCoroutine(CoResetTime());
        }

        private IEnumerator CoResetTime()
        {
            var co = StartCoroutine<GameErrorCode>(GameLogic.MagnificentMatchLogic.CoResetPvpTime());

            yield return co.ActualCoroutine;

            if (co.ReturnValue != GameErrorCode.Invalid)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(co.ReturnValue), 2);
            }
            else
            {
                UIManager.Instance.ShowTipBox(_("重置时间成功"), 2);
            }
        }

        private void BtnBattleLog_Click(GameObject go)
        {
            // Opens the summary screen on top of this one, passing this screen as its parent.
            StartCoroutine(UIManager.Instance.CoShowUI("UI_MagnificentMatchSummary", this, null, false));
        }

        private void BtnRule_Click(GameObject go)
        {
            UITools.Instance.ShowGameObject(PneRule.gameObject);
        }

        /// <summary>
        /// Hooks used during playback: AoePlayersAction is passed to MonsterEntry.AoeFunction for
        /// Supply entries, and NormalAttackPlayersAction is called for each Normal or Critical
        /// entry.
        /// </summary>
        internal System.Action AoePlayersAction;
        internal System.Action<AttackInfo> NormalAttackPlayersAction;

        /// <summary>
        /// Rounds lasting one second or less are skipped and not played back.
        /// </summary>
        private void AttackActionCallback(Round round)
        {
            if (round.DuringTime <= new TimeSpan(0,0,1))
            {
                return;
            }

            // Playback is spread over the time still left in the current turn, measured against
            // the calculated server time.
            TimeSpan timeLeft = GameLogic.MagnificentMatchLogic.CurrentTurnEndTime() - GameLogic.ServerTimerLogic.GetCaculatedServerTime();
            float spacingTime = 1f;

            if (_isFirstTimeIn)
            {
                _isFirstTimeIn = false;
                // On the first round after loading, the last Supply entry is removed, scanning
                // from the end down to index 1, so index 0 is never removed.
                for (int i = round.AttackInfos.Count - 1; i > 0; i--)
                {
                    if (round.AttackInfos[i].EnmActionType == AttackActionType.Supply)
                    {
                        round.AttackInfos.Remove(round.AttackInfos[i]);
                        break;
                    }
                }
            }
            // TimeSpan.Seconds is the seconds component (0–59), not the total. With 12 seconds
            // left and 4 entries the interval is 3 seconds.
            spacingTime = timeLeft.Seconds * 1f / round.AttackInfos.Count;

            StartCoroutine(CoPlayRecord(round, spacingTime));
         }

        /// <summary>
        /// Plays the entries in order, waiting the given interval after each one, whatever its
        /// type; Supply entries also refresh the protect count, since that count can change during
        /// playback.
        /// </summary>
        private IEnumerator CoPlayRecord(Round attackInfo, float interval)
        {
            foreach (var variable in attackInfo.AttackInfos)
            {
                if (variable.EnmActionType == AttackActionType.Supply)
                {
                    MonsterEntry.AoeFunction(AoePlayersAction);
                    UpdateLblProtectCount();
                }
                else if (variable.EnmActionType == AttackActionType.Normal)
                {
                    NormalAttackPlayersAction(variable);
                }
                else if (variable.EnmActionType == AttackActionType.Critical)
                {
                    NormalAttackPlayersAction(variable);
                }
                yield return new WaitForSeconds(interval);
            }
        }

        /// <summary>
        /// Slides the clip window to show a fill fraction: percent 0.75 on a 200-wide panel sets
        /// the x offset to -50, hiding a quarter; percent 1 gives offset 0, fully visible.
        /// </summary>
        internal void SetHpPercent(UIPanel panel, float percent)
        {
            panel.clipOffset = new Vector2((percent - 1) * panel.width, panel.clipOffset.y);
        }

        private void BtnRuleExit_Click(GameObject go)
        {
            UITools.Instance.HideGameObject(PneRule.gameObject);
        }
    }
}
