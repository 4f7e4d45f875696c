/*
 * Client-side logic for the destiny tower feature: it gates access, sends enter, boss-fight,
 * auto-fight and sweep requests, and applies the server's responses to the current player. Each
 * Co* coroutine starts a network coroutine, waits for it, logs any non-success code and yields
 * that code as its last value. The internal Set*FromServer handlers store results in shared fields
 * (_towerInfo, the award collections, the operator) that the coroutines' callbacks and the Check*
 * methods later read. Entering the tower must come first, because _towerInfo and the operator are
 * only created from the enter response.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using System.Collections;
using System.Collections.Generic;
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using UnityEngine;
namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations {
using Entity = Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
    public class DestinyTowerOperations : OperationsBase {
        /// <summary>
        /// Rebuilt from each boss-fight response with one entry per item id, so duplicates stay as
        /// separate entries.
        /// </summary>
        public List<string> FightWithTowerAwardItems = new List<string>();

        /// <summary>
        /// Keyed by the same key as the auto-fight records, which the handler also uses as the
        /// tower layer in the result title; each value holds that fight's item ids.
        /// </summary>
        private Dictionary<byte, List<string>> _autoFightAwardItems;
        /// <summary>
        /// Sweep rewards from the latest sweep response, handed to the callback of
        /// CoSweepDestinyTowerToServer.
        /// </summary>
        private Dictionary<string, TemplateWithCount> _sweepAwardItems;

        /// <summary>
        /// Null until SetDestinyTowerFromServer runs; CheckCanFightWithDestinyTowerBoss and both
        /// fight handlers dereference it.
        /// </summary>
        private DestinyTower _towerInfo;

        private DestinyTowerOperator _sharedDestinyTowerOperator;
        /// <summary>
        /// Null until the enter response or CheckCanFightWithDestinyTowerBoss creates it; the
        /// auto-fight check, the sweep check, the sweep cost and the sweep coroutine all go through
        /// it.
        /// </summary>
        private DestinyTowerOperator Operator { get { return _sharedDestinyTowerOperator; } }

        internal override void Init() {
            base.Init();
            this._autoFightAwardItems = new Dictionary<byte, List<string>>();
            this._sweepAwardItems = new Dictionary<string, TemplateWithCount>();
            // From here on, each raise of this UI event recomputes ShowFightButtonRedTip through
            // SetFightTowerRedTipState.
            EventCenter.UiEvents.ShowHideTowerFightButtonRedTip += this.SetFightTowerRedTipState;
            this.ShowFightButtonRedTip = false;
        }
        /// <summary>
        /// 判断可以打开爬塔界面
        /// </summary>
        /// <returns>返回是否好可以打开</returns>
        public bool CanAccessDestinyTowerUI() {
            var playerEntity = this.Client.CurrentPlayer;
            // The comparison is inclusive, so a player at exactly the opening level passes.
            var isSatle = playerEntity.Level >= OperatorBase.CoreSetting.OpenDestinyTowerLevel;
            return isSatle;
        }

        public GameErrorCode CheckCanEnterDestinyTower() {
            // A static check on the player operator that needs no tower state, so it works before
            // the tower has been entered.
            var error = DestinyTowerOperator.CheckCanEnterDestinyTower(Game.PlayerLogic.SharedPlayerOperator);
            return error;
        }

        /// <summary>
        /// 进入命运之塔
        /// </summary>
        public IEnumerator CoSendEnterDestinyTowerToServer(Action<DestinyTower> callback) {
            var retObj = this.StartCoroutine<GameErrorCode>(this.Network.DestinyTower.CoEnterDestinyTower());
            yield return retObj.ActualCoroutine;

            var ret = retObj.ReturnValue;
            if (ret != GameErrorCode.Success) {
                DebugLog.LogDebug("[DEBUG] CoSendEnterDestinyTowerToServer returned {0}.", ret);
            }
            else {
                // The callback runs only on success and gets the cached _towerInfo, which this
                // coroutine does not set; the enter response handler must already have filled it.
                callback(this._towerInfo);
            }
            yield return ret;
        }

        internal void SetDestinyTowerFromServer(EnterDestinyTowerResponse response) {
            this._towerInfo = DestinyTower.FromServer(response.DestinyTower);
            // Keeps the player's layer in sync and wraps the new tower info in a fresh operator,
            // replacing any earlier one.
            Client.CurrentPlayer.DestinyTowerLayer = this._towerInfo.Layer;
            this._sharedDestinyTowerOperator = new DestinyTowerOperator(this._towerInfo);
        }

        /// <summary>
        /// 获取命运之塔模版
        /// </summary>
        public DestinyTowerTemplate GetTowerTempByLayer(byte layer) {
            // Linear search over the cached templates; returns the first one for the layer, or
            // null when none matches.
            var towerTemplates =
                TemplateManager.Instance.FindTemplateFromCache<DestinyTowerTemplate>();
            foreach (var towerTemplate in towerTemplates) {
                if (towerTemplate.Layer == layer)
                    return towerTemplate;
            }
            return null;
        }

        /// <summary>
        /// 获取pokemon的属性模板
        /// </summary>
        public AttributeTemplate GetPokemonAttributeTemplate(PokemonAttributes BossAttribute) {
            var attributeTemplates =
                TemplateManager.Instance.FindTemplateFromCache<AttributeTemplate>();
            // Returns the first template whose attack attribute matches, or null.
            foreach (var attributteTemplate in attributeTemplates) {
                if (attributteTemplate.AttackAttribute == BossAttribute) {
                    return attributteTemplate;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取扫荡爬塔界面小红点显示状态
        /// </summary>
        public bool GetSweepTowerRedTipState() {
            // All three must hold, for example zero sweeps today, level at or above the opening
            // level, and a layer at or above the sweep limit. After one sweep,
            // SetSweepDestinyTowerFromServer raises the count above zero and the tip turns off.
            if(
                this.Client.CurrentPlayer.DestinyTowerSweepCount == 0//扫荡次数为0
                && this.Client.CurrentPlayer.Level >= OperatorBase.CoreSetting.OpenDestinyTowerLevel//玩家等级满足开启条件
                && this.Client.CurrentPlayer.DestinyTowerLayer >= OperatorBase.CoreSetting.SweepDestinyTowerLayerLimit//爬塔层数满足扫荡条件
                ) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 单挑按钮的小红点状态
        /// </summary>
        public bool ShowFightButtonRedTip { get; private set; }
        private void SetFightTowerRedTipState(bool state) {
            // The stored flag defaults to 0 and is set to 1 by the boss-fight response handler.
            // After that, the tip stays off even when the event passes true.
            var showTipNow = PlayerPrefs.GetInt("DestinyTowerFightButtonState", 0);
            if(showTipNow == 0 && state) {
                this.ShowFightButtonRedTip = state;
            }
            else {
                this.ShowFightButtonRedTip = false;
            }
            // The other match logic re-evaluates its own red point after this tip changes.
            GameManager.Instance.MagnificentMatchLogic.CheckMorePlayRedPointActin();
        }
        /// <summary>
        /// 判断玩家能挑战爬塔boss
        /// </summary>
        public GameErrorCode CheckCanFightWithDestinyTowerBoss() {
            var nowTime = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            // The operator is rebuilt from _towerInfo on every check, so it reflects layer changes
            // made by the fight handlers.
            this._sharedDestinyTowerOperator = new DestinyTowerOperator(_towerInfo);
            var error = this._sharedDestinyTowerOperator.CheckCanFightWithDestinyTowerBoss(Game.PlayerLogic.SharedPlayerOperator, this._towerInfo.Layer, nowTime);
            return error;
        }

        /// <summary>
        /// 是否已经通关当前层
        /// </summary>
        public bool IsPassCurrentlayer { get; private set; }

        /// <summary>
        /// 挑战命运之塔Boss
        /// </summary>
        public IEnumerator CoSendFightWithTowerBossToServer() {
            // Reset before the request; only the response handler sets it back to true, when the
            // server reports a pass.
            this.IsPassCurrentlayer = false;
            var retObj = this.StartCoroutine<GameErrorCode>(this.Network.DestinyTower.CoFightWithTowerBoss());
            yield return retObj.ActualCoroutine;

            var ret = retObj.ReturnValue;
            if (ret != GameErrorCode.Success) {
                DebugLog.LogDebug("[DEBUG] CoSendFightWithTowerBossToServer returned {0}.", ret);
            }
            yield return ret;
        }
        internal void SetFightWithTowerBossFromServer(FightWithDestinyTowerBossResponse response) {
            // Persisting 1 keeps SetFightTowerRedTipState from showing the tip again, and the
            // event raised next hides it now.
            PlayerPrefs.SetInt("DestinyTowerFightButtonState", 1);
            EventSenders.UIEventHolder.OnShowHideTowerFightButtonRedTip(false);

            this.FightWithTowerAwardItems.Clear();
            // Only a passed fight moves the player and the cached tower info to the layer the
            // server returns.
            if (response.IsPass) {
                this.IsPassCurrentlayer = true;
                Client.CurrentPlayer.DestinyTowerLayer = response.Layer;
                _towerInfo.Layer = response.Layer;
            }
            string itemId;
            // Each entry adds exactly one of that item to the inventory.
            foreach (var item in response.Items) {
                itemId = item;
                Client.CurrentPlayer.ItemInventory.AddItem(itemId, 1, global::Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes.ItemChangeReason.FightGet);
                this.FightWithTowerAwardItems.Add(itemId);
            }
            var fightResultInfo = new FightResultInfo();
            fightResultInfo.FightRecord = response.FightRecord;
            // Counts identical ids for the award popup, for example items a, a, b give a: 2 and b:
            // 1.
            foreach (var item in response.Items) {
                itemId = item;
                if (fightResultInfo.FightAward.AddItems.Items.ContainsKey(itemId)) {
                    fightResultInfo.FightAward.AddItems.Items[itemId]++;
                }
                else
                    fightResultInfo.FightAward.AddItems.Items.Add(itemId, 1);
            }
            // Only the first enemy decides the title. The layer shown is the player's layer after
            // any update made above.
            if (fightResultInfo.FightRecord.EnemyFightPokemonsInfos[0].GroupType == Entity.GroupTypes.DestinyTowerAi) {
                fightResultInfo.NextFightPlayerName = string.Format(_("命运之塔 第{0}层"), Client.CurrentPlayer.DestinyTowerLayer);
            }

            Client.CurrentPlayer.FightResultInfos.Add(fightResultInfo);
            GameManager.Instance.FightLogic.SetNextPlayerInfoEvent();
        }

        //自动挑战命运之塔时需要的方法
        /// <summary>
        /// 判断玩家能挑战爬塔boss
        /// </summary>
        public GameErrorCode CheckCanAutoFightWithBoss() {
            var error = this.Operator.CheckCanAutoFightWithDestinyTowerBoss(Game.PlayerLogic.SharedPlayerOperator);
            return error;
        }

        /// <summary>
        /// 自动挑战命运之塔Boss
        /// </summary>
        public IEnumerator CoSendAutoFightWithTowerBossToServer() {
            var retObj = this.StartCoroutine<GameErrorCode>(this.Network.DestinyTower.CoAutoFightWithTowerBoss());
            yield return retObj.ActualCoroutine;

            var ret = retObj.ReturnValue;
            if (ret != GameErrorCode.Success) {
                DebugLog.LogDebug("[DEBUG] CoSendAutoFightWithTowerBossToServer returned {0}.", ret);
            }
            yield return ret;
        }
        internal void SetAutoFightAwardItemsFromServer(AutoFightWithDestinyTowerBossResponse response) {
            // Rebuilt from each response. Rewards go into the inventory here, before any result
            // info is built.
            _autoFightAwardItems.Clear();
            //将所有到的奖品发放给玩家
            foreach (var items in response.Items) {                
                _autoFightAwardItems.Add(items.Key, items.Value);
                foreach (var itemID in items.Value) {
                    Client.CurrentPlayer.ItemInventory.AddItem(itemID, 1, global::Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes.ItemChangeReason.FightGet);
                }
            }

            //根据服务器返回的每一场的战斗结果创建战斗奖励信息，用来显示弹窗
            foreach (var record in response.FightRecords) {
                var fightResultInfo = new FightResultInfo();
                fightResultInfo.FightRecord = record.Value;
                var items = new List<string>();
                // A fight with no entry in Items still gets a result info, with an empty award.
                if (response.Items.TryGetValue(record.Key, out items)) {
                    foreach (var item in items) {
                        if (fightResultInfo.FightAward.AddItems.Items.ContainsKey(item)) {
                            fightResultInfo.FightAward.AddItems.Items[item]++;
                        }
                        else {
                            fightResultInfo.FightAward.AddItems.Items.Add(item, 1);
                        }
                    }
                }
                if (fightResultInfo.FightRecord.EnemyFightPokemonsInfos[0].GroupType == Entity.GroupTypes.DestinyTowerAi) {
                    fightResultInfo.NextFightPlayerName = string.Format(_("命运之塔 第{0}层"), record.Key);
                    // Each won tower fight adds one layer to the player and copies it to
                    // _towerInfo. For example, from layer 5, three wins in order end at layer 8.
                    if (record.Value.Win) _towerInfo.Layer = ++Client.CurrentPlayer.DestinyTowerLayer;
                }
                // One result info is queued per fight record, in the response's enumeration order.
                Client.CurrentPlayer.FightResultInfos.Add(fightResultInfo);
            }
            GameManager.Instance.FightLogic.SetNextPlayerInfoEvent();
        }

        /// <summary>
        /// 是否可以扫荡命运之塔
        /// </summary>
        /// <param name="needBuySweepCount">是否需要购买扫荡次数</param>
        public GameErrorCode CheckCanSweepDestinyTower(out bool needBuySweepCount) {
            // Yields null when no VIP template matches the player's level; the null is passed on
            // to the operator unchanged.
            var VipTemplate = GetVipTemplateByLevel(Client.CurrentPlayer.VipLevel);
            var error = this.Operator.CheckCanSweepDestinyTower(Game.PlayerLogic.SharedPlayerOperator, VipTemplate, GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime(), out needBuySweepCount);
            return error;
        }

        /// <summary>
        /// 根据vip等级获取vip模板
        /// </summary>
        private VipTemplate GetVipTemplateByLevel(byte VipLevel) {
            var vipTemplates =
                TemplateManager.Instance.FindTemplateFromCache<VipTemplate>();
            foreach (var vipTemplate in vipTemplates) {
                if (vipTemplate.Level == VipLevel) {
                    return vipTemplate;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取购买扫荡需要的钻石
        /// </summary>
        public uint GetRealMoneyOfBuySweepCount() {
            // Read from the operator, so it is only available once the operator exists.
            return this.Operator.RealMoneyOfBuySweepCount;
        }

        /// <summary>
        /// 扫荡命运之塔
        /// </summary>
        public IEnumerator CoSweepDestinyTowerToServer(Action<Dictionary<string, TemplateWithCount>> callback) {
            var retObj = this.StartCoroutine<GameErrorCode>(this.Network.DestinyTower.CoSweepDestinyTower());
            yield return retObj.ActualCoroutine;

            var ret = retObj.ReturnValue;
            if (ret != GameErrorCode.Success) {
                DebugLog.LogDebug("[DEBUG] CoSweepDestinyTowerToServer returned {0}.", ret);
            }
            else {
                //客户端主动扣除钻石
                uint error = 0;
                // After the server reports success, the client applies the sweep to its own copy
                // of the player through the operator; the error output is not read.
                this.Operator.SweepDestinyTower(this.Game.PlayerLogic.SharedPlayerOperator, GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime(), out error);
                // The callback gets the award dictionary filled by SetSweepDestinyTowerFromServer.
                callback(this._sweepAwardItems);
            }
            yield return ret;
        }
        internal void SetSweepDestinyTowerFromServer(SweepDestinyTowerResponse response) {
            this._sweepAwardItems.Clear();
            foreach (var items in response.Items) {
                // Each reward entry is stored for the callback and added to the inventory with its
                // full count.
                this._sweepAwardItems.Add(items.Key,items.Value);
                Client.CurrentPlayer.ItemInventory.AddItem(items.Value.TemplateId, items.Value.Count, global::Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes.ItemChangeReason.FightGet);    
            }
            // Raising the count above zero turns off the sweep red tip that
            // GetSweepTowerRedTipState computes.
            Client.CurrentPlayer.DestinyTowerSweepCount++;
        }
    }
}
