/*
 * Sending side of the game-logic events: each On method announces one change, and the matching
 * event in ILogicEvents is what subscribers attach to. PokemonInventory, for example, calls
 * OnPokemonInventroyChanged after adding or removing a pokemon. Several methods take raw values
 * where the matching event carries a wrapper, such as a bare Guid here against GuidEventArgs
 * there.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    /// <summary>
    /// 游戏逻辑事件的发送者：实体和逻辑通过它发出事件（由 ILogicEvents 的订阅者接收）。
    /// </summary>
    public interface ILogicEventHolder {
        #region Player

        void OnPlayerExpChanged();

        void OnPlayerLevelChanged();

        void OnPlayerSkillRedTipChanged();

        void OnGotSdkChargeResult(bool success);

        void OnItemInventoryChanged();

        /// <summary>
        /// Takes a bare Guid, while PokemonLevelChanged delivers GuidEventArgs.
        /// </summary>
        void OnPokemonLevelChanged(Guid id);

        void OnPlayerVipLevelChanged();

        void OnMyGuildNotExistAnymore();

        void OnGameMoneyChanged();

        void OnRealMoneyChanged();

        void OnPlayerAttributeChanged();

        void OnPlayerEquipmentChanged(PlayerEquipmentPart part);

        void OnGameInitializing();

        void OnPlayerHonorChanged();

        void OnPokemonSkillChanged();

        void OnPokemonFightPointChanged(Guid pokemonId);

        void OnPokemonEffortChanged(Guid pokemonId);

        void OnPlayerFightRecord(FightShowInfoArgs info);

        void OnChangePlayerFightEnemy(FightChangeEnemyEventArgs info);

        void OnSetNextPlayerFightInfo(FightChangeEnemyEventArgs info);

        void OnShowFightQueueInfo(int count);

        void OnShowChangeMapTip();

        void OnChangePlayerCurrentStage();

        /// <summary>
        /// Named OnMaxStageChange while its event is MaxStageChanged; OnAwardStageChange pairs with
        /// AwardStageChanged in the same way.
        /// </summary>
        void OnMaxStageChange();

        void OnAwardStageChange();

        void OnApplyFriendChanged();

        void OnFriendListChanged();

        void OnMailStateChanged();

        void OnNewStatusChange(StatusChangeArgs newStatus);

        void OnPlayerTreeRipe();

        #endregion

        #region InGame

        /// <summary>
        /// The Action reaches ServerResultError subscribers as its payload.
        /// </summary>
        void OnServerResultError(Action action);

        void OnEnterServer(int serverId);

        void OnRechargeFinished(string productId);

        void OnVipBoxBuyFinished(string vipBoxId);

        void OnNeedMoreRealMoney();

        void OnAccountBinded(Guid userId, string userName);

        /// <summary>
        /// isGuest reaches AccountLogined subscribers as the third argument.
        /// </summary>
        void OnAccountLogined(Guid userId, string userName, bool isGuest);

        void OnTalkingDataEvent(string eventId, Dictionary<string, object> eventData);

        /// <summary>
        /// 消耗了真实货币（count: 购买的份数，一次消耗为一份）
        /// </summary>
        void OnRealMoneyConsumed(int delta, string reason, int count = 1);

        /// <summary>
        /// Takes an item id and a count instead of a money delta.
        /// </summary>
        void OnRealMoneyItemConsumed(string itemId, int count);

        void OnBossDefeated(string stageId);

        /// <summary>
        /// addOrDelete is one flag covering both directions; the matching event carries the same
        /// pair of PlayerEquipment and bool.
        /// </summary>
        void OnPlayerEquipmentInventroyChanged(PlayerEquipment equipment, bool addOrDelete);

        void OnGotStrongerPlayerEquipment(PlayerEquipmentPart part);

        void OnLostStrongerPlayerEquipment(PlayerEquipmentPart part);

        void OnPlayerFightPointChanged();

        void OnPlayerEquipmentBattlePointChanged(PlayerEquipment equipment);

        /// <summary>
        /// PokemonInventory calls this after each add and after each delete that removes an entry.
        /// </summary>
        void OnPokemonInventroyChanged();

        void OnFightPokemonsChanged();

        void OnRechargeRequested(PayParams param);

        void OnRechargeSucceed(string orderId);

        #endregion
    }
}
