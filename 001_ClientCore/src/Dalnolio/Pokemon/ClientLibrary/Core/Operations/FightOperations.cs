/*
 * Drives the client side of fights: it sends stage, stage-boss, sweep, quick-fight, sell-setting
 * and first-kill award requests as coroutines through Network.Fight, and passes each result code
 * to a callback. The matching setters (SetFightRecord, FightBossRecord, SweepStageBossAwardResult,
 * SetQucikFightInStageData, SetFristFightWithBossAward) store response data in private fields and
 * in Client.CurrentPlayer, and the request coroutines read those fields after their yield.
 * Finished fight records wait in Client.CurrentPlayer.FightResultInfos. GetFightShowInfo takes
 * them one at a time, expands each through RecordToText and GetCastActionShowList into
 * ActionShowInfo lines in the CastActionShowInfo queue, and sends one line per call as an event. A
 * per-pokemon HP map is seeded by SetCurrentFightPokemon when a record starts and updated by
 * SyncFightPokemonHp as each line is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using EventSenders = Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Entity = Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// Uses members of OperationsBase (Init, StartCoroutine, Network, Game), and other operation
    /// classes reach it through Game.FightLogic, which this class also calls back into when it
    /// expands and shows records.
    /// </summary>
    public class FightOperations : OperationsBase
    {

        /// <summary>
        /// Holds the last single-fight record stored by SetFightRecord or FightBossRecord. Init
        /// starts it as an empty Record, so it is not null before the first fight.
        /// </summary>
        private Entity.Record _fightRecord;
        /// <summary>
        /// Shared by stage fights, boss fights, sweeps and quick fights. The sweep and quick-fight
        /// callbacks receive whatever this field holds when their request coroutine finishes, so
        /// each setter must store its value before then.
        /// </summary>
        private Entity.PlayerChangesAfterFight _playerChangesAfterFight;
        /// <summary>
        /// Filled by SweepStageBossAwardResult and passed as the ulong argument of the sweep
        /// callback in CoSweepStageBossRequest.
        /// </summary>
        private ulong _sweepStageAwardGamemoney;
        private bool _fightWithBossUseMoney = false;
        /// <summary>
        /// Set by FightWithStageBoss and SweepStageBoss before their request starts.
        /// FightBossRecord reads it to look up the stage template whose name labels a boss fight.
        /// </summary>
        private byte _currentFightWithBossStageNum = 0;
        /// <summary>
        /// Reset to zero at the start of each RecordToText and increased once per cast action, so
        /// during expansion it is the 1-based index of the current cast. It only appears in debug
        /// log text.
        /// </summary>
        private int testTime = 0;

        /// <summary>
        /// Seconds between two steps of the stage fight being shown (the Timer counts them down between fights).
        /// </summary>
        public int StageFightTime = 1;

        /// <summary>
        /// Set by SetQucikFightInStageData and handed to the quick-fight callback once the request
        /// coroutine ends.
        /// </summary>
        private Entity.MutipleFightRecord _mutipleFightRecord;
        /// <summary>
        /// 首次击杀Boss后获得的真实货币数量
        /// </summary>
        private ulong _fristBossAwardRealMoney;
        /// <summary>
        /// 首次击杀Boss后获得的游戏货币数量
        /// </summary>
        private ulong _fristBossAwardGameMoney;

        /// <summary>
        /// Cleared and refilled from the new record's PlayerFightPokemonInfos each time
        /// SetFightCastInfo starts showing a record, so it always matches the record being shown.
        /// </summary>
        public List<Entity.FightPokemonInfo> MyPokemonCurrentInfo = new List<Entity.FightPokemonInfo>();
        /// <summary>
        /// Readonly, so the same list instance is cleared and refilled by each first-kill award.
        /// The callback receives this instance and not a copy, so a later award changes the list
        /// that an earlier caller still holds.
        /// </summary>
        private readonly List<string> _fristBossAwardPokemons = new List<string>();
        /// <summary>
        /// Countdown used by GetFightShowInfo while the show queue is empty. Starting at 10, ten
        /// empty calls lower it to 9..0 and each sends a wait event. The eleventh lowers it to -1,
        /// resets it to 10 and lets that call go on to fetch or show a record.
        /// </summary>
        public int Timer = 10;
        /// <summary>
        /// False until the first GetFightShowInfo call sets it, so that first call skips the
        /// countdown and goes straight to fetching or showing a record.
        /// </summary>
        private bool showWaitText = false;

        /// <summary>
        /// Stored by OffLineFightingData and read by GetOffLineFightingData. GetOffLineFightingData
        /// dereferences the record, so OffLineFightingData must run first.
        /// </summary>
        private Entity.MutipleFightRecord _offLineRecord;
        private Entity.PlayerChangesAfterFight _offLineAward;

        /// <summary>
        /// Calls the base Init first, then replaces the record, award and statistics with fresh
        /// objects, and sets FirstRequestFightRecord so the next record request counts as the
        /// first.
        /// </summary>
        internal override void Init()
        {
            base.Init();

            this._fightRecord = new Entity.Record();
            this._playerChangesAfterFight = new Entity.PlayerChangesAfterFight();
            this.FightStatisticsMsg = new FightStatistics();
            this.FirstRequestFightRecord = true;
        }

        /// <summary>
        /// Static cache for GetMapTemplateBySerialNum: the serial number last looked up and the
        /// template found for it. Being static, it is shared by every instance and every caller.
        /// </summary>
        private static byte currentNum = 0;
        private static ServerClientShared.Templates.StageTemplate currentTemplate = null;
        #region 据点相关
        /// <summary>
        /// Returns at once. The stage change and the callback happen when the coroutine finishes.
        /// </summary>
        public void ChangeStage(byte _stageNum, Action<ServerClientShared.Definations.GameErrorCode> callback)
        {
            this.StartCoroutine(CoChangeStageRequest(_stageNum, callback));
        }

        /// <summary>
        /// Waits for the network coroutine and sets CurrentStageNum locally only on Success. The
        /// callback gets the result code in every case, including failure.
        /// </summary>
        private IEnumerator CoChangeStageRequest(byte _stageNum, Action<ServerClientShared.Definations.GameErrorCode> callback)
        {
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoChangeStage(_stageNum));

            // Yielding the inner coroutine suspends this one until the request has finished and
            // ReturnValue is filled.
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == ServerClientShared.Definations.GameErrorCode.Success)
            {
                Client.CurrentPlayer.CurrentStageNum = _stageNum;
            }

            callback(coroutine.ReturnValue);
        }

        #endregion

        #region 线上地图战斗相关

        /// <summary>
        /// 线上地图战斗记录
        /// </summary>
        /// <param name="callback"></param>
        public void GetOnlineStageFightRecord(Action<bool, ServerClientShared.Definations.GameErrorCode> callback)
        {
            this.StartCoroutine(CoGetFightRecordRequest(callback));
        }

        /// <summary>
        /// True from Init until the first CoGetFightRecordRequest completes. The callback runs
        /// before the reset, so a caller reading it inside the first callback still sees true.
        /// </summary>
        public bool FirstRequestFightRecord { get; private set; }
        /// <summary>
        /// Public so GetFightShowInfo can start it with its own callback. The first callback
        /// argument is always true, and only the result code tells success from failure.
        /// </summary>
        public IEnumerator CoGetFightRecordRequest(Action<bool, ServerClientShared.Definations.GameErrorCode> callback)
        {
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoGetOnlineStageFightRecord());

            yield return coroutine.ActualCoroutine;

            callback(true, (ServerClientShared.Definations.GameErrorCode)coroutine.ReturnValue);

            this.FirstRequestFightRecord = false;
        }

        /// <summary>
        /// 设定当前挑战关卡的战斗记录 
        /// </summary>
        /// <param name="_record">Record.</param>
        public void SetFightRecord(ServerClientShared.Net.Response.FightInStageResponse _record)
        {
            // The response record becomes the current one and is also queued on the player as a
            // FightResultInfo. The display path later takes it from that queue in order of
            // arrival.
            this._fightRecord = _record.FightRecord;
            FightResultInfo info = new FightResultInfo();
            info.FightRecord = _record.FightRecord;
            info.FightAward = _record.PlayerChangesAfterFight;
            Client.CurrentPlayer.FightResultInfos.Add(info);
            this._playerChangesAfterFight = _record.PlayerChangesAfterFight;
            // MaxStageNum is copied from the response whether the fight was won or lost.
            Client.CurrentPlayer.MaxStageNum = _record.MaxStageNum;
            // Rewards are applied to backpack, player and pokemon state only for a win. A loss
            // still stores the award data for display.
            if (_record.FightRecord.Win == true)
            {
                this.PlayerChangeAfterFight(_record.PlayerChangesAfterFight);
            }
            // Counts one fight and adds its rounds. For example, after fights of 3 and 5 rounds,
            // FightAllCount is 2 and FightRoundCount is 8, if both started at zero.
            this.FightStatisticsMsg.FightAllCount += 1;
            this.FightStatisticsMsg.FightRoundCount += _record.FightRecord.Rounds.Count;
        }
        #endregion

        #region 据点据点Boss相关
        /// <summary>
        /// Win and loss counts for the current stage, written only by StageStatusResponse.
        /// </summary>
        public int StageWinCount { get; private set; }

        public int StageLossCount { get; private set; }
        /// <summary>
        /// 请求此据点挑战信息
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IEnumerator CoGetStageStatus(Action<ServerClientShared.Definations.GameErrorCode> callback)
        {
            // The callback gets only the result code. The counts themselves come through
            // StageStatusResponse.
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoGetStageStatus());

            yield return coroutine.ActualCoroutine;

            callback(coroutine.ReturnValue);
        }
        /// <summary>
        ///  挑战 返回据点挑战信息
        /// </summary>
        /// <param name="winCount">Win count.</param>
        /// <param name="lossCount">Loss count.</param>
        public void StageStatusResponse(int winCount, int lossCount)
        {
            StageWinCount = winCount;
            StageLossCount = lossCount;
        }
        #endregion
        #region 据点Boss相关

        /// <summary>
        /// 设置当前扫荡战斗奖励
        /// </summary>
        /// <param name="award"></param>
        /// <param name="GameMoney"></param>
        public void SweepStageBossAwardResult(Entity.PlayerChangesAfterFight award, ulong GameMoney)
        {
            // Stores the award and gold so the sweep callback can read them after its request
            // finishes. The award is applied at once, and then PlayerLogic is told a sweep beat
            // the boss.
            _playerChangesAfterFight = award;
            _sweepStageAwardGamemoney = GameMoney;
            PlayerChangeAfterFight(_playerChangesAfterFight);
            this.Game.PlayerLogic.SweepFightWinBoss();
        }

        /// <summary>
        /// 挑战据点Boss
        /// </summary>
        /// <param name="_stageNum"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public void FightWithStageBoss(byte _stageNum, bool useMoney, Action<ServerClientShared.Definations.GameErrorCode> callback)
        {
            // The stage number is kept so FightBossRecord can name the boss's stage when the
            // response arrives.
            _fightWithBossUseMoney = useMoney;
            _currentFightWithBossStageNum = _stageNum;
            this.StartCoroutine(CoFightWithStageBossRequest(_stageNum, callback));
        }

        private IEnumerator CoFightWithStageBossRequest(byte _stageNum, Action<ServerClientShared.Definations.GameErrorCode> callback)
        {
            // Only the result code reaches the callback. The fight itself is handled by
            // FightBossRecord, which stores and queues the record.
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoFightWithStageBoss(_stageNum));

            yield return coroutine.ActualCoroutine;

            callback(coroutine.ReturnValue);
        }
        /// <summary>
        /// 设定当前挑战关卡的战斗记录 
        /// </summary>
        /// <param name="_record">Record.</param>
        public void FightBossRecord(ServerClientShared.Net.Response.FightInStageResponse _record)
        {
            // Like SetFightRecord, but it also labels boss fights, may move the current stage
            // forward, and raises display events for the queue. It does not update
            // FightStatisticsMsg.
            this._fightRecord = _record.FightRecord;
            FightResultInfo info = new FightResultInfo();
            info.FightRecord = _record.FightRecord;
            info.FightAward = _record.PlayerChangesAfterFight;
            // Reads the first enemy's group type, so the record must have at least one enemy. Only
            // BossType fights get a "next fight" name, built from the stage template of
            // _currentFightWithBossStageNum.
            if (info.FightRecord.EnemyFightPokemonsInfos[0].GroupType == Entity.GroupTypes.BossType)
            {
                info.NextFightPlayerName = string.Format(_("{0} 守关BOSS"), GetMapTemplateBySerialNum(_currentFightWithBossStageNum).Name);
            }
            Client.CurrentPlayer.FightResultInfos.Add(info);
            this._playerChangesAfterFight = _record.PlayerChangesAfterFight;
            // The comparison runs before MaxStageNum is overwritten. With max 5 and response 6,
            // the current stage moves to 6 and max becomes 6. With response 5, the current stage
            // stays where it was.
            if (_record.MaxStageNum > Client.CurrentPlayer.MaxStageNum)
            {
                Client.CurrentPlayer.CurrentStageNum = _record.MaxStageNum;
            }
            Client.CurrentPlayer.MaxStageNum = _record.MaxStageNum;

            if (_record.FightRecord.Win == true)
            {
                this.PlayerChangeAfterFight(_record.PlayerChangesAfterFight);
            }
            // Announces the first queued result, which may be an older record and not the one just
            // added.
            this.SetNextPlayerInfoEvent();


            // The count includes the record just queued, so it is at least 1 here.
            int count = Client.CurrentPlayer.FightResultInfos.Count;
            EventSenders.LogicEventHolder.OnShowFightQueueInfo(count);
            EventSenders.LogicEventHolder.OnShowChangeMapTip();
        }
        /// <summary>
        /// 检查能否挑战据点
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public ServerClientShared.Definations.GameErrorCode CheckCanFightWithStageBoss(byte num)
        {
            // Only delegates to the shared player operator.
            return this.Game.PlayerLogic.SharedPlayerOperator.CanFightWithStageBoss(num);
        }
        
		///扫荡完成获取奖励
	     public void PlayerChangeAfterFight(Entity.PlayerChangesAfterFight data)
        {
            // Splits one award among the three logic objects: items and equipment to the backpack,
            // exp and gold to the player, new pokemon and pokemon exp to the pokemon logic. Every
            // caller in this class uses it to apply a reward.
            this.Game.BackpackLogic.ProcessAutoFightTrophy(data.AddItems, data.AddPlayerEquipments);
            this.Game.PlayerLogic.ProcessAutoFightTrophy(data.PlayerAddExp, data.PlayerIncreaseGameMoney);
            this.Game.PokemonLogic.ProcessAutoFightTrophy(data.AddPokemons.PokemonEntities, data.PokemonIncreaseExp.Pokemons);
        }
        /// <summary>
        /// 检查能否扫荡
        /// </summary>
        /// <param name="num"></param>
        /// <param name="useRealMoney"></param>
        /// <param name="leftCount"></param>
        /// <returns></returns>
        public ServerClientShared.Definations.GameErrorCode CheckCanSweepStageBoss(byte num, out uint useRealMoney, out int leftCount)
        {
            // GetVipTemplateByLevel returns null when no template has the player's VIP level, and
            // that null is passed on unchanged. The computed server time is passed so daily limits
            // are judged on server time.
            ServerClientShared.Templates.VipTemplate vipEntity = GetVipTemplateByLevel(Client.CurrentPlayer.VipLevel);
            return this.Game.PlayerLogic.SharedPlayerOperator.CanSweepStageBoss(num, vipEntity, out useRealMoney, Game.ServerTimerLogic.GetCaculatedServerTime(), out leftCount);
        }
        /// <summary>
        /// 扫荡
        /// </summary>
        /// <param name="_stageNum"></param>
        /// <param name="callbackAction"></param>
        /// <returns></returns>
        public void SweepStageBoss(byte _stageNum, bool useMoney, Action<Entity.PlayerChangesAfterFight, ulong, ServerClientShared.Definations.GameErrorCode> callbackAction)
        {
            // Stores the same two fields as FightWithStageBoss before starting the request.
            _fightWithBossUseMoney = useMoney;
            _currentFightWithBossStageNum = _stageNum;
            this.StartCoroutine(CoSweepStageBossRequest(_stageNum, callbackAction));
        }
        private IEnumerator CoSweepStageBossRequest(byte _stageNum, Action<Entity.PlayerChangesAfterFight, ulong, ServerClientShared.Definations.GameErrorCode> callback)
        {
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoSweepStageBoss(_stageNum));

            yield return coroutine.ActualCoroutine;

            // The award and gold are read from fields at this moment. They hold what
            // SweepStageBossAwardResult last stored, or earlier values if it was not called for
            // this request.
            callback(_playerChangesAfterFight, _sweepStageAwardGamemoney, coroutine.ReturnValue);
        }

        #endregion

        #region 副本快速挑战相关    
        /// <summary>
        /// 检查剩余次数
        /// </summary>
        /// <returns></returns>
        public ServerClientShared.Definations.GameErrorCode CheckCanQuickFightInStage()
        {
            // Same VIP lookup and server-time check as the sweep check, but for the quick-fight
            // count.
            ServerClientShared.Templates.VipTemplate vipEntity = GetVipTemplateByLevel(Client.CurrentPlayer.VipLevel);
            return Game.PlayerLogic.SharedPlayerOperator.CanQuickFight(vipEntity, Game.ServerTimerLogic.GetCaculatedServerTime());
        }
        public uint QuickFightRealMoney()
        {
            // The real-money cost of one quick fight, as computed by the shared operator.
            return Game.PlayerLogic.SharedPlayerOperator.QuickFightMoney();
        }

        /// <summary>
        /// 根据VIP等级获取VIP模板
        /// </summary>
        /// <param name="VipLevel"></param>
        /// <returns></returns>
        public ServerClientShared.Templates.VipTemplate GetVipTemplateByLevel(byte VipLevel)
        {
            // Linear scan of the cached VIP templates. The first match on Level is returned, and
            // null if none match, so callers must allow for null.
            var list = TemplateManager.Instance.FindTemplateFromCache<ServerClientShared.Templates.VipTemplate>();
            foreach (var item in list)
            {
                if (item.Level == VipLevel)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 快速战斗请求
        /// </summary>
        /// <param name="callback"></param>
        public void QuickFightInStage(Action<Entity.MutipleFightRecord, Entity.PlayerChangesAfterFight, ServerClientShared.Definations.GameErrorCode> callback)
        {
            // Returns at once. The callback fires after the request coroutine ends.
            this.StartCoroutine(CoQuickFightInStage(callback));
        }

        private IEnumerator CoQuickFightInStage(Action<Entity.MutipleFightRecord, Entity.PlayerChangesAfterFight, ServerClientShared.Definations.GameErrorCode> callback)
        {
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoQuickFightInStage());

            yield return coroutine.ActualCoroutine;

            // Both record and award come from fields, so they reflect what
            // SetQucikFightInStageData stored, or earlier values.
            callback(_mutipleFightRecord, _playerChangesAfterFight, coroutine.ReturnValue);
        }

        /// <summary>
        /// 设置快速战斗结果
        /// </summary>
        /// <param name="response"></param>
        public void SetQucikFightInStageData(ServerClientShared.Net.Response.QuickFightResponse response)
        {
            // Stores the quick-fight results for the pending callback, then updates the player's
            // money, count and time.
            this._mutipleFightRecord = response.MutipleFightRecord;
            this._playerChangesAfterFight = response.PlayerChangesAfterFight;
            // Deducts the cost locally through the shared operator, with empty strings for the two
            // text arguments. The next line then overwrites RealMoney with the server's total, so
            // the server value wins.
            Game.PlayerLogic.SharedPlayerOperator.UseRealMoney(response.UseRealMoney, response.UseRealMoney, ServerClientShared.Definations.LogEventTypes.RealMoneyChangeReasons.ExecuteQuickFight, "", "");
            Client.CurrentPlayer.RealMoney = response.RealMoney;
            Client.CurrentPlayer.UseQuickFightCount = response.UseQuickFightCount;
            Client.CurrentPlayer.LastUseQuickFightTime = response.LastUseQuickFightTime;
            // Rewards are applied only if the batch had at least one win. With 0 wins the award
            // data is stored but not applied.
            if (response.MutipleFightRecord.WinCount > 0)
            {
                PlayerChangeAfterFight(response.PlayerChangesAfterFight);
            }
        }
        #endregion


        #region 在线批量出售类型编辑相关      
        
        /// <summary>
        /// Sends the new sell setting and keeps it locally only when the server answers Success.
        /// </summary>
        public IEnumerator CoSetOnlineFightSellEquipment(byte value, Action<ServerClientShared.Definations.GameErrorCode> callback)
        {
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoSetOnlineFightSellEquipment(value));

            yield return coroutine.ActualCoroutine;
            if (coroutine.ReturnValue == ServerClientShared.Definations.GameErrorCode.Success)
            {
                Client.CurrentPlayer.OnlineFightSellEquipmentSettings = value;
            }
            callback(coroutine.ReturnValue);
        }
        #endregion

        #region 首次击杀Boss奖励相关

        /// <summary>
        /// 请求首次击杀Boss奖励
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IEnumerator CoGetFristFightWithBossAward(Action<ServerClientShared.Definations.GameErrorCode, ulong, ulong, List<string>> callback)
        {
            // On success the callback gets the amounts and pokemon names stored by
            // SetFristFightWithBossAward. On failure it gets zeros and a null list, so callers
            // must check the code before using the list.
            var coroutine = this.StartCoroutine<ServerClientShared.Definations.GameErrorCode>(this.Network.Fight.CoGetFristFightWithBossAward());

            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == ServerClientShared.Definations.GameErrorCode.Success)
            {
                callback(coroutine.ReturnValue, _fristBossAwardRealMoney, _fristBossAwardGameMoney, _fristBossAwardPokemons);
            }
            else
            {
                callback(coroutine.ReturnValue, 0, 0, null);
            }
        }

        /// <summary>
        /// 设置首次击杀Boss奖励
        /// </summary>
        /// <param name="response"></param>
        public void SetFristFightWithBossAward(ServerClientShared.Net.Response.FristFightWithBossAwardResponse response)
        {
            // Counts one more awarded stage before the award data is read.
            Client.CurrentPlayer.AwardedStageNum += 1;
            // Clears the last award first, so a response with no pokemon leaves an empty name list
            // and not the previous one.
            _fristBossAwardRealMoney = 0;
            _fristBossAwardGameMoney = 0;
            _fristBossAwardPokemons.Clear();
            if (response.AddPokemon.PokemonEntities.Count > 0)
            {
                List<Entity.PokemonEntity> pokemonEntities = response.AddPokemon.PokemonEntities;
                for (int i = 0; i < pokemonEntities.Count; i++)
                {
                    // Each server pokemon entity is converted to a client Pokemon, added to the
                    // inventory under its Id, and its template name is kept for the callback.
                    Entities.Pokemon pokemon = Entities.Pokemon.FromServer(pokemonEntities[i]);
                    Client.CurrentPlayer.PokemonInventory.AddPokemon(pokemon.Id, pokemon);
                    _fristBossAwardPokemons.Add(pokemon.Temeplate.Name);
                }
            }
            // Gold is set to the server's total, not increased by AddGameMoney. Real money is
            // increased through the shared operator and then overwritten with the server's total.
            Client.CurrentPlayer.GameMoney = response.GameMoney;
            Game.PlayerLogic.SharedPlayerOperator.IncreaseRealMoney(response.AddRealMoney, response.AddRealMoney, ServerClientShared.Definations.LogEventTypes.RealMoneyChangeReasons.FristFightWithBossAward, "", "");
            Client.CurrentPlayer.RealMoney = response.RealMoney;
            // Only the amounts added are kept for the callback, not the totals.
            _fristBossAwardRealMoney = response.AddRealMoney;
            _fristBossAwardGameMoney = response.AddGameMoney;
        }
        #endregion

        #region 战斗结算界面显示相关

        /// <summary>
        /// Direct lookup of a skill template by id in the template cache.
        /// </summary>
        public ServerClientShared.Templates.PokemonSkillTemplate GetPokemonSkillTempBySkillId(string SkillId)
        {
            return TemplateManager.Instance.FindTemplateFromCache<ServerClientShared.Templates.PokemonSkillTemplate>(SkillId);
        }

        /// <summary>
        /// Turns one record into display groups: first an opening line chosen by the first enemy's
        /// group type, then one group per cast action across all rounds and pokemon actions in
        /// order, and last the award summary. With 2 rounds of 2 actions and 3 casts each, it
        /// returns 1 + 12 + 1 = 14 groups.
        /// </summary>
        public List<List<ActionShowInfo>> RecordToText(Entity.Record record, Entity.PlayerChangesAfterFight award)
        {
            List<List<ActionShowInfo>> retList = new List<List<ActionShowInfo>>();
            string text = "";
            // Reads the first enemy, so the enemy list must not be empty. A group type not listed
            // leaves the opening text as an empty string.
            switch (record.EnemyFightPokemonsInfos[0].GroupType)
            {
                case Entity.GroupTypes.BossType:
                    text = _("正在准备挑战BOSS......");
                    break;
                case Entity.GroupTypes.StageBossType:
                    text = _("正在准备挑战BOSS......");
                    break;
                case Entity.GroupTypes.GuildExerciseBossType:
                    text = _("正在准备挑战公会BOSS......");
                    break;
                case Entity.GroupTypes.GuildExerciseType:
                    text = _("战斗开始...");
                    break;
                case Entity.GroupTypes.NormalType:
                    text = string.Format(_("正在准备向 {0} 发起挑战..."), record.EnemeyName);
                    break;
            }
            List<ActionShowInfo> fightInfo = new List<ActionShowInfo>();
            // The opening line carries empty ids and zero HP, so HP sync finds no key to update
            // for it.
            fightInfo.Add(new ActionShowInfo() { Message = text, TargetId = Guid.Empty, SelfId = Guid.Empty, SelfHp = 0, TargetHp = 0 });
            retList.Add(fightInfo);
            // Resets the cast counter so debug logs number casts from 1 for each record.
            testTime = 0;
            foreach (var round in record.Rounds)
            {
                foreach (var item in round.PokemonActions)
                {
                    foreach (var cast in item.Actions)
                    {
                        testTime++;
                        retList.Add(this.GetCastActionShowList(cast, record));
                    }
                }
            }
            // Win and Escaped decide the header of the summary group.
            retList.Add(this.FightAwardToText(award, record.Win, record.Escaped));
            return retList;
        }

        /// <summary>
        /// Builds one message: a win, escape or loss header and then one colored line for each
        /// non-zero award part. Items, trainer equipment and pokemon use the Exp color. The result
        /// is a one-element list.
        /// </summary>
        private List<ActionShowInfo> FightAwardToText(Entity.PlayerChangesAfterFight award, bool iswin, bool isEscaped)
        {
            StringBuilder sb = new StringBuilder();
            if (iswin)
            {
                sb.Append(_("\n战斗胜利！\n"));
            }
            else
            {
                // An escape appends both the escape text and the loss text. A plain loss appends
                // only the loss text.
                if (isEscaped)
                {
                    sb.Append(_("\n敌人逃跑了！\n"));
                    sb.Append(_("战斗失败！\n"));
                }
                else
                {
                    sb.Append(_("\n战斗失败！\n"));
                }

            }
            string str = "";
            // A part with a zero amount or an empty list adds no line, so a loss with no award
            // shows only the header.
            if (award.PlayerIncreaseGameMoney.AddGameMoney != 0)
            {
                str = _("获得金币：") + award.PlayerIncreaseGameMoney.AddGameMoney;
                sb.Append(GetTextColorByType(str, TextColorType.GameMoney) + "\n");
            }
            if (award.PlayerAddExp.AddExp != 0)
            {
                str = _("战斗经验：") + award.PlayerAddExp.AddExp;
                sb.Append(GetTextColorByType(str, TextColorType.Exp) + "\n");
            }
            if (award.AddItems.Items.Count != 0)
            {
                str = string.Format(_("获得物品：{0}件"), award.AddItems.Items.Count);
                sb.Append(GetTextColorByType(str, TextColorType.Exp) + "\n");
            }
            if (award.AddPlayerEquipments.PlayerEquipmentEntities.Count != 0)
            {
                str = string.Format(_("获得训练师装备：{0}件"), award.AddPlayerEquipments.PlayerEquipmentEntities.Count);
                sb.Append(GetTextColorByType(str, TextColorType.Exp) + "\n");
            }
            if (award.AddPokemons.PokemonEntities.Count != 0)
            {
                str = string.Format(_("获得精灵：{0}个"), award.AddPokemons.PokemonEntities.Count);
                sb.Append(GetTextColorByType(str, TextColorType.Exp) + "\n");
            }

            List<ActionShowInfo> list = new List<ActionShowInfo>();
            list.Add(new ActionShowInfo() { Message = sb.ToString(), TargetId = Guid.Empty, SelfId = Guid.Empty, SelfHp = 0, TargetHp = 0 });
            return list;
        }

        /// <summary>
        /// Looks in the player's pokemon first, then the enemies, and wraps the first name found in
        /// that side's color tag. These are the same tags GetTextColorByType uses for PlayerPokemon
        /// and EnemyPokemon. An id found on neither side gives an empty string.
        /// </summary>
        private static string GetPokemonColorNameById(Guid Id, Entity.Record record)
        {
            string name = "";
            foreach (var item in record.PlayerFightPokemonInfos)
            {
                if (item.Id == Id)
                {
                    name = string.Format("[00ca18]{0}[-]", item.Name);
                    return name;
                }
            }
            foreach (var item in record.EnemyFightPokemonsInfos)
            {
                if (item.Id == Id)
                {
                    name = string.Format("[ff0000]{0}[-]", item.Name);
                    return name;
                }
            }
            return name;
        }

        /// <summary>
        /// 根据文字颜色类型为文字添加颜色
        /// </summary>
        /// <param name="str"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetTextColorByType(string str, TextColorType type)
        {
            // None or any value without a case returns the text unchanged. Attrubute shares the
            // GameMoney tag, and OffLineFight shares the Exp tag.
            string colorStr = str;
            switch (type)
            {
                case TextColorType.PlayerPokemon:
                    colorStr = string.Format("[00ca18]{0}[-]", str);
                    break;
                case TextColorType.EnemyPokemon:
                    colorStr = string.Format("[ff0000]{0}[-]", str);
                    break;
                case TextColorType.MapName:
                    colorStr = string.Format("[0888d9]{0}[-]", str);
                    break;
                case TextColorType.SkillName:
                    colorStr = string.Format("[8400ff]{0}[-]", str);
                    break;
                case TextColorType.GameMoney:
                    colorStr = string.Format("[f2d800]{0}[-]", str);
                    break;
                case TextColorType.Exp:
                    colorStr = string.Format("[0cd5ed]{0}[-]", str);
                    break;
                case TextColorType.Attrubute:
                    colorStr = string.Format("[f2d800]{0}[-]", str);
                    break;
                case TextColorType.OffLineFight:
                    colorStr = string.Format("[0cd5ed]{0}[-]", str);
                    break;
            }
            return colorStr;
        }

        /// <summary>
        /// With num 0 or the same num as the last call, it returns the cached template without
        /// scanning. Otherwise it scans all stage templates, and the last one whose SerialNum
        /// matches is kept. For example, calls with 3, 3, 4 scan on the first and third calls only.
        /// </summary>
        public static ServerClientShared.Templates.StageTemplate GetMapTemplateBySerialNum(byte num = 0)
        {
            if (num != 0 && currentNum != num)
            {
                currentNum = num;
                var list = TemplateManager.Instance.FindTemplateFromCache<ServerClientShared.Templates.StageTemplate>();
                foreach (var item in list)
                {
                    if (item.SerialNum == num)
                    {
                        currentTemplate = item;
                    }
                }
            }
            return currentTemplate;
        }
        /// <summary>
        /// 文字颜色类型
        /// </summary>
        public enum TextColorType
        {
            /// <summary>
            /// Default value, which GetTextColorByType returns uncolored.
            /// </summary>
            None,
            /// <summary>
            /// 玩家精灵
            /// </summary>
            PlayerPokemon,
            /// <summary>
            /// 敌人精灵
            /// </summary>
            EnemyPokemon,
            /// <summary>
            /// 地图名称
            /// </summary>
            MapName,
            /// <summary>
            /// 技能名称
            /// </summary>
            SkillName,
            /// <summary>
            /// 游戏币
            /// </summary>
            GameMoney,
            /// <summary>
            /// 经验
            /// </summary>
            Exp,
            /// <summary>
            /// 属性
            /// </summary>
            Attrubute,

            OffLineFight,
            /// <summary>
            /// An alias with the same value as OffLineFight, so the OffLineFight case in
            /// GetTextColorByType also colors DarkConfusing.
            /// </summary>
            DarkConfusing = OffLineFight,
        }

        /// <summary>
        /// Accumulates consecutive hits and misses of one cast on the same target, so several
        /// victim entries become one message line. Reset clears it when the target changes.
        /// </summary>
        private class OneEnemyInfo
        {
            public Guid TargetId { get; set; }
            public Guid SelfId { get; set; }
            public string FirstHitString { get; set; }


            public int HitCount { get; set; }
            public bool Critical { get; set; }

            public bool OneHitKo { get; set; }

            public bool Drain { get; set; }

            public bool DamageSelf { get; set; }

            public int TotalDamge { get; set; }

            public int DrainValue { get; set; }
            public int DamageSelfValue { get; set; }

            public int MissCount { get; set; }

            public int SelfHp { get; set; }

            public int TargetHp { get; set; }

            /// <summary>
            /// Write-only from outside. It is set from the first hit on a target and cleared back
            /// to NormalEffect by Clear.
            /// </summary>
            public Entity.EffectLevels EffectLevel { set; private get; }


            /// <summary>
            /// Starts from the same empty state Clear sets.
            /// </summary>
            public OneEnemyInfo()
            {
                this.Clear();
            }

            /// <summary>
            /// Returns every counter and flag to its start value, so one instance can be reused for
            /// the next target.
            /// </summary>
            public void Clear()
            {
                this.TargetId = Guid.Empty;
                this.SelfId = Guid.Empty;
                this.FirstHitString = string.Empty;
                this.HitCount = 0;
                this.Critical = false;
                this.OneHitKo = false;
                this.Drain = false;
                this.DamageSelf = false;
                this.TotalDamge = 0;
                this.DrainValue = 0;
                this.DamageSelfValue = 0;
                this.MissCount = 0;
                this.EffectLevel = Entity.EffectLevels.NormalEffect;
                this.SelfHp = 0;
                this.TargetHp = 0;
            }
            /// <summary>
            /// Clears everything, then records the new caster and target for the next accumulation.
            /// </summary>
            public void Reset(Guid selfId, Guid targetId)
            {
                this.Clear();
                this.SelfId = selfId;
                this.TargetId = targetId;
            }
            /// <summary>
            /// A one-hit KO gets a single KO phrase. Otherwise attempts are hits plus misses: 3
            /// hits and 1 miss give "4 times" and "hit 3 times", followed by critical, total damage
            /// and the first-hit effects. Drain and recoil are added in both cases. The trailing
            /// comma is trimmed later by GetCastActionShowList.
            /// </summary>
            public string GenerateString(Entity.CastAction cast, Entity.Record record, Guid targetId, ServerClientShared.Templates.PokemonSkillTemplate skill)
            {
                StringBuilder sb = new StringBuilder();
                if (this.OneHitKo)
                {
                    sb.AppendFormat(_("{0} 使用 {1} 将 {2} 一击必杀,"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skill.Name, TextColorType.SkillName), GetPokemonColorNameById(targetId, record));
                }
                else
                {
                    sb.AppendFormat(_("{0} 使用 {1} 攻击 {2} {3}次,"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skill.Name, TextColorType.SkillName), GetPokemonColorNameById(targetId, record), this.MissCount + this.HitCount);
                    // With no hits it states a miss, so total damage is 0 in the next phrase.
                    if (this.HitCount == 0)
                    {
                        sb.AppendFormat(_("没有命中,"));
                    }
                    else
                    {
                        sb.AppendFormat(_("命中{0}次,"), this.HitCount);
                    }
                    if (this.Critical)
                    {
                        sb.AppendFormat(_("发生会心一击,"));
                    }
                    sb.AppendFormat(_("造成{0}点伤害,"), this.TotalDamge);
                    sb.Append(this.FirstHitString);


                }
                if (this.Drain)
                {
                    sb.AppendFormat(_("吸取{0}点生命,"), this.DrainValue);
                }
                if (this.DamageSelf)
                {
                    sb.AppendFormat(_("受到{0}点伤害,"), this.DamageSelfValue);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 将Record中的战斗数据转换为UI界面所用信息
        /// </summary>
        /// <param name="cast"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        private List<ActionShowInfo> GetCastActionShowList(Entity.CastAction cast, Entity.Record record)
        {
            // Returns every line for one cast. A rage line comes first if flagged. Then exactly
            // one branch of the else-if chain runs, in the order Normal, EscapeAfterInjure,
            // UnableSkill, NoEffectCast, Sleeping, so a cast with several flags gets only the
            // earliest. Finally trailing commas are removed from every message.
            List<ActionShowInfo> retInfoList = new List<ActionShowInfo>();
            Entity.CastType castType = cast.CastType;
            ActionShowInfo info;
            string str;
            Entity.Victim victim;
            // Rage is checked on its own, so its line can come before any of the branch results
            // below.
            if (castType.HasFlag(Entity.CastType.RageDamage))
            {
                info = new ActionShowInfo();
                str = string.Format(_("{0} 陷入狂暴状态,伤害增加"), GetPokemonColorNameById(cast.CastId, record));
                info.Message = str;
                retInfoList.Add(info);


            }
            // A Normal cast with victims shows status damage to the caster: burn and poison
            // amounts from all victims are summed. For example, a burn of -12 and a poison of -8
            // give 20 damage and ChangeValue -20.
            if (castType.HasFlag(Entity.CastType.Normal) && cast.Victims.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                int totalHurtValue = 0;
                victim = null;
                foreach (var item in cast.Victims)
                {
                    victim = item;
                    if (item.ActionType.HasFlag(Entity.ActionType.Burn))
                    {
                        sb.Append(_("烧伤、"));
                        totalHurtValue += Math.Abs(item.ChangeValue);
                    }
                    if (item.ActionType.HasFlag(Entity.ActionType.Poison))
                    {
                        sb.Append(_("中毒、"));
                        totalHurtValue += Math.Abs(item.ChangeValue);
                    }

                }

                // TrimEnd drops the separator after the last status name.
                str = string.Format(_("{0} 因{1}受到{2}点伤害"), GetPokemonColorNameById(cast.CastId, record), sb.ToString().TrimEnd('、'), totalHurtValue);
                info = new ActionShowInfo();
                info.Message = str;
                info.ChangeValue = -totalHurtValue;
                info.TargetId = cast.CastId;
                // HP comes from the last victim in the list. Target and self are both the caster,
                // since the caster takes this damage.
                info.TargetHp = info.SelfHp = victim.SelfHp;
                retInfoList.Add(info);
                // A faint line follows when that HP is 0.
                if (victim.SelfHp == 0)
                {
                    info = new ActionShowInfo();
                    info.Message = string.Format(_("{0}倒下"), GetPokemonColorNameById(cast.CastId, record));
                    retInfoList.Add(info);
                }
            }
            else if (castType.HasFlag(Entity.CastType.EscapeAfterInjure))
            {
                // Starts the message with the caster's death and adds one clause for each victim
                // flagged RemoveEffect, naming that victim and the effects removed.
                StringBuilder sb = new StringBuilder();
                sb = new StringBuilder(string.Format(_("因为 {0} 的死亡，"), GetPokemonColorNameById(cast.CastId, record)));
                foreach (var item in cast.Victims)
                {
                    victim = item;
                    if (item.ActionType.HasFlag(Entity.ActionType.RemoveEffect))
                    {
                        sb.Append(string.Format(_("移除 {0} 的 {1} 异常状态，"),
                            GetPokemonColorNameById(victim.TargetId, record),
                            GenerateEffectString(victim).TrimEnd('、')));
                    }
                }
                info = new ActionShowInfo();
                info.Message = sb.ToString().TrimEnd(',');
                retInfoList.Add(info);
            }
            else if (castType.HasFlag(Entity.CastType.UnableSkill))
            {
                // The template is looked up before the checks because every blocked-skill message
                // shows the skill name. The four blocking effects are tested in a fixed order, and
                // only the first one set produces a line.
                var skillTemp = this.GetPokemonSkillTempBySkillId(cast.SkillId);
                if (castType.HasFlag(Entity.CastType.Paralysed))
                {
                    str = string.Format(_("{0} 由于麻痹效果，无法释放{1}技能"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skillTemp.Name, TextColorType.SkillName));
                    info = new ActionShowInfo();
                    info.Message = str;
                    retInfoList.Add(info);
                }
                else if (castType.HasFlag(Entity.CastType.Infatuated))
                {
                    str = string.Format(_("{0} 由于着迷效果，无法释放{1}技能"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skillTemp.Name, TextColorType.SkillName));
                    info = new ActionShowInfo();
                    info.Message = str;
                    retInfoList.Add(info);
                }
                else if (castType.HasFlag(Entity.CastType.Freezed))
                {
                    str = string.Format(_("{0} 由于冰冻效果，无法释放{1}技能"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skillTemp.Name, TextColorType.SkillName));
                    info = new ActionShowInfo();
                    info.Message = str;
                    retInfoList.Add(info);
                }
                else if (castType.HasFlag(Entity.CastType.Scared))
                {
                    str = string.Format(_("{0} 由于害怕效果，无法释放{1}技能"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skillTemp.Name, TextColorType.SkillName));
                    info = new ActionShowInfo();
                    info.Message = str;
                    retInfoList.Add(info);
                }
                else
                {
                    // When no blocking effect is set, the skill is really cast, so the template is
                    // loaded again for its type and target rules.
                    ServerClientShared.Templates.PokemonSkillTemplate skill = TemplateManager.Instance.FindTemplateFromCache<ServerClientShared.Templates.PokemonSkillTemplate>(cast.SkillId);
                    // Confused self-damage reads only the first victim, so the cast must have at
                    // least one victim. Its TargetId and TargetHp fill both the self and target
                    // fields.
                    if (skill.ConfusedSkill)
                    {
                        str = string.Format(_("{0} 处于混乱状态，对自己造成{1}点伤害"),
                            GetPokemonColorNameById(cast.CastId, record),
                            Math.Abs(cast.Victims[0].ChangeValue));
                        info = new ActionShowInfo();
                        info.Message = str;
                        info.ChangeValue = cast.Victims[0].ChangeValue;
                        info.TargetId = info.SelfId = cast.Victims[0].TargetId;
                        info.TargetHp = info.SelfHp = cast.Victims[0].TargetHp;
                        retInfoList.Add(info);
                        if (cast.Victims[0].TargetHp == 0)
                        {
                            info = new ActionShowInfo();
                            info.Message = string.Format(_("{0}倒下"), GetPokemonColorNameById(cast.CastId, record));
                            retInfoList.Add(info);
                        }
                    }
                    else
                    {
                        // Special skills act on the caster's own side. Other types are attacks and
                        // are handled in the else branch.
                        if (skill.Type == ServerClientShared.Definations.PokemonSkillTypes.Special)
                        {
                            // Each victim gives either a heal line or, when it is not a heal,
                            // optional unfreeze and attribute-gain lines, so one cast can give
                            // several lines.
                            if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.MySelf)
                            {
                                foreach (var item in cast.Victims)
                                {
                                    victim = item;
                                    if (victim.ActionType.HasFlag(Entity.ActionType.RecoverHp))
                                    {
                                        // The amount, id and HP come from the first victim, not
                                        // the current one.
                                        str = string.Format(_("{0} 对自己使用 {1},回复{2}点生命,"),
                                            GetPokemonColorNameById(cast.CastId, record),
                                            GetTextColorByType(skill.Name, TextColorType.SkillName),
                                            Math.Abs(cast.Victims[0].ChangeValue));
                                        info = new ActionShowInfo();
                                        info.Message = str;
                                        info.ChangeValue = cast.Victims[0].ChangeValue;
                                        info.TargetId = info.SelfId = cast.Victims[0].TargetId;
                                        info.TargetHp = info.SelfHp = cast.Victims[0].TargetHp;
                                        info.SkillTempName = skill.Name;
                                        retInfoList.Add(info);
                                    }
                                    else
                                    {
                                        if (victim.ActionType.HasFlag(Entity.ActionType.ReleaseSelfFreezed))
                                        {
                                            str = string.Format(_("{0} 施放 {1},解除自身冰冻,"),
                                               GetPokemonColorNameById(cast.CastId, record),
                                               GetTextColorByType(skill.Name, TextColorType.SkillName));
                                            info = new ActionShowInfo();
                                            info.Message = str;
                                            info.SkillTempName = skill.Name;
                                            retInfoList.Add(info);
                                        }

                                        if (victim.ActionType.HasFlag(Entity.ActionType.ImproveAttribute))
                                        {
                                            str = string.Format(_("{0} 对自己使用 {1},使自己 {2},"),
                                                GetPokemonColorNameById(cast.CastId, record),
                                                GetTextColorByType(skill.Name, TextColorType.SkillName),
                                                skill.SelfAttributes);
                                            info = new ActionShowInfo();
                                            info.Message = str;
                                            info.SkillTempName = skill.Name;
                                            retInfoList.Add(info);
                                        }
                                    }
                                }
                            }
                            else if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.MySelfSingle)
                            {
                                // Heals for one ally. Only victims flagged RecoverHp give a line,
                                // which names the current victim but takes the numbers from the
                                // first victim.
                                foreach (var item in cast.Victims)
                                {
                                    victim = item;
                                    if (victim.ActionType.HasFlag(Entity.ActionType.RecoverHp))
                                    {
                                        str = string.Format(_("{0} 对 {1} 使用 {2},回复{3}点生命,"),
                                            GetPokemonColorNameById(cast.CastId, record),
                                            GetPokemonColorNameById(victim.TargetId, record),
                                            GetTextColorByType(skill.Name, TextColorType.SkillName),
                                            Math.Abs(cast.Victims[0].ChangeValue));
                                        info = new ActionShowInfo();
                                        info.Message = str;
                                        info.ChangeValue = cast.Victims[0].ChangeValue;
                                        info.SelfHp = cast.Victims[0].SelfHp;
                                        info.TargetId = info.SelfId = cast.Victims[0].TargetId;
                                        info.TargetHp = cast.Victims[0].TargetHp;
                                        info.SkillTempName = skill.Name;
                                        retInfoList.Add(info);
                                    }
                                }
                            }
                            else if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.MySelfAll)
                            {
                                // Shows the heal as a percentage: SelfHpChange 0.25 gives 25. One
                                // line holds a sub-entry per victim in AllPokemonInfos. SelfHp
                                // ends as the last victim's value, since each pass overwrites it.
                                str = string.Format(_("{0} 对我方全部精灵使用 {1},回复{2}%生命,"),
                                            GetPokemonColorNameById(cast.CastId, record),
                                            GetTextColorByType(skill.Name, TextColorType.SkillName),
                                            Math.Round(skill.SelfHpChange * 100));
                                info = new ActionShowInfo();
                                info.Message = str;
                                info.SelfId = cast.CastId;
                                info.SkillTempName = skill.Name;
                                info.TargetType = skill.TargetType;
                                foreach (var item in cast.Victims)
                                {
                                    victim = item;
                                    ActionShowInfo mini_info = new ActionShowInfo();
                                    mini_info.ChangeValue = victim.ChangeValue;
                                    info.SelfHp = victim.SelfHp;
                                    mini_info.TargetId = victim.TargetId;
                                    mini_info.TargetHp = victim.TargetHp;
                                    info.AllPokemonInfos.Add(mini_info);
                                }
                                retInfoList.Add(info);
                            }
                        }
                        else
                        {
                            // Attack skills: victims equal to the caster give self-effect lines,
                            // and all other victims are merged per target through OneEnemyInfo.
                            if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.MySelf)
                            {
                                throw new Exception("找李明");
                            }
                            else if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.EnemyAll)
                            {
                                // Debug output only, tagged with the cast counter from
                                // RecordToText.
                                DebugLog.LogDebug("PokemonTargetTypes   EnemyAll--------" + testTime);

                            }
                            else if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.EnemySingle)
                            {
                                DebugLog.LogDebug("PokemonTargetTypes   EnemySingle-----" + testTime);
                            }
                            // The victim count and the running index let the loop look ahead one
                            // victim and tell when a run of hits on the same target ends.
                            OneEnemyInfo enemyInfo = new OneEnemyInfo();
                            int releaseSkillTargetCount = cast.Victims.Count;
                            int releaseSkillVictimCount = 0;
                            // Four output slots. Each later assignment replaces the previous one,
                            // so per cast at most one self line, one attack or total line, one
                            // faint line and one self-HP line are output.
                            ActionShowInfo selfInfo = new ActionShowInfo();
                            ActionShowInfo targetInfo = new ActionShowInfo();
                            ActionShowInfo changeHpInfo = new ActionShowInfo();
                            ActionShowInfo allHpInfo = new ActionShowInfo();
                            // Running sum of the negative ChangeValue of every target flushed so
                            // far, used for the all-enemies total.
                            int TotalValue = 0;
                            foreach (var item in cast.Victims)
                            {
                                victim = item;
                                releaseSkillVictimCount++;
                                // Entries whose target is the caster describe side effects on the
                                // caster, not damage to an enemy.
                                if (victim.TargetId == cast.CastId)
                                {
                                    // RecoverHp on the caster in an attack is shown as HP lost,
                                    // using the first victim's amount, with a faint note when
                                    // SelfHp is 0.
                                    if (victim.ActionType.HasFlag(Entity.ActionType.RecoverHp))
                                    {
                                        str = string.Format(_("{0}因施放{1}生命降低{2},"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skill.Name, TextColorType.SkillName), Math.Abs(cast.Victims[0].ChangeValue));
                                        if (victim.SelfHp == 0)
                                        {
                                            str += _(string.Format(_("{0}倒下"), GetPokemonColorNameById(cast.CastId, record)));
                                        }
                                        info = new ActionShowInfo();
                                        info.Message = str;
                                        info.ChangeValue = cast.Victims[0].ChangeValue;
                                        info.TargetId = info.SelfId = victim.TargetId;
                                        info.TargetHp = info.SelfHp = victim.TargetHp;
                                        info.SkillTempName = skill.Name;

                                        changeHpInfo = info;

                                    }
                                    else
                                    {
                                        // Collects the caster's own freeze, burn and poison
                                        // releases so they can be named in a single clause.
                                        List<string> removeEffect = new List<string>();
                                        if (victim.ActionType.HasFlag(Entity.ActionType.ReleaseSelfFreezed))
                                        {
                                            removeEffect.Add("冰冻");
                                        }
                                        if (victim.ActionType.HasFlag(Entity.ActionType.ReleaseSelfBurn))
                                        {
                                            removeEffect.Add("烧伤");
                                        }
                                        if (victim.ActionType.HasFlag(Entity.ActionType.ReleaseSelfPoison))
                                        {
                                            removeEffect.Add("中毒");
                                        }

                                        // An attribute gain, with or without released effects,
                                        // becomes the self line. Without a gain, a line is made
                                        // only if something was released.
                                        if (victim.ActionType.HasFlag(Entity.ActionType.ImproveAttribute))
                                        {
                                            if (removeEffect.Count > 0)
                                            {

                                                str = string.Format(_("{0} 施放 {1},解除自身 {2} 状态,使自己 {3},"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skill.Name, TextColorType.SkillName), string.Join("、", removeEffect.ToArray()), skill.SelfAttributes);
                                            }
                                            else
                                            {
                                                str = string.Format(_("{0} 施放 {1},使自己 {2},"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skill.Name, TextColorType.SkillName), skill.SelfAttributes);
                                            }
                                            info = new ActionShowInfo();
                                            info.Message = str;
                                            info.SkillTempName = skill.Name;
                                            selfInfo = info;
                                        }
                                        else
                                        {
                                            if (removeEffect.Count > 0)
                                            {
                                                DebugLog.LogDebug(string.Join("、", removeEffect.ToArray()));
                                                str = string.Format(_("{0} 施放 {1},解除自身 {2} 状态,"), GetPokemonColorNameById(cast.CastId, record), GetTextColorByType(skill.Name, TextColorType.SkillName), string.Join("、", removeEffect.ToArray()));
                                                info = new ActionShowInfo();
                                                info.Message = str;
                                                info.SkillTempName = skill.Name;
                                                selfInfo = info;
                                            }
                                        }
                                    }


                                }
                                else
                                {
                                    // A new target starts a new accumulation. Hits on the same
                                    // target in a row keep adding to the current one.
                                    if (enemyInfo.TargetId != victim.TargetId)
                                    {
                                        enemyInfo.Reset(cast.CastId, victim.TargetId);
                                    }
                                    // Normal marks a hit. Any other entry counts as a miss.
                                    if (victim.ActionType.HasFlag(Entity.ActionType.Normal))
                                    {
                                        // Effects applied to the target are described from the
                                        // first hit only. Later hits on that target add damage but
                                        // no new effect text.
                                        if (enemyInfo.HitCount == 0)
                                        {
                                            enemyInfo.FirstHitString = this.FristHitEnemyString(victim, record, skill);
                                            enemyInfo.EffectLevel = victim.EffectLevel;
                                        }
                                        enemyInfo.HitCount++;
                                        if (victim.ActionType.HasFlag(Entity.ActionType.OneHitKo))
                                        {
                                            enemyInfo.OneHitKo = true;
                                        }
                                        if (victim.ActionType.HasFlag(Entity.ActionType.Drain))
                                        {
                                            enemyInfo.Drain = true;
                                            enemyInfo.DrainValue += Math.Abs(victim.DrainHp);
                                        }
                                        if (victim.ActionType.HasFlag(Entity.ActionType.Critical))
                                        {
                                            enemyInfo.Critical = true;
                                        }
                                        if (victim.ActionType.HasFlag(Entity.ActionType.Recoil))
                                        {
                                            enemyInfo.DamageSelf = true;
                                            enemyInfo.DamageSelfValue += Math.Abs(victim.RecoilHp);
                                        }
                                        // Damage is summed as absolute values. Drain and recoil
                                        // are summed the same way in their own fields.
                                        enemyInfo.TotalDamge += Math.Abs(victim.ChangeValue);
                                    }
                                    else
                                    {
                                        enemyInfo.MissCount++;
                                    }
                                    // HP is overwritten by each entry, so after a run it holds the
                                    // values from the last hit or miss.
                                    enemyInfo.TargetHp = victim.TargetHp;
                                    enemyInfo.SelfHp = victim.SelfHp;

                                    // The index is already advanced, so
                                    // Victims[releaseSkillVictimCount] is the next entry. For
                                    // targets A, A, B: after entry 1 the next is A, so nothing is
                                    // written. After entry 2 the next is B, so A's line is
                                    // written. After entry 3 the count equals the total, so B's
                                    // line is written.
                                    if (releaseSkillVictimCount == releaseSkillTargetCount || cast.Victims[releaseSkillVictimCount].TargetId != enemyInfo.TargetId)
                                    {

                                        info = new ActionShowInfo();
                                        info.Message = enemyInfo.GenerateString(cast, record, victim.TargetId, skill);
                                        // The summed damage is stored as a negative change for the
                                        // HP display.
                                        info.ChangeValue = -enemyInfo.TotalDamge;
                                        info.TargetHp = enemyInfo.TargetHp;
                                        info.TargetId = enemyInfo.TargetId;
                                        info.SelfId = enemyInfo.SelfId;
                                        info.SelfHp = enemyInfo.SelfHp;
                                        info.SkillTempName = skill.Name;
                                        info.Critical = enemyInfo.Critical;
                                        info.TargetType = skill.TargetType;
                                        TotalValue += info.ChangeValue;
                                        // Against all enemies, one summary line collects every
                                        // per-target line in AllPokemonInfos. Its text uses the
                                        // running total, so targets taking 30 and 20 end with "50"
                                        // after the last flush.
                                        if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.EnemyAll)
                                        {
                                            allHpInfo.Message = string.Format(_("{0} 使用 {1} 对敌方全体攻击,造成 {2} 点伤害"),
                                                GetPokemonColorNameById(cast.CastId, record),
                                                    GetTextColorByType(skill.Name, TextColorType.SkillName), -TotalValue);
                                            allHpInfo.ChangeValue = -enemyInfo.TotalDamge;
                                            allHpInfo.SelfId = cast.CastId;
                                            allHpInfo.SelfHp = enemyInfo.SelfHp;
                                            allHpInfo.TargetHp = enemyInfo.TargetHp;
                                            allHpInfo.TargetId = enemyInfo.TargetId;
                                            allHpInfo.SkillTempName = skill.Name;
                                            allHpInfo.Critical = enemyInfo.Critical;
                                            allHpInfo.TargetType = ServerClientShared.Definations.PokemonTargetTypes.EnemyAll;
                                            allHpInfo.AllPokemonInfos.Add(info);
                                        }
                                        else
                                        {
                                            // Against one target, the per-target line itself
                                            // becomes the output line. The TargetType set on the
                                            // old object just before is not kept.
                                            allHpInfo.TargetType = ServerClientShared.Definations.PokemonTargetTypes.EnemySingle;
                                            allHpInfo = info;
                                        }
                                        // A faint line for the target replaces any earlier one, so
                                        // with several fainted targets only the last is output.
                                        if (enemyInfo.TargetHp == 0)
                                        {
                                            info = new ActionShowInfo();
                                            str = string.Format(_("{0}倒下,"), GetPokemonColorNameById(victim.TargetId, record));
                                            if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.EnemyAll)
                                            {
                                                info.Message += str;
                                                info.TargetType = ServerClientShared.Definations.PokemonTargetTypes.EnemyAll;
                                                targetInfo = info;
                                            }
                                            else
                                            {
                                                info.Message = str;
                                                targetInfo = info;
                                            }
                                        }
                                        // Checks whether the attacker itself fainted, for example
                                        // from recoil. This line goes into the target slot only
                                        // for single-target skills.
                                        if (enemyInfo.SelfHp == 0)
                                        {
                                            info = new ActionShowInfo();
                                            str = string.Format(_("{0}倒下,"), GetPokemonColorNameById(cast.CastId, record));
                                            if (skill.TargetType == ServerClientShared.Definations.PokemonTargetTypes.EnemyAll)
                                            {
                                                info.Message += str;
                                                info.TargetType = ServerClientShared.Definations.PokemonTargetTypes.EnemyAll;
                                            }
                                            else
                                            {
                                                info.Message = str;
                                                targetInfo = info;
                                            }

                                        }
                                    }
                                }
                            }
                            // Output order is the caster's self effects, then the attack or total
                            // line, then the faint line, then the caster's HP change.
                            if (selfInfo.Message != "")
                            {
                                retInfoList.Add(selfInfo);
                            }
                            if (allHpInfo.Message != "")
                            {
                                retInfoList.Add(allHpInfo);
                            }
                            if (targetInfo.Message != "")
                            {
                                retInfoList.Add(targetInfo);
                            }
                            if (changeHpInfo.Message != "")
                            {
                                retInfoList.Add(changeHpInfo);
                            }

                        }
                    }
                }
            }
            else if (castType.HasFlag(Entity.CastType.NoEffectCast))
            {
                // The caster had no skill it could use.
                str = string.Format(_("{0} 没有可施放的技能,"), GetPokemonColorNameById(cast.CastId, record));
                info = new ActionShowInfo();
                info.Message = str;
                retInfoList.Add(info);
            }
            else if (castType.HasFlag(Entity.CastType.Sleeping))
            {
                // The caster is asleep and does not act.
                str = string.Format(_("{0} 睡着了，无法行动,"), GetPokemonColorNameById(cast.CastId, record));
                info = new ActionShowInfo();
                info.Message = str;
                retInfoList.Add(info);
            }
            // Removes trailing ASCII commas from every line. Other punctuation at the end of a
            // message is left as it is.
            char[] charz = new char[] { ',' };

            foreach (var item in retInfoList)
            {
                item.Message = item.Message.TrimEnd(charz);
            }
            return retInfoList;
        }


        /// <summary>
        /// Describes what the first hit did to a target: an attribute change, added status effects,
        /// and released freeze or burn. Each clause ends with a comma, which GenerateString appends
        /// as it is.
        /// </summary>
        private string FristHitEnemyString(Entity.Victim victim, Entity.Record record, ServerClientShared.Templates.PokemonSkillTemplate skillTemp)
        {
            StringBuilder sb = new StringBuilder();
            if (victim.ActionType.HasFlag(Entity.ActionType.TargetAttribute))
            {
                sb.AppendFormat(_("使 {0} {1},"), GetPokemonColorNameById(victim.TargetId, record), skillTemp.TargetAttributes);
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.AddEffect))
            {
                // GenerateEffectString ends each name with a separator, so the last one is
                // trimmed.
                sb.AppendFormat(_("对 {0} 施加 {1} 状态,"), GetPokemonColorNameById(victim.TargetId, record), GenerateEffectString(victim).TrimEnd('、'));
            }
            List<string> removeEffect = new List<string>();
            if (victim.ActionType.HasFlag(Entity.ActionType.ReleaseFreezed))
            {
                removeEffect.Add("冰冻");
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.ReleaseBurn))
            {
                removeEffect.Add("烧伤");
            }
            if (removeEffect.Count > 0)
            {
                sb.AppendFormat(_("解除 {0} {1} 状态,"), string.Join("、", removeEffect.ToArray()), GetPokemonColorNameById(victim.TargetId, record));
            }

            return sb.ToString();
        }


        /// <summary>
        /// Lists every status flag set on the victim in a fixed order, each followed by a
        /// separator. An empty string means no known status is set.
        /// </summary>
        private string GenerateEffectString(Entity.Victim victim)
        {
            StringBuilder sb = new StringBuilder();
            if (victim.ActionType.HasFlag(Entity.ActionType.Confused))
            {
                sb.AppendFormat(_("混乱、"));
            }

            if (victim.ActionType.HasFlag(Entity.ActionType.Paralysed))
            {
                sb.AppendFormat(_("麻痹、"));
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.Sleeping))
            {
                sb.AppendFormat(_("睡眠、"));
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.Burn))
            {
                sb.AppendFormat(_("烧伤、"));
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.Freezed))
            {
                sb.AppendFormat(_("冰冻、"));
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.Infatuated))
            {
                sb.AppendFormat(_("着迷、"));
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.Poison))
            {
                sb.AppendFormat(_("中毒、"));
            }
            if (victim.ActionType.HasFlag(Entity.ActionType.Scared))
            {
                sb.AppendFormat(_("害怕、"));
            }
            return sb.ToString();

        }

        /// <summary>
        /// Five attributes give a text name, None gives an empty string, and any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetStringByAttribute(ServerClientShared.Definations.PokemonAttributes Attribute)
        {
            string str = string.Empty;
            switch (Attribute)
            {
                case ServerClientShared.Definations.PokemonAttributes.Fire:
                    str = _("火");
                    break;
                case ServerClientShared.Definations.PokemonAttributes.Water:
                    str = _("水");
                    break;
                case ServerClientShared.Definations.PokemonAttributes.Grass:
                    str = _("草");
                    break;
                case ServerClientShared.Definations.PokemonAttributes.Electric:
                    str = _("电");
                    break;
                case ServerClientShared.Definations.PokemonAttributes.Dark:
                    str = _("恶");
                    break;
                case ServerClientShared.Definations.PokemonAttributes.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Attribute");
            }
            return str;
        }
        #endregion

        #region 线上进行挑战、权限收集部分


        /// <summary>
        /// Fight and round counts kept by SetFightRecord. Init replaces it with a new object.
        /// </summary>
        public FightStatistics FightStatisticsMsg { get; set; }
        #endregion

        #region 显示战斗相关

        /// <summary>
        /// A fixed interval of 10 for callers.
        /// </summary>
        public int FightTimeInterval => 10;

        /// <summary>
        /// The record and award being shown, set by SetFightCastInfo when it takes a queued result.
        /// </summary>
        public Entity.Record CurrentShowRecord { get; private set; }
        public Entity.PlayerChangesAfterFight CurrentShowFightAward { get; private set; }
        #endregion

        /// <summary>
        /// 获取战斗内容
        /// </summary>
        private bool SetFightCastInfo()
        {
            // Returns false only when no lines are queued and no results are waiting. If lines
            // remain, it returns true and changes nothing. Otherwise it takes the oldest result,
            // expands it into the line queue, resets the HP map and raises the change-enemy and
            // next-fight events.
            List<FightResultInfo> resultInfo = Client.CurrentPlayer.FightResultInfos;
            Queue<ActionShowInfo> FightShowInfo = Client.CurrentPlayer.CastActionShowInfo;
            if (FightShowInfo.Count == 0 && resultInfo.Count == 0)
            {
                return false;
            }
            else if (FightShowInfo.Count == 0 && resultInfo.Count != 0)
            {
                this.CurrentShowRecord = resultInfo[0].FightRecord;
                this.CurrentShowFightAward = resultInfo[0].FightAward;
                // Removing the first element shifts the list, so the next result moves to index 0
                // for SetNextPlayerInfoEvent.
                resultInfo.Remove(resultInfo[0]);
                // Every group is flattened into the one player queue in order: opening line, cast
                // lines, award summary.
                List<List<ActionShowInfo>> tempList = this.Game.FightLogic.RecordToText(this.CurrentShowRecord, this.CurrentShowFightAward);
                foreach (List<ActionShowInfo> list in tempList)
                {
                    foreach (ActionShowInfo info in list)
                    {
                        FightShowInfo.Enqueue(info);
                    }
                }
                this.MyPokemonCurrentInfo.Clear();


                foreach (Entity.FightPokemonInfo playerFightPokemonInfo in this.CurrentShowRecord.PlayerFightPokemonInfos)
                {
                    this.MyPokemonCurrentInfo.Add(playerFightPokemonInfo);
                }
                // The same event args seed the HP map and then go to the UI, so HP tracking starts
                // before the UI hears of the new enemy.
                FightChangeEnemyEventArgs args = new FightChangeEnemyEventArgs(this.CurrentShowRecord, "");
                this.Game.FightLogic.SetCurrentFightPokemon(args);
                EventSenders.LogicEventHolder.OnChangePlayerFightEnemy(args);
                this.SetNextPlayerInfoEvent();
                return true;
            }

            return true;
        }

        /// <summary>
        /// Raises the next-fight event for the oldest waiting result, with its record and name.
        /// With an empty queue nothing is raised.
        /// </summary>
        public void SetNextPlayerInfoEvent()
        {
            int count = Client.CurrentPlayer.FightResultInfos.Count;
            if (count != 0)
            {
                FightChangeEnemyEventArgs nextFightArgs = new FightChangeEnemyEventArgs(Client.CurrentPlayer.FightResultInfos[0].FightRecord, Client.CurrentPlayer.FightResultInfos[0].NextFightPlayerName);
                EventSenders.LogicEventHolder.OnSetNextPlayerFightInfo(nextFightArgs);
            }
        }

        /// <summary>
        /// 获取战斗到的过程内容以及战斗信息
        /// </summary>
        public void GetFightShowInfo()
        {
            if (this.showWaitText)
            {
                int count = Client.CurrentPlayer.CastActionShowInfo.Count;
                if (count == 0)
                {
                    this.Timer--;
                    if (this.Timer >= 0)
                    {
                        EventSenders.LogicEventHolder.OnPlayerFightRecord(new FightShowInfoArgs(null, null));
                        return;
                    }
                    this.Timer = 10;
                }
            }
            else
            {
                this.showWaitText = true;
            }
            if (this.SetFightCastInfo() == false)
            {
                // If the fight window is closed, no request is made and the call does nothing
                // more.
                if (UIManager.Instance.IsUIExistByName("UI_Fight") != true)
                {
                    return;
                }

                this.StartCoroutine(CoGetFightRecordRequest(this.GetOnlineStageFightCallback));
            }
            else
            {
                this.SendFightRecordEvent();
            }
        }

        /// <summary>
        /// Shows a tip box with the error text on failure. On success it tries again to load and
        /// send a line, which the record response may have queued by then.
        /// </summary>
        private void GetOnlineStageFightCallback(bool isHasRecord, ServerClientShared.Definations.GameErrorCode err)
        {
            if (err != ServerClientShared.Definations.GameErrorCode.Success)
            {
                UIManager.Instance.ShowTipBox(GameManager.Instance.GetGameErrorCodeString(err), 4);
            }
            else if (isHasRecord)
            {
                if (this.SetFightCastInfo())
                {
                    this.SendFightRecordEvent();
                }
            }
        }

        /// <summary>
        /// Sends exactly one line per call. The HP map is updated from that line before the UI
        /// event, so listeners reading the map see the HP after the step.
        /// </summary>
        private void SendFightRecordEvent()
        {
            if (Client.CurrentPlayer.CastActionShowInfo.Count != 0)
            {
                ActionShowInfo info = Client.CurrentPlayer.CastActionShowInfo.Dequeue();
                FightShowInfoArgs infoArgs = new FightShowInfoArgs(info, this.CurrentShowRecord);
                this.Game.FightLogic.SyncFightPokemonHp(infoArgs);
                EventSenders.LogicEventHolder.OnPlayerFightRecord(infoArgs);
            }
        }

        /// <summary>
        /// Maps each fighting pokemon's id to its current HP for the record being shown. Seeded by
        /// SetCurrentFightPokemon and changed by SyncFightPokemonHp.
        /// </summary>
        private Dictionary<Guid, int> _fightPokemon = new Dictionary<Guid, int>();

        /// <summary>
        /// Starts every pokemon on both sides at MaxHp. Dictionary.Add throws on a repeated key, so
        /// ids must be unique across both sides. Then, for each non-empty pre-round buff action,
        /// only its last cast's victim HP and caster HP overwrite the start values.
        /// </summary>
        public void SetCurrentFightPokemon(FightChangeEnemyEventArgs info)
        {
            this._fightPokemon.Clear();
            foreach (Entity.FightPokemonInfo item in info.RecordInfo.PlayerFightPokemonInfos)
            {
                this._fightPokemon.Add(item.Id, item.MaxHp);
            }
            foreach (Entity.FightPokemonInfo item in info.RecordInfo.EnemyFightPokemonsInfos)
            {
                this._fightPokemon.Add(item.Id, item.MaxHp);
            }
            foreach (Entity.PokemonAction buffAction in info.RecordInfo.AddBuffBeforeRound)
            {
                if (buffAction != null && buffAction.Actions.Count > 0)
                {
                    Entity.CastAction lastCast = buffAction.Actions[buffAction.Actions.Count - 1];
                    foreach (var item in lastCast.Victims)
                    {
                        this._fightPokemon[item.TargetId] = item.TargetHp;
                        this._fightPokemon[lastCast.CastId] = item.SelfHp;
                    }
                }
            }
        }
        /// <summary>
        /// An all-enemies line carries its targets in AllPokemonInfos, so each sub-entry is
        /// applied. Other lines carry one self and one target. Ids not in the map, such as the
        /// empty id on text-only lines, are ignored.
        /// </summary>
        public void SyncFightPokemonHp(FightShowInfoArgs info)
        {
            if (info.FightShowInfo.TargetType == ServerClientShared.Definations.PokemonTargetTypes.EnemyAll)
            {
                foreach (var item in info.FightShowInfo.AllPokemonInfos)
                {
                    if (this._fightPokemon.ContainsKey(item.SelfId))
                    {
                        this._fightPokemon[item.SelfId] = item.SelfHp;
                    }
                    if (this._fightPokemon.ContainsKey(item.TargetId))
                    {
                        this._fightPokemon[item.TargetId] = item.TargetHp;
                    }
                }
            }
            else
            {
                if (this._fightPokemon.ContainsKey(info.FightShowInfo.SelfId))
                {
                    this._fightPokemon[info.FightShowInfo.SelfId] = info.FightShowInfo.SelfHp;
                }
                if (this._fightPokemon.ContainsKey(info.FightShowInfo.TargetId))
                {
                    this._fightPokemon[info.FightShowInfo.TargetId] = info.FightShowInfo.TargetHp;
                }
            }

        }

        /// <summary>
        /// Returns the live map itself, so callers see later updates and any change they make
        /// affects tracking.
        /// </summary>
        public Dictionary<Guid, int> GetAllFightPokemonCurrentHp()
        {
            return this._fightPokemon;
        }

        public void OffLineFightingData(Entity.MutipleFightRecord Record, Entity.PlayerChangesAfterFight PlayerChangesAfterFight)
        {
            this._offLineRecord = Record;
            this._offLineAward = PlayerChangesAfterFight;
        }
        /// <summary>
        /// The fight count is derived from the stored record: 7 wins and 3 losses give FightCount
        /// 10. The award object is passed through as stored.
        /// </summary>
        public OffLineFightingUIParameter GetOffLineFightingData()
        {
            OffLineFightingUIParameter parameter = new OffLineFightingUIParameter()
            {
                LossCount = this._offLineRecord.LossCount,
                WinCount = this._offLineRecord.WinCount,
                FightCount = this._offLineRecord.WinCount + this._offLineRecord.LossCount,
                TimeInSecond = this._offLineRecord.TimeInSecond,
                PlayerChangesAfterFight = this._offLineAward
            };
            return parameter;
        }
    }
}
