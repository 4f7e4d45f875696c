/*
 * Builds and drives a summary panel for a group competition, with a statistics page of counts and
 * rewards and a record page with one row per opponent. InitializeComponents finds every child
 * widget by path and hooks the close button, and CoOnLoad requests the summary from the match
 * logic, cancelling the load if the request fails. OnStartInternal then writes captions and
 * placeholders, hides all record rows, and fills both pages from state held by
 * GameLogic.MagnificentMatchLogic. A revenge click asks for confirmation, checks the diamond
 * balance, sends the request, and on a win updates the matching row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.UIMagnificentMatch
{
    class UIMagnificentMatchSummary:UIBase
    {
        /// <summary>
        /// 是否需要主页面遮罩
        /// </summary>
        bool _needMainMenuMask = false;
        public override bool NeedMainMenuMask
        {
            get { return _needMainMenuMask; }
        }

        #region ui elements
        /// <summary>
        /// Labels ending in Text hold fixed captions, while those ending in Label hold values;
        /// InitValue sets the values to "--" and UpdateStatisticsPage overwrites them.
        /// </summary>
        UILabel _statisticsTittleUILabel;
        UILabel _teamKillEnemyTextUILabel;
        UILabel _personKillEnemyTextUILabel;
        UILabel _maxPointCountTextUILabel;
        UILabel _currentPointCountTextUILabel;

        UILabel _teamKillEnemyLabelUILabel;
        UILabel _personKillEnemyLabelUILabel;
        UILabel _maxPointCountLabelUILabel;
        UILabel _currentPointCountLabelUILabel;

        /// <summary>
        /// Caption and count labels come in pairs, one pair per reward slot; counts start at "0"
        /// and change only for item keys that the match logic reports.
        /// </summary>
        UILabel _awardEnhanceMaterialUILabel;
        UILabel _awardEnhanceMaterialCountUILabel;
        UILabel _awardAwarkRockUILabel;
        UILabel _awardAwarkRockCountUILabel;
        UILabel _awardGoldenKeyUILabel;
        UILabel _awardGoldenKeyCountUILabel;
        UILabel _awardSilveKeyUILabel;
        UILabel _awardSilveKeyCountUILabel;
        UILabel _awardHighBallUILabel;
        UILabel _awardHighBallCountUILabel;
        UILabel _awardLowBallUILabel;
        UILabel _awardLowballCountUILabel;

        UILabel _recordNameTittleUILabel;
        UILabel _recordAllGrabTittleUILabel;
        UILabel _recordCanGrabCountTittleUILabel;

        /// <summary>
        /// The toggles are looked up and captioned here, but this class attaches no listener to
        /// them.
        /// </summary>
        UIToggle _recordToggleUIToggle;
        UILabel _recordToggleUILabel;
        UILabel _recordRevengeBuffUILabel;
        UIToggle _statisticsToggleUIToggle;
        UILabel _statisticsToggleUILabel;

        UIButton _closeButtonUIButton;
        /// <summary>
        /// Record rows are not created at runtime: _recordItems is the fixed set of rows under this
        /// grid, collected once, so its size caps how many opponents can be listed.
        /// </summary>
        private UIGrid _recordItemsGrid;
        List<UIMagnificentMatchRecordItem> _recordItems;

        #endregion

        /// <summary>
        /// Diamond price shown on each record row and in the confirmation text, and the minimum
        /// balance EnterRevenge requires before sending a request.
        /// </summary>
        private const int RevengeConsumeDiamond = 100;



        protected override void OnEnableInternal()
        {
        }

        /// <summary>
        /// Order matters: InitValue resets every value before the Update methods fill them, and
        /// InitPage hides all rows before UpdateRecordPage reactivates one per opponent, so rows
        /// left active from an earlier opening with more opponents end up hidden.
        /// </summary>
        protected override void OnStartInternal(IUIParameter param)
        {
            InitValue();
            InitPage();
            UpdateRecordPage();
            UpdateStatisticsPage();
        }

        /// <summary>
        /// Hides every record row; UpdateRecordPage shows again only as many as it fills.
        /// </summary>
        void InitPage()
        {
            var itemCount = _recordItems.Count;
            for (int i = 0; i < itemCount; i++)
            {
                _recordItems[i].gameObject.SetActive(false);
            }
        }

        protected override void OnDisableInternal()
        {
        }

        protected override void OnDestroyInternal()
        {
        }

        /// <summary>
        /// InitGameObject must run first because AddUIEventListener reads _closeButtonUIButton,
        /// which is null until the lookup assigns it.
        /// </summary>
        protected override void InitializeComponents()
        {
            InitGameObject();
            AddUIEventListener();
        }

        void AddUIEventListener()
        {
            // Assigning onClick replaces any earlier handler, so running this again does not stack
            // close handlers.
            UIEventListener.Get(_closeButtonUIButton.gameObject).onClick = this.ClosePageBtn_Click;
        }

        private void ClosePageBtn_Click(GameObject go)
        {
            UIManager.Instance.HideUI(Id);
        }

        /// <summary>
        /// Each path must match the panel's hierarchy; if a child is missing, FindChild returns
        /// null and the following .gameObject access throws, stopping initialization partway.
        /// </summary>
        public void InitGameObject()
        {

            _statisticsTittleUILabel = this.gameObject.transform.FindChild("Statistics/tittle").gameObject.GetComponent<UILabel>();
            _teamKillEnemyTextUILabel = this.gameObject.transform.FindChild("Statistics/Score/TeamKillEnemyText").gameObject.GetComponent<UILabel>();
            _personKillEnemyTextUILabel = this.gameObject.transform.FindChild("Statistics/Score/PersonKillEnemyText").gameObject.GetComponent<UILabel>();
            _maxPointCountTextUILabel = this.gameObject.transform.FindChild("Statistics/Score/MaxPointCountText").gameObject.GetComponent<UILabel>();
            _currentPointCountTextUILabel = this.gameObject.transform.FindChild("Statistics/Score/CurrentPointCountText").gameObject.GetComponent<UILabel>();

            _teamKillEnemyLabelUILabel = this.gameObject.transform.FindChild("Statistics/Score/TeamKillEnemyLabel").gameObject.GetComponent<UILabel>();
            _personKillEnemyLabelUILabel = this.gameObject.transform.FindChild("Statistics/Score/PersonKillEnemyLabel").gameObject.GetComponent<UILabel>();
            _maxPointCountLabelUILabel = this.gameObject.transform.FindChild("Statistics/Score/MaxPointCountLabel").gameObject.GetComponent<UILabel>();
            _currentPointCountLabelUILabel = this.gameObject.transform.FindChild("Statistics/Score/CurrentPointCountLabel").gameObject.GetComponent<UILabel>();

            _awardEnhanceMaterialUILabel = this.gameObject.transform.FindChild("Statistics/Award/item1/AwardEnhanceMaterial").gameObject.GetComponent<UILabel>();
            _awardEnhanceMaterialCountUILabel = this.gameObject.transform.FindChild("Statistics/Award/item1/AwardEnhanceMaterialCount").gameObject.GetComponent<UILabel>();
            _awardAwarkRockUILabel = this.gameObject.transform.FindChild("Statistics/Award/item2/AwardAwarkRock").gameObject.GetComponent<UILabel>();
            _awardAwarkRockCountUILabel = this.gameObject.transform.FindChild("Statistics/Award/item2/AwardAwarkRockCount").gameObject.GetComponent<UILabel>();
            _awardGoldenKeyUILabel = this.gameObject.transform.FindChild("Statistics/Award/item3/AwardGoldenKey").gameObject.GetComponent<UILabel>();
            _awardGoldenKeyCountUILabel = this.gameObject.transform.FindChild("Statistics/Award/item3/AwardGoldenKeyCount").gameObject.GetComponent<UILabel>();
            _awardSilveKeyUILabel = this.gameObject.transform.FindChild("Statistics/Award/item4/AwardSilveKey").gameObject.GetComponent<UILabel>();
            _awardSilveKeyCountUILabel = this.gameObject.transform.FindChild("Statistics/Award/item4/AwardSilveKeyCount").gameObject.GetComponent<UILabel>();
            _awardHighBallUILabel = this.gameObject.transform.FindChild("Statistics/Award/item5/AwardHighBall").gameObject.GetComponent<UILabel>();
            _awardHighBallCountUILabel = this.gameObject.transform.FindChild("Statistics/Award/item5/AwardHighBallCount").gameObject.GetComponent<UILabel>();
            _awardLowBallUILabel = this.gameObject.transform.FindChild("Statistics/Award/item6/AwardLowBall").gameObject.GetComponent<UILabel>();
            _awardLowballCountUILabel = this.gameObject.transform.FindChild("Statistics/Award/item6/AwardLowballCount").gameObject.GetComponent<UILabel>();

            _recordNameTittleUILabel = this.gameObject.transform.FindChild("Record/NameTittle").gameObject.GetComponent<UILabel>();
            _recordAllGrabTittleUILabel = this.gameObject.transform.FindChild("Record/AllGrabTittle").gameObject.GetComponent<UILabel>();
            _recordCanGrabCountTittleUILabel = this.gameObject.transform.FindChild("Record/CanGrabCountTittle").gameObject.GetComponent<UILabel>();

            _recordToggleUIToggle = this.gameObject.transform.FindChild("RecordToggle").gameObject.GetComponent<UIToggle>();
            _recordToggleUILabel = this.gameObject.transform.FindChild("RecordToggle/Label").gameObject.GetComponent<UILabel>();
            _recordRevengeBuffUILabel = this.gameObject.transform.FindChild("Record/lblRevengeBuff").gameObject.GetComponent<UILabel>();

            _statisticsToggleUIToggle = this.gameObject.transform.FindChild("StatisticsToggle").gameObject.GetComponent<UIToggle>();
            _statisticsToggleUILabel = this.gameObject.transform.FindChild("StatisticsToggle/Label").gameObject.GetComponent<UILabel>();

            _closeButtonUIButton = this.gameObject.transform.FindChild("CloseButton").gameObject.GetComponent<UIButton>();
            _recordItemsGrid = this.gameObject.transform.FindChild("Record/recordItems").GetComponent<UIGrid>();
            // GetComponentsInChildren without includeInactive only collects rows that are active
            // at this moment, so rows inactive in the hierarchy at this point are never used.
            _recordItems = _recordItemsGrid.gameObject.GetComponentsInChildren<UIMagnificentMatchRecordItem>().ToList();
        }

        /// <summary>
        /// Loading waits for the summary request; on failure CoGetGroupCompetitionSummary cancels
        /// the load.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield return StartCoroutine(CoGetGroupCompetitionSummary());
        }

        private IEnumerator CoGetGroupCompetitionSummary()
        {
            // The typed coroutine wrapper exposes ActualCoroutine to wait on and ReturnValue,
            // which holds the resulting error code once it finishes.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MagnificentMatchLogic.CoViewGroupCompetitionSummary());
            yield return co.ActualCoroutine;
            // Any code other than NoError shows its message for 2 and cancels the load.
            if (co.ReturnValue != GameErrorCode.NoError)
            {
                UIManager.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2);
                CancelLoad();
            }
        }

        /// <summary>
        /// 初始化数值
        /// </summary>
        void InitValue()
        {
            // Every value label becomes "--" and every reward count "0" before real data arrives,
            // so a reward key absent from ItemWithCount keeps showing 0.
            _recordToggleUILabel.text = _("争夺记录");
            _statisticsToggleUILabel.text = _("战斗统计");


            _statisticsTittleUILabel.text = _("您的成绩如下");
            _teamKillEnemyTextUILabel.text = _("队伍击杀怪物数量：");
            _personKillEnemyTextUILabel.text = _("个人击杀怪物数量：");
            _maxPointCountTextUILabel.text = _("最高获得奖章数量：");
            _currentPointCountTextUILabel.text = _("当前剩余奖章数量：");

            _teamKillEnemyLabelUILabel.text = _("--");
            _personKillEnemyLabelUILabel.text = _("--");
            _maxPointCountLabelUILabel.text = _("--");
            _currentPointCountLabelUILabel.text = _("--");

            _awardEnhanceMaterialUILabel.text = _("累计获得强化精华");
            _awardEnhanceMaterialCountUILabel.text = "0";
            _awardAwarkRockUILabel.text = _("累计获得觉醒石");
            _awardAwarkRockCountUILabel.text = "0";
            _awardGoldenKeyUILabel.text = _("累计获得金钥匙");
            _awardGoldenKeyCountUILabel.text = "0";
            _awardSilveKeyUILabel.text = _("累计获得银钥匙");
            _awardSilveKeyCountUILabel.text = "0";
            _awardHighBallUILabel.text = _("累计获得高级抽卡卷");
            _awardHighBallCountUILabel.text = "0";
            _awardLowBallUILabel.text = _("累计获得普通抽卡卷");
            _awardLowballCountUILabel.text = "0";

            _recordNameTittleUILabel.text = _("玩家昵称");
            _recordAllGrabTittleUILabel.text = _("仇恨");
            _recordCanGrabCountTittleUILabel.text = _("可夺回奖章");
            _recordRevengeBuffUILabel.text = _("使用复活夺回可获得50%伤害加成");
        }

        void UpdateStatisticsPage()
        {
            // Each value is read from whatever the match logic holds at call time, so it reflects
            // the summary fetched during loading.
            _teamKillEnemyLabelUILabel.text = GameLogic.MagnificentMatchLogic.GetGroupKillMonsterNumber().ToString();
            _personKillEnemyLabelUILabel.text = GameLogic.MagnificentMatchLogic.KillCount.ToString();
            _maxPointCountLabelUILabel.text = GameLogic.MagnificentMatchLogic.MaxPoint.ToString();
            _currentPointCountLabelUILabel.text = GameLogic.MagnificentMatchLogic.Point.ToString();
            // Only six item keys map to labels; any other key in ItemWithCount is skipped by the
            // switch.
            foreach (var item in GameLogic.MagnificentMatchLogic.ItemWithCount)
            {
                switch (item.Key)
                {
                    case "item0076":
                        _awardEnhanceMaterialCountUILabel.text = item.Value.ToString();
                        break;
                    case "item0028":
                        _awardAwarkRockCountUILabel.text = item.Value.ToString();
                        break;
                    case "item0055":
                        _awardGoldenKeyCountUILabel.text = item.Value.ToString();
                        break;
                    case "item0056":
                        _awardSilveKeyCountUILabel.text = item.Value.ToString();
                        break;
                    case "item0052":
                        _awardHighBallCountUILabel.text = item.Value.ToString();
                        break;
                    case "item0053":
                        _awardLowballCountUILabel.text = item.Value.ToString();
                        break;
                }
            }
        }

        void UpdateRecordPage()
        {
            // index walks _recordItems in step with the sorted opponents, filling rows from the
            // top.
            int index = 0;
            var playerList = GameLogic.MagnificentMatchLogic.PlayerList;
            var memberRevenge = GameLogic.MagnificentMatchLogic.MemberReverge;
            var revengeList = new List<RevengeInfo>();
            var selfId = ClientApplication.Instance.CurrentPlayer.Id;
            foreach (var item in playerList)
            {
                // The current player never gets a row of their own.
                if (selfId != item.MemberId)
                {
                    // Only negative entries in the revenge map count, negated into a positive
                    // value: an entry of -3 gives Revenge 3, while a positive entry or a missing
                    // member gives 0.
                    int revenge = 0;
                    if (memberRevenge.ContainsKey(item.MemberId)
                        && memberRevenge[item.MemberId] < 0)
                    {
                        revenge = -memberRevenge[item.MemberId];
                    }
                    // CanGetPoint is capped by both revenge and the opponent's points: Revenge 3
                    // with Point 5 gives 3, and Revenge 3 with Point 1 gives 1.
                    revengeList.Add(new RevengeInfo()
                    {
                        PlayerId = item.MemberId,
                        Name = item.Name,
                        Revenge = revenge,
                        CanGetPoint = Math.Min(revenge, item.Point)
                    });
                }
            }
            // Negating CompareTo sorts by Revenge from highest to lowest; List.Sort is not stable,
            // so players with equal revenge can appear in any order.
            Comparison<RevengeInfo> ic = (p, q) =>
            {
                return -p.Revenge.CompareTo(q.Revenge);
            };
            revengeList.Sort(ic);
            // Precondition: the number of opponents must not exceed the number of rows in
            // _recordItems, since indexing past its end throws.
            foreach (var revengeInfo in revengeList)
            {
                _recordItems[index].gameObject.SetActive(true);
                _recordItems[index].SetRecordItemInfo(revengeInfo, RevengeConsumeDiamond);
                // The handler is assigned rather than added, so reopening the panel leaves each
                // button with a single revenge handler.
                UIEventListener.Get(_recordItems[index].RevengeButton.gameObject).onClick = this.RevengeBtn_Click;
                index++;
            }
            // Re-lays out the grid after rows have been shown or hidden.
            _recordItemsGrid.Reposition();
        }

        private void RevengeBtn_Click(GameObject go)
        {
            // The clicked button lives inside a record row, so walking up its parents finds that
            // row; the confirm callback reads the row's PlayerGuid only when the player accepts.
            var revengeItem = NGUITools.FindInParents<UIMagnificentMatchRecordItem>(go);
            UIManager.Instance.ShowMessageBox(_("友情提示"), string.Format(_("是否花费{0}钻石夺回奖章"), RevengeConsumeDiamond),
                _("夺回"), _("取消"), false, false, false, () =>
                {
                    EnterRevenge(revengeItem.PlayerGuid);
                }, null);
        }

        private void EnterRevenge(Guid guid)
        {
            // The balance is checked before any request: below the price, the money error is
            // shown, the need-more-money event is raised, and nothing is sent.
            if ((long)ClientApplication.Instance.CurrentPlayer.RealMoney < RevengeConsumeDiamond)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(GameErrorCode.MoneyNotEnough), 2);
                LogicEventHolder.OnNeedMoreRealMoney();
                return;
            }
            StartCoroutine(CoSendRevengeMsg(guid));
        }

        private IEnumerator CoSendRevengeMsg(Guid guid)
        {
            // The request targets the opponent chosen in the confirmed row.
            var co = StartCoroutine<GameErrorCode>(GameLogic.MagnificentMatchLogic.CoRevengeInCroupCompetition(guid));
            yield return co.ActualCoroutine;
            // NoError only means the request went through; RevengeIsWin decides whether it counts
            // as a win or a loss.
            if (co.ReturnValue == GameErrorCode.NoError)
            {
                if (GameLogic.MagnificentMatchLogic.RevengeIsWin)
                {
                    UIManager.Instance.ShowTipBox(string.Format(_("成功夺回{0}个奖章"), GameLogic.MagnificentMatchLogic.RevengeGetPoint), 2);
                    // Every row whose PlayerGuid equals RevengeEnemyId is updated with the points
                    // gained, passing 0 as the second value.
                    foreach (var item in _recordItems)
                    {
                        if (GameLogic.MagnificentMatchLogic.RevengeEnemyId == item.PlayerGuid)
                        {
                            item.SetRevengeEnemyInfo(GameLogic.MagnificentMatchLogic.RevengeGetPoint, 0);
                        }
                    }

                }
                else
                {
                    UIManager.Instance.ShowTipBox(_("夺回失败"), 2);
                }
            }
            else
            {
                // Request errors show their message and leave the rows unchanged.
                UIManager.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2);
            }
        }

    }

    /// <summary>
    /// Data for one record row: PlayerId is the opponent's member id, Revenge is zero or more, and
    /// CanGetPoint never exceeds Revenge.
    /// </summary>
    class RevengeInfo
    {
        public Guid PlayerId { get; set; }
        public string Name { get; set; }
        public int Revenge { get; set; }
        public int CanGetPoint { get; set; }
    }
}
