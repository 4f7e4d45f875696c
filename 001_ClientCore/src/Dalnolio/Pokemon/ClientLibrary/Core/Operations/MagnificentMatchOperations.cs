/*
 * Client-side state and logic for a timed group contest. Players attack a chain of monsters in
 * numbered turns, can also fight each other, and each turn has a time window. Each request
 * coroutine starts a network call and yields its error code last, and a matching response callback
 * stores what the server returned. GetGroupPveFightInfoCallback is the hub: it stores the player
 * list, turn number, seed and starting monster, then replays the turn's attacks and raises
 * AttackAction with the result. Turn-timing helpers all work from MatchStartTime, CurrentTurn and
 * CoreSetting.TurnInseonds, and treat turns as cycles of eight. The PvP cooldown is kept in
 * PlayerPrefs so it survives restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class MagnificentMatchOperations : OperationsBase
    {
        /// <summary>
        /// Stays -1 until the first fight-info response supplies the real turn number.
        /// </summary>
        private int _currentTurn = -1;
        /// <summary>
        /// Alive member ids still waiting to attack in the current section; SetAttackersAndSort
        /// rebuilds it and StructAttarckInfo removes each id after it attacks.
        /// </summary>
        private List<Guid> _attackers = new List<Guid>();
        /// <summary>
        /// Length of the PvP cooldown in minutes, used by PvpCountDown.
        /// </summary>
        private const int PvpDuringMinuteTime = 5;
        private const string LastPvpTimeStr = "LastPvpTime";
        /// <summary>
        /// Far-past value meaning "no PvP yet": against it the cooldown has always run out, and it
        /// is the default when nothing is stored.
        /// </summary>
        private DateTime _resetPvpTimeValue = new DateTime(2000, 1, 1);
        private Action<Round> _attackActionHandler;
        private Action _playerListPointChanged;
        /// <summary>
        /// PvP target and outcome callbacks, stored by CoPvpInGroupCompetition so
        /// PvpInGroupCompetitionCallback can use them when the response arrives; a second call
        /// before then overwrites them.
        /// </summary>
        private GroupMemberMemoryData _tmpPvpObject;
        private Action _successCallback;
        private Action _failCallback;
        private bool _isInTime = false;
        private DateTime _lastPvpTime;
        private Action<bool> _pvpCountingDownAction;
        public Action CheckMorePlayRedPointActin;

        /// <summary>
        /// Loads every contest monster template into GroupCompetitionConfig, so the later lookups
        /// by level and serial number can find them.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            GroupCompetitionConfig.SetGroupCompetitionConfig(Managers.TemplateManager.Instance.FindTemplateFromCache<PokemonContestMobTemplate>().ToList());
        }

        #region 辅助数据

        public int CurrentTurn { get { return _currentTurn; } private set { _currentTurn = value; } }
        /// <summary>
        /// Length of one attack section in seconds; each turn is split into TurnInseonds /
        /// SectionTime sections.
        /// </summary>
        public int SectionTime { get { return 10; } }
        public DateTime MatchStartTime { get; internal set; }
        internal DateTime MatchEndTime { get; set; }
        public List<GroupMemberMemoryData> PlayerList { get; private set; }
        public GroupMemberMemoryData Me { get; private set; }
        private int Seed { get; set; }
        /// <summary>
        /// Rebuilt from Seed on every fight-info response, so the same seed always gives the same
        /// attack order.
        /// </summary>
        public System.Random RandomInfo { get; private set; }
        public MonsterInfo TurnBeginMonster { get; private set; }
        private MonsterInfo CurrentMonsterInfo { get; set; }
        /// <summary>
        /// Total damage dealt across the monster chain; it starts at the turn-begin total and every
        /// simulated hit adds to it.
        /// </summary>
        private ulong CurrentTotalMonsterBlood { get; set; }
        public List<Guid> BuffChangePlayers { get; set; }
        private int MonsterLevel { get; set; }

        #endregion

        #region 服务器操作数据

        /// <summary>
        /// Clears IsInTime, which notifies CheckMorePlayRedPointActin, then waits for the
        /// fight-info request. It yields the error code last so the caller can read it; failures
        /// are only logged.
        /// </summary>
        public IEnumerator CoGetGroupPveFightInfo()
        {
            IsInTime = false;

            var c = StartCoroutine<GameErrorCode>(Network.MagnificentMatch.CoGetGroupPveFightInfo());
            yield return c.ActualCoroutine;

            if (c.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", c.ReturnValue));
            }
            yield return c.ReturnValue;
        }

        /// <summary>
        /// Copies the turn state from the response and then calls StructAttarckInfo, so every field
        /// that simulation reads must be set first.
        /// </summary>
        internal void GetGroupPveFightInfoCallback(GroupPveFightInfoResponse response)
        {
            PlayerList = response.MemberMemoryDatas;
            // Me keeps the last entry matching the current player; if none matches, Me keeps its
            // earlier value.
            foreach (var p in PlayerList)
            {
                if (p.MemberId == Client.CurrentPlayer.Id)
                {
                    Me = p;
                }
            }

            MatchStartTime = response.StartTime;
            MatchEndTime = response.EndTime;

            CurrentTurn = response.CurrentTurn;
            Seed = response.Seed;
            RandomInfo = new System.Random(Seed);
            BuffChangePlayers = response.BuffChangePlayers;
            CurrentTotalMonsterBlood = response.TurnBeginTotalMonsterBlood;

            MonsterLevel = response.Level;

            // The monster at turn start is looked up by level and serial number. Its remaining HP
            // is the template's TotalHp minus the total already dealt, e.g. TotalHp 1000 with 850
            // dealt leaves 150.
            TurnBeginMonster = new MonsterInfo
            {
                Template = GroupCompetitionConfig.GetGroupCompetitionConfig(MonsterLevel, response.TurnBeginMonsterSerialId)
            };
            TurnBeginMonster.Hp = (long)((decimal)TurnBeginMonster.Template.TotalHp - response.TurnBeginTotalMonsterBlood);

            StructAttarckInfo();
        }

        /// <summary>
        /// Number of whole turns elapsed since startTime, using server time. Example: 125 s elapsed
        /// with a 60 s turn gives floor(2.08) = 2. Before startTime the floor is negative.
        /// </summary>
        private int CalculateCurrentTurn(DateTime startTime)
        {
            int currentTurn =
                (int)
                Math.Floor((Game.ServerTimerLogic.GetCaculatedServerTime() - startTime).TotalSeconds
                           / CoreSetting.TurnInseonds);
            return currentTurn;
        }

        /// <summary>
        /// Thread-safe subscription: read the handler, build a combined delegate, and swap it in
        /// with CompareExchange. If another thread changed the field in between, retry until the
        /// swap succeeds.
        /// </summary>
        public event Action<Round> AttackAction
        {
            add
            {
                Action<Round> pre;
                Action<Round> cur = _attackActionHandler;
                do
                {
                    pre = cur;
                    var next = (Action<Round>)Delegate.Combine(pre, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref _attackActionHandler, next, pre);
                }
                while (cur != pre);
            }

            // Same compare-and-swap retry as add, using Delegate.Remove.
            remove
            {
                Action<Round> pre;
                Action<Round> cur = _attackActionHandler;
                do
                {
                    pre = cur;
                    var next = (Action<Round>)Delegate.Remove(pre, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref _attackActionHandler, next, pre);
                }
                while (cur != pre);
            }
        }

        /// <summary>
        /// Replays one turn on the client and builds the ordered list of AttackInfo events. It
        /// works on a copy of TurnBeginMonster, so the turn-start state is left unchanged.
        /// </summary>
        private void StructAttarckInfo()
        {
            var attackInfoList = new List<AttackInfo>();

            CurrentMonsterInfo = new MonsterInfo(TurnBeginMonster.Hp, TurnBeginMonster.Template);

            AttackInfo attackInfo;

            // On the AoE turn, the AoE event comes first in the list, before any player attack.
            if (IsCurrentTurnAoe())
            {
                attackInfo = new AttackInfo(AttackActionType.Aoe, Guid.Empty, 0, CurrentMonsterInfo);
                attackInfoList.Add(attackInfo);
            }

            SetAttackersAndSort();

            int count = _attackers.Count;

            // One pass per section; e.g. a 60 s turn with 10 s sections gives 6 passes. In each
            // pass every attacker who was alive at its start attacks exactly once.
            for (int time = 0; time < CoreSetting.TurnInseonds / SectionTime; time++)
            {
                for (int i = 0; i < count; i++)
                {
                    // Picks a random remaining attacker and removes it after its hit. The list was
                    // sorted beforehand, so the order depends only on the seed and the member ids,
                    // not on the order of PlayerList.
                    int m = RandomInfo.Next(0, _attackers.Count);
                    Guid id = _attackers[m];

                    long damage = GetDamageByPlayerId(id);

                    CurrentTotalMonsterBlood += (ulong)damage;

                    // If damageLeft is 0 or more, this hit kills the current monster. Trace: HP
                    // 100, damage 250, next monsters with HP 80 and 120. 150 ≥ 0 moves on to 80,
                    // 70 ≥ 0 moves on to 120, -50 stops the loop. That gives two kill events, then
                    // an attack of 70, leaving HP 50.
                    long damageLeft = damage - CurrentMonsterInfo.Hp;

                    while (damageLeft >= 0)
                    {
                        MonsterInfo formerMonster = CurrentMonsterInfo;

                        MonsterInfo nextMonster = GetNextMonsterByCurrentMonster(CurrentMonsterInfo);
                        // At the end of the chain, overflow damage is dropped; the last monster
                        // ends at 0 HP, and later hits produce no events.
                        if (nextMonster == null)
                        {
                            damageLeft = 0;
                            break;
                        }

                        CurrentMonsterInfo = nextMonster;

                        // A kill event carries the HP the killed monster had left before this hit,
                        // along with the monster that replaces it.
                        attackInfo = new AttackInfo(AttackActionType.KillMonster, id, formerMonster.Hp, CurrentMonsterInfo);

                        attackInfoList.Add(attackInfo);

                        damageLeft -= CurrentMonsterInfo.Hp;
                    }

                    // Damage that landed on the monster now current. An exact kill (HP 100, damage
                    // 100) gives 80 − 80 = 0, so no Attack event follows the kill.
                    long damageTotal = CurrentMonsterInfo.Hp + damageLeft;

                    CurrentMonsterInfo.Hp = -damageLeft;

                    if (damageTotal > 0)
                    {
                        AttackInfo attackInfo2 = new AttackInfo(AttackActionType.Attack, id, damageTotal, CurrentMonsterInfo);
                        attackInfoList.Add(attackInfo2);
                    }

                    _attackers.Remove(id);

                }
                // Rebuilds the attacker list for the next section, because the inner loop has
                // emptied it.
                SetAttackersAndSort();
            }

            // The round is given the delay until the next turn boundary at or after the current
            // server time.
            TimeSpan delayTime = GetFirstAutoRequestPveTime() - Game.ServerTimerLogic.GetCaculatedServerTime();
            Round r = new Round(delayTime, attackInfoList);

            if (_attackActionHandler != null)
                _attackActionHandler(r);
        }

        /// <summary>
        /// FightPoint of the member with this id; 0 if there is no list or no match.
        /// </summary>
        private uint GetDamageByPlayerId(Guid id)
        {
            uint result = 0;
            if (PlayerList != null && PlayerList.Count > 0)
            {
                foreach (var item in PlayerList)
                {
                    if (id == item.MemberId)
                    {
                        result = item.FightPoint;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps only the members IsPlayerAlive accepts for the current turn, sorted by Guid so the
        /// seeded picks are repeatable.
        /// </summary>
        private void SetAttackersAndSort()
        {
            _attackers = new List<Guid>();
            foreach (var item in PlayerList)
            {
                if (IsPlayerAlive(item))
                {
                    _attackers.Add(item.MemberId);
                }
            }
            _attackers.Sort((p, q) => p.CompareTo(q));
        }

        #endregion

        #region 结算数据
        public int MaxPoint { get; private set; }
        public int Point { get; private set; }
        public int KillCount { get; private set; }
        public Dictionary<string, int> ItemWithCount { get; private set; }
        public Dictionary<Guid, int> MemberReverge { get; private set; }

        /// <summary>
        /// Requests the contest summary; the result is stored by
        /// ViewGroupCompetitionSummaryCallback.
        /// </summary>
        public IEnumerator CoViewGroupCompetitionSummary()
        {
            var c = StartCoroutine<GameErrorCode>(Network.MagnificentMatch.CoViewGroupCompetitionSummary());
            yield return c.ActualCoroutine;
            if (c.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", c.ReturnValue));
            }
            yield return c.ReturnValue;
        }

        internal void ViewGroupCompetitionSummaryCallback(ViewGroupCompetitionSummaryResponse response)
        {
            MaxPoint = response.MaxPoint;
            Point = response.Point;
            KillCount = response.KillCount;
            ItemWithCount = response.ItemWithCount;
            MemberReverge = response.MemberReverge;
        }
        #endregion

        #region 无敌操作
        /// <summary>
        /// Buys invincibility for the given number; the response is handled by
        /// InviciblePlayerInGroupCompetitionCallback.
        /// </summary>
        public IEnumerator CoInviciblePlayerInGroupCompetition(uint number)
        {
            var c = StartCoroutine<GameErrorCode>(Network.MagnificentMatch.CoInviciblePlayerInGroupCompetition(number));
            yield return c.ActualCoroutine;
            if (c.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", c.ReturnValue));
            }
            yield return c.ReturnValue;
        }

        /// <summary>
        /// Stores the new invincibility end turn on Me, records the spend, and then sets the
        /// balance to the server's value.
        /// </summary>
        internal void InviciblePlayerInGroupCompetitionCallback(RevivalPlayerInGroupCompetitionResponse response)
        {
            Me.InvicibleEndTurn = response.InvicibleEndTurn;
            Game.PlayerLogic.SharedPlayerOperator.UseRealMoney(response.UseRealMoney,
                                          response.UseRealMoney,
                                          LogEventTypes.RealMoneyChangeReasons.GroupPveInvincibled, "", "");
            Client.CurrentPlayer.RealMoney = response.RealMoney;
        }
        #endregion

        #region 复仇操作
        public int RevengeGetPoint { get; private set; }
        public int RevengeEnemyPoint { get; private set; }
        public Guid RevengeEnemyId { get; private set; }
        public bool RevengeIsWin { get; private set; }

        public IEnumerator CoRevengeInCroupCompetition(Guid guid)
        {
            var c = StartCoroutine<GameErrorCode>(Network.MagnificentMatch.CoRevengeInCroupCompetition(guid));
            yield return c.ActualCoroutine;
            if (c.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", c.ReturnValue));
            }
            yield return c.ReturnValue;
        }


        /// <summary>
        /// Records the spend, then updates scores. The enemy is the first player entry in the fight
        /// record; if there is none, RevengeEnemyId keeps its earlier value.
        /// </summary>
        internal void RevengeInCroupCompetitionCallback(PvpInGroupCompetitionResponse response)
        {
            Game.PlayerLogic.SharedPlayerOperator.UseRealMoney(response.UseRealMoney,
                                          response.UseRealMoney,
                                          LogEventTypes.RealMoneyChangeReasons.GroupPveRevenge, "", "");
            Client.CurrentPlayer.RealMoney = response.RealMoney;

            RevengeGetPoint = response.GetPoint;
            Me.Point = response.Point;
            RevengeEnemyPoint = response.EnemyPoint;

            foreach (var p in response.FightRecord.EnemyFightPokemonsInfos)
            {
                if (p.IsPlayer)
                {
                    RevengeEnemyId = p.Id;
                    break;
                }
            }
            // Updates every list entry with the enemy id to the enemy's new score.
            for (int i = 0; i < PlayerList.Count; i++)
            {
                if (PlayerList[i].MemberId == RevengeEnemyId)
                {
                    PlayerList[i].Point = response.EnemyPoint;
                }
            }
            RevengeIsWin = response.FightRecord.Win;
            JoinFightQueue(response.FightRecord);
            // Listeners are told about score changes only after a win.
            if (RevengeIsWin)
            {
                if (_playerListPointChanged != null)
                    _playerListPointChanged();
            }
        }

        public event Action PlayerListPointChanged
        {
            add
            {
                Action pre;
                Action cur = _playerListPointChanged;
                do
                {
                    pre = cur;
                    var next = (Action)Delegate.Combine(pre, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref _playerListPointChanged, next, pre);
                }
                while (cur != pre);
            }

            remove
            {
                Action pre;
                Action cur = _playerListPointChanged;
                do
                {
                    pre = cur;
                    var next = (Action)Delegate.Remove(pre, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref _playerListPointChanged, next, pre);
                }
                while (cur != pre);
            }
        }
        #endregion

        #region Pvp

        public uint UseRealMoney { get; private set; }
        public int GetPoint { get; private set; }

        /// <summary>
        /// Stores the target and callbacks before sending, because the response handler needs them.
        /// </summary>
        public IEnumerator CoPvpInGroupCompetition(GroupMemberMemoryData data, Action successCallback, Action failCallback)
        {
            _tmpPvpObject = data;
            _successCallback = successCallback;
            _failCallback = failCallback;

            var c = StartCoroutine<GameErrorCode>(Network.MagnificentMatch.CoPvpInGroupCompetition(_tmpPvpObject.MemberId));
            yield return c.ActualCoroutine;
            if (c.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", c.ReturnValue));
            }
            yield return c.ReturnValue;
        }

        /// <summary>
        /// Updates both scores, starts the cooldown from the current server time, queues the fight
        /// result, and then calls the callback for a win or a loss.
        /// </summary>
        internal void PvpInGroupCompetitionCallback(PvpInGroupCompetitionResponse response)
        {
            GetPoint = response.GetPoint;
            _tmpPvpObject.Point = response.EnemyPoint;
            Me.Point = response.Point;
            LastPvpTime = Game.ServerTimerLogic.GetCaculatedServerTime();
            JoinFightQueue(response.FightRecord);
            if (response.FightRecord.Win)
            {
                if (_successCallback != null)
                    _successCallback();
            }
            else
            {
                if (_failCallback != null)
                    _failCallback();
            }

        }

        /// <summary>
        /// Wraps the record with a zero exp and money award and appends it to the player's fight
        /// results. It reads the first enemy entry, so that list must not be empty.
        /// </summary>
        private void JoinFightQueue(Dalnolio.Pokemon.ServerClientShared.Entities.Entity.Record fightRecord)
        {
            FightResultInfo fightResultInfo = new FightResultInfo();
            fightResultInfo.FightRecord = fightRecord;
            fightResultInfo.FightAward.PlayerAddExp.AddExp = 0;
            fightResultInfo.FightAward.PlayerAddExp.AddLevel = 0;
            fightResultInfo.FightAward.PlayerIncreaseGameMoney.AddGameMoney = 0;

            if (fightResultInfo.FightRecord.EnemyFightPokemonsInfos[0].GroupType == GroupTypes.Player)
            {
                fightResultInfo.NextFightPlayerName = string.Format(ExtendedMonoBehaviour._(" {0}"), fightRecord.EnemeyName);
            }

            Client.CurrentPlayer.FightResultInfos.Add(fightResultInfo);
            Game.FightLogic.SetNextPlayerInfoEvent();
        }

        /// <summary>
        /// The getter parses the stored string on every read, and both directions use the invariant
        /// culture so the format does not depend on the device locale.
        /// </summary>
        public DateTime LastPvpTime
        {
            get
            {
                _lastPvpTime = DateTime.Parse(PlayerPrefs.GetString(LastPvpTimeStr, _resetPvpTimeValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                return _lastPvpTime;
            }
            set
            {
                _lastPvpTime = value;
                PlayerPrefs.SetString(LastPvpTimeStr, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private void ResetPvpTime()
        {
            LastPvpTime = _resetPvpTimeValue;
        }

        /// <summary>
        /// Only on success are the stored time cleared and listeners told the cooldown is over.
        /// </summary>
        public IEnumerator CoResetPvpTime()
        {
            var c = StartCoroutine<GameErrorCode>(Network.MagnificentMatch.CoResetPvpTime());
            yield return c.ActualCoroutine;
            if (c.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(string.Format("[Debug] {0}", c.ReturnValue));
            }
            else
            {
                ResetPvpTime();
                if (_pvpCountingDownAction != null)
                    _pvpCountingDownAction(false);
            }
            yield return c.ReturnValue;
        }

        /// <summary>
        /// Records the fixed configured cost of resetting the PvP cooldown.
        /// </summary>
        internal void ResetPvpTimeCallback(ErrorCodeResponse response)
        {
            Game.PlayerLogic.SharedPlayerOperator.UseRealMoney((uint)CoreSetting.ResetPvpTimeConsumeRealMoney, (uint)CoreSetting.ResetPvpTimeConsumeRealMoney, LogEventTypes.RealMoneyChangeReasons.ResetPvpTime, "", "");
        }

        public event Action<bool> PvpCountingDownAction
        {
            add
            {
                Action<bool> pre;
                Action<bool> cur = _pvpCountingDownAction;
                do
                {
                    pre = cur;
                    var next = (Action<bool>)Delegate.Combine(pre, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref _pvpCountingDownAction, next, pre);
                }
                while (cur != pre);
            }

            remove
            {
                Action<bool> pre;
                Action<bool> cur = _pvpCountingDownAction;
                do
                {
                    pre = cur;
                    var next = (Action<bool>)Delegate.Remove(pre, value);
                    cur = System.Threading.Interlocked.CompareExchange(ref _pvpCountingDownAction, next, pre);
                }
                while (cur != pre);
            }
        }

        /// <summary>
        /// Text showing the cooldown time left, and a notice through PvpCountingDownAction: true
        /// while cooling, false otherwise.
        /// </summary>
        public string PvpCountDown()
        {
            var dateNow = Game.ServerTimerLogic.GetCaculatedServerTime();
            // A stored time later than now cannot be a valid cooldown, so it is cleared and the
            // cooldown treated as over.
            if (dateNow < LastPvpTime)
            {
                ResetPvpTime();
                if (_pvpCountingDownAction != null)
                    _pvpCountingDownAction(false);

                return ExtendedMonoBehaviour._("0秒");
            }

            var timeSpan = dateNow - LastPvpTime;
            var interval = new TimeSpan(0, PvpDuringMinuteTime, 0);
            // Example: last PvP at 12:00:00, now 12:03:20, so 3:20 has passed and 1:40 remains,
            // shown as minutes and seconds. The result is exactly zero at the 5-minute mark.
            if (interval >= timeSpan)
            {
                if (_pvpCountingDownAction != null)
                    _pvpCountingDownAction(true);

                var ts = interval - timeSpan;

                string minute = string.Format(ExtendedMonoBehaviour._("{0}分"), ts.Minutes > 0 ? ts.Minutes.ToString(CultureInfo.InvariantCulture) : "0");
                string second = string.Format(ExtendedMonoBehaviour._("{0}秒"), ts.Seconds > 0 ? ts.Seconds.ToString(CultureInfo.InvariantCulture) : "0");

                return string.Format(ExtendedMonoBehaviour._("{0}{1}"), minute, second);
            }
            if (_pvpCountingDownAction != null)
                _pvpCountingDownAction(false);

            return ExtendedMonoBehaviour._("0秒");
        }
        #endregion

        /// <summary>
        /// Time left until MatchEndTime, split into days, hours, minutes and seconds; after the end
        /// it gives the zero text.
        /// </summary>
        public string GetCurrentMatchLeftTime()
        {
            DateTime dateNow = Game.ServerTimerLogic.GetCaculatedServerTime();
            if (MatchEndTime >= dateNow)
            {
                TimeSpan interval = MatchEndTime - dateNow;

                string day = string.Format(ExtendedMonoBehaviour._("{0}天"), interval.Days > 0 ? interval.Days.ToString(CultureInfo.InvariantCulture) : "0");
                string hour = string.Format(ExtendedMonoBehaviour._("{0}小时"), interval.Hours > 0 ? interval.Hours.ToString(CultureInfo.InvariantCulture) : "0");
                string minute = string.Format(ExtendedMonoBehaviour._("{0}分"), interval.Minutes > 0 ? interval.Minutes.ToString(CultureInfo.InvariantCulture) : "0");
                string second = string.Format(ExtendedMonoBehaviour._("{0}秒"), interval.Seconds > 0 ? interval.Seconds.ToString(CultureInfo.InvariantCulture) : "0");

                string remainTimeString = string.Format(ExtendedMonoBehaviour._("{0}{1}{2}{3}"), day, hour, minute, second);

                return remainTimeString;
            }
            return ExtendedMonoBehaviour._("0秒");
        }

        /// <summary>
        /// Seconds until the next turn whose number is a multiple of 4. Example: turn 5 gives an
        /// offset of 2, so the wait is the rest of turn 5 plus turns 6 and 7.
        /// </summary>
        public string GetResurgenceLeftTime()
        {
            int turnLeft = CurrentTurn % 4;
            int turnOffset = 3 - turnLeft;

            TimeSpan delayTime = CurrentTurnEndTime() - Game.ServerTimerLogic.GetCaculatedServerTime();
            delayTime += new TimeSpan(0, 0, turnOffset * CoreSetting.TurnInseonds);

            if (delayTime.TotalSeconds <= 0)
            {
                return ExtendedMonoBehaviour._("0秒");
            }
            
            string second = string.Format(ExtendedMonoBehaviour._("{0}秒"), ((int)delayTime.TotalSeconds).ToString(CultureInfo.InvariantCulture));

            return second;
        }

        /// <summary>
        /// In each 8-turn cycle every player is alive for turns 0–3. In turns 4–7 only players
        /// whose invincibility lasts through the current turn are alive; e.g. turn 13 (13 % 8 = 5)
        /// needs InvicibleEndTurn ≥ 13.
        /// </summary>
        public bool IsPlayerAlive(GroupMemberMemoryData gmmd)
        {
            int turnLeft = CurrentTurn % 8;

            if (turnLeft < 4)
            {
                return true;
            }
            
            if (turnLeft >= 4)
            {
                if (gmmd.InvicibleEndTurn >= CurrentTurn)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Stricter than IsPlayerAlive: the invincibility must reach past the current turn.
        /// </summary>
        public bool IsPlayerInvincibleCurrentTurn(GroupMemberMemoryData player)
        {
            int invincibleEndTurn = player.InvicibleEndTurn;
            if (invincibleEndTurn > CurrentTurn)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the cycle phases the invincibility still covers. Example: turn 10 (phase 2) with
        /// end turn 21 gives rest 11, which is 1 whole cycle with 3 turns over. Phase 4 is 2 turns
        /// away and 3 ≥ 2, so the result is 2.
        /// </summary>
        public int GetInvincibleTimes(GroupMemberMemoryData player)
        {
            if (player.InvicibleEndTurn < CurrentTurn)
            {
                return 0;
            }
            int restTurn = player.InvicibleEndTurn - CurrentTurn;
            int result = restTurn>>3;

            int leftTurn = restTurn%8;
            //计算是不是本轮死亡 如果当前轮是死亡轮 而且还没死过 则加1 否则 只计算整轮
            if (leftTurn > 0)
            {
                int currentTurnNumber = CurrentTurn%8;
                if (currentTurnNumber < 4)
                {
                    int leftToDieTime = 4 - currentTurnNumber;
                    if (leftTurn >= leftToDieTime)
                    {
                        result++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The AoE hits on the first turn of each cycle's second half, which is also where
        /// IsPlayerAlive starts requiring invincibility.
        /// </summary>
        public bool IsCurrentTurnAoe()
        {
            if (CurrentTurn % 8 == 4)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// How far the current cycle has advanced toward its next AoE turn, clamped to 0..1.
        /// turnLeft becomes the number of whole turns after this one before that turn. Example:
        /// phase 2, 60 s turns, 30 s left gives 1 × 60 + 30 = 90, so 1 − 90/480 = 0.8125.
        /// </summary>
        public double GetMonsterChargePercent()
        {
            double result = 0;
            int turnLeft = CurrentTurn % 8;
            if (turnLeft < 4)
            {
                turnLeft = 3 - turnLeft;
            }
            else
            {
                turnLeft = 11 - turnLeft;
            }
            double secondsLeft = (CurrentTurnEndTime() - Game.ServerTimerLogic.GetCaculatedServerTime()).TotalSeconds;
            double hasUsedSeconds = (turnLeft) * CoreSetting.TurnInseonds + secondsLeft;
            double totalTimes = CoreSetting.TurnInseonds * 8;
            result = 1 - (hasUsedSeconds / totalTimes);
            if (result < 0)
            {
                result = 0;
            }
            else if (result > 1)
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Start of any turn: MatchStartTime plus turn × TurnInseonds, e.g. turn 3 with 60 s turns
        /// starts 180 s in.
        /// </summary>
        public DateTime ThisTurnBeginTime(int trun)
        {
            return MatchStartTime + new TimeSpan(0, 0, CoreSetting.TurnInseonds * trun);
        }

        public DateTime CurrentTurnBeginTime()
        {
            DateTime b = MatchStartTime + new TimeSpan(0, 0, CoreSetting.TurnInseonds * CurrentTurn);
            return b;
        }

        public DateTime CurrentTurnEndTime()
        {
            DateTime b = CurrentTurnBeginTime();
            b = b + new TimeSpan(0, 0, (int)CoreSetting.TurnInseonds);
            return b;
        }

        /// <summary>
        /// Steps forward from the current turn's start in whole turns until reaching a time not
        /// before now, which gives the first turn boundary at or after the present.
        /// </summary>
        public DateTime GetFirstAutoRequestPveTime()
        {
            DateTime a = Game.ServerTimerLogic.GetCaculatedServerTime();
            DateTime b = CurrentTurnBeginTime();
            while (b < a)
            {
                b = b + new TimeSpan(0, 0, (int)CoreSetting.TurnInseonds);
            }
            return b;
        }

        /// <summary>
        /// Same search in one-second steps, which gives the first whole second on the turn grid at
        /// or after now.
        /// </summary>
        public DateTime GetFirstDemonstrateAttackInfoTime()
        {
            DateTime a = Game.ServerTimerLogic.GetCaculatedServerTime();
            DateTime b = CurrentTurnBeginTime();
            while (b < a)
            {
                b = b + new TimeSpan(0, 0, 1);
            }
            return b;
        }

        /// <summary>
        /// The next monster is the one with the following serial number at full template HP; null
        /// at the end of the chain.
        /// </summary>
        public MonsterInfo GetNextMonsterByCurrentMonster(MonsterInfo current)
        {
            MonsterInfo result = new MonsterInfo();
            result.Template = GroupCompetitionConfig.GetGroupCompetitionConfig(MonsterLevel, current.Template.SerialNumber + 1);
            if (result.Template == null)
            {
                return null;
            }
            result.Hp = result.Template.Hp;
            return result;
        }

        /// <summary>
        /// Scans upward from the serial after the given one until it finds a big monster, or until
        /// a lookup finds no template.
        /// </summary>
        public PokemonContestMobTemplate GetNextMythicalBeastByCurrentMonster(int currentSerialNumber)
        {
            PokemonContestMobTemplate result;
            do
            {
                result = GroupCompetitionConfig.GetGroupCompetitionConfig(MonsterLevel, ++currentSerialNumber);
                if (result != null && result.IsBigMonster)
                {
                    return result;
                }
            } while (result != null);
            return null;
        }

        /// <summary>
        /// Scans downward starting at the given serial itself and stops at serial 1, so a big
        /// current monster finds itself.
        /// </summary>
        public PokemonContestMobTemplate GetPrevMythicalBeastByCurrentMonster(int currentSerialNumber)
        {
            while (currentSerialNumber > 0)
            {
                PokemonContestMobTemplate result = GroupCompetitionConfig.GetGroupCompetitionConfig(MonsterLevel, currentSerialNumber--);
                if (result != null && result.IsBigMonster)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Players in BuffChangePlayers use their pre-change end turn. Turns left are turned into
        /// whole minutes by dividing by turns per minute; e.g. 30 s turns and 5 turns left give 5 /
        /// 2 = 2.
        /// </summary>
        public string MyBuffCountDown()
        {
            int turnLeft = 0;
            if (BuffChangePlayers.Contains(Me.MemberId))
            {
                if (Me.BeforeChangedBuffEndTurn >= CurrentTurn)
                {
                    turnLeft = Me.BeforeChangedBuffEndTurn - CurrentTurn;
                }
            }
            else
            {
                if (Me.MemberBuffEndTurn >= CurrentTurn)
                {
                    turnLeft = Me.MemberBuffEndTurn - CurrentTurn;
                }
            }


            return string.Format(ExtendedMonoBehaviour._("{0}分钟"), (int)(turnLeft / (60f / CoreSetting.TurnInseonds)));
        }

        /// <summary>
        /// Uses the same choice of end turn as MyBuffCountDown; the buff still counts on its final
        /// turn.
        /// </summary>
        public bool PlayerHasBuff(GroupMemberMemoryData player)
        {
            if (BuffChangePlayers.Contains(player.MemberId))
            {
                if (player.BeforeChangedBuffEndTurn >= CurrentTurn)
                {
                    return true;
                }
            }
            else
            {
                if (player.MemberBuffEndTurn >= CurrentTurn)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Monsters before the turn-start monster in the chain; a serial of 1 or less gives 0.
        /// </summary>
        public int GetGroupKillMonsterNumber()
        {
            int result = TurnBeginMonster.Template.SerialNumber - 1;
            return result < 0 ? 0 : result;
        }

        /// <summary>
        /// Progress from the previous big monster to the next, e.g. previous 10, next 20, current
        /// 15 gives 0.5. It is 0 when either one is missing, or when the current monster is big
        /// itself.
        /// </summary>
        public float GetNextMythicalBeastAppearPercent(int currentSerialNumber)
        {
            PokemonContestMobTemplate prev = GetPrevMythicalBeastByCurrentMonster(currentSerialNumber);
            PokemonContestMobTemplate next = GetNextMythicalBeastByCurrentMonster(currentSerialNumber);
            if (prev != null && next != null)
            {
                return (currentSerialNumber - prev.SerialNumber) * 1.0f / (next.SerialNumber - prev.SerialNumber);
            }
            return 0;
        }

        /// <summary>
        /// Setting this value always notifies CheckMorePlayRedPointActin, so the red-point check
        /// runs again.
        /// </summary>
        public bool IsInTime
        {
            get
            {
                return _isInTime;
            }
            private set
            {
                _isInTime = value;
                if (CheckMorePlayRedPointActin != null)
                    CheckMorePlayRedPointActin();
            }
        }

        public void SetIsInTimeTrue()
        {
            IsInTime = true;
        }

        public DateTime ServerOpenTime { get; internal set; }

        /// <summary>
        /// Next contest start at CoreSetting.StartTime. On a start day (decided by the current
        /// server time's day count since opening being odd) it is today's start if that hour has
        /// not come yet, otherwise the one two days later. Any other day gives tomorrow's start.
        /// </summary>
        public DateTime GetNextMatchStartTime(DateTime dateTime)
        {
            if (IsCalculateOrStartCompetitionDate(dateTime))
            {
                if (dateTime.Hour >= CoreSetting.StartTime)
                {
                    return dateTime.Date.AddDays(2).AddHours(CoreSetting.StartTime);
                }
                return dateTime.Date.AddHours(CoreSetting.StartTime);
            }
            return dateTime.Date.AddDays(1).AddHours(CoreSetting.StartTime);
        }

        private bool IsCalculateOrStartCompetitionDate(DateTime dateTime)
        {
            // The parity uses the current server time, not the dateTime argument. The argument
            // only has to fall on a date after the opening date.
            return ((int)Game.ServerTimerLogic.GetCaculatedServerTime().Subtract(ServerOpenTime).TotalDays % 2 == 1 && dateTime.Date > ServerOpenTime.Date);
        }

        /// <summary>
        /// Same rule as GetNextMatchStartTime, using CoreSetting.EndTime and even-day parity.
        /// </summary>
        public DateTime GetNextMatchEndTime(DateTime dateTime)
        {
            if (IsEndCompetitionDate(dateTime))
            {
                if (dateTime.Hour >= CoreSetting.EndTime)
                {
                    return dateTime.Date.AddDays(2).AddHours(CoreSetting.EndTime);
                }
                return dateTime.Date.AddHours(CoreSetting.EndTime);
            }
            return dateTime.Date.AddDays(1).AddHours(CoreSetting.EndTime);
        }

        private bool IsEndCompetitionDate(DateTime dateTime)
        {
            return ((int)Game.ServerTimerLogic.GetCaculatedServerTime().Subtract(ServerOpenTime).TotalDays % 2 == 0 && dateTime.Date > ServerOpenTime.Date);
        }

        /// <summary>
        /// While a match runs, the next end comes before or at the next start.
        /// </summary>
        public bool IsInBattle()
        {
            DateTime dateTimeNow = Game.ServerTimerLogic.GetCaculatedServerTime();
            DateTime nextStartTime = GetNextMatchStartTime(dateTimeNow);
            DateTime nextEndTime = GetNextMatchEndTime(dateTimeNow);
            return nextStartTime >= nextEndTime;
        }

        /// <summary>
        /// From ServerOpenTime, the start rule never passes (the date is not after the opening
        /// date), so this spans from opening to StartTime on the next day.
        /// </summary>
        private bool IsFirstDay()
        {
            DateTime dateNow = Game.ServerTimerLogic.GetCaculatedServerTime();
            DateTime nextEndTime = GetNextMatchStartTime(ServerOpenTime);
            return ServerOpenTime < dateNow && dateNow < nextEndTime;
        }

        public bool IsReachMagnificentMatchLevelLimit()
        {
            return Client.CurrentPlayer.Level >= CoreSetting.GroupCompetitionLevelLimited;
        }

        /// <summary>
        /// The red point shows only when all four hold: not the first day, the player's level is at
        /// or above the limit, a match is running, and IsInTime is set.
        /// </summary>
        public bool IsShowMatchRedPoint()
        {
            var isFirstDay = IsFirstDay();
            var isReachLimiteLevel = !IsReachMagnificentMatchLevelLimit();
            var isInBattle = IsInBattle();

            if (isFirstDay)
                return false;
            if (isReachLimiteLevel)
                return false;
            if (!isInBattle)
                return false;
            if (!IsInTime)
                return false;

            return true;
        }
    }
}
