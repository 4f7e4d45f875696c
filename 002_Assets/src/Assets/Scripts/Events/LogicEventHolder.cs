/*
 * Acts as one shared relay for game-logic notifications: each public event below has an On method
 * that raises it. Code that changes player, pokemon, fight, friend, mail, payment or account state
 * calls an On method, and subscribed listeners react without referencing the caller. Every raiser
 * checks its event for null, which it is while nobody has subscribed, and only then invokes it
 * with its arguments. Handlers run synchronously on the calling thread in the order they were
 * added, so a raiser returns only after all of them finish. An exception thrown by one handler
 * skips the later handlers and reaches the caller.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Assets.Scripts.Events {
    /// <summary>
    /// Derives from SingletonBase with itself as the type argument and implements two interfaces,
    /// so the same object can be referred to as either interface type.
    /// </summary>
    internal class LogicEventHolder: SingletonBase<LogicEventHolder>, ILogicEventHolder, ILogicEvents {
        /// <summary>
        /// The constructor is private, so no code outside this class can create another instance
        /// with new.
        /// </summary>
        private LogicEventHolder() {
        }

        #region Player

        public event Action PlayerExpChanged;
        public event Action PlayerLevelChanged;
        public event Action PlayerSkillRedTipChanged;
        public event Action ItemInventoryChanged;
        /// <summary>
        /// Listeners receive the affected pokemon's id wrapped in a GuidEventArgs rather than as a
        /// bare Guid.
        /// </summary>
        public event Action<GuidEventArgs> PokemonLevelChanged;
        public event Action PlayerVipLevelChanged;
        public event Action<String> RechargeFinished;
        public event Action<String> VipBoxBuyFinished;
        public event Action NeedMoreRealMoney;
        public event System.Action GameMoneyChanged;
        public event System.Action RealMoneyChanged;
        public event System.Action PlayerAttributeChanged;
        public event Action<PlayerEquipmentPart> PlayerEquipmentChanged;
        public event System.Action GameInitializing;
        public event System.Action PlayerHonorChanged;
        public event System.Action PokemonSkillChanged;
        public event Action<GuidEventArgs> PokemonFightPointChanged;
        public event System.Action<FightShowInfoArgs> PlayerFightRecord;
        public event System.Action<FightChangeEnemyEventArgs> ChangePlayerFightEnemy;
        public event System.Action<FightChangeEnemyEventArgs> SetNextPlayerFightInfo;
        
        public event Action<int> ShowFightQueueInfo;

        public event Action ShowChangeMapTip;

        public event Action ChangePlayerCurrentStage;

        public event Action ApplyFriendChanged;
        public event Action FriendListChanged;

        public event Action MailStateChanged;
        public event Action<StatusChangeArgs> NewStatusChange;
        public event System.Action<GuidEventArgs> PokemonEffortChanged;

        #endregion

        /// <summary>
        /// Handlers receive a delegate rather than data.
        /// </summary>
        public event System.Action<System.Action> ServerResultError;
        public event System.Action<PayParams> RechargeRequested;
        public event Action<String> RechargeSucceed;

        #region InGame Events

        public event System.Action MyGuildNotExistAnymore;
        public event System.Action<int> EnterServer;

        public event System.Action<System.Guid, string> AccountBinded;

        public event System.Action<System.Guid, string, bool> AccountLogined;
        public event System.Action<int, string, int> RealMoneyConsumed;
        public event System.Action<string, int> RealMoneyItemConsumed;
        public event System.Action<string> BossDefeated;
        /// <summary>
        /// Handlers get an event id plus a string-keyed dictionary of values, raised through
        /// OnTalkingDataEvent.
        /// </summary>
        public event Action<string, Dictionary<string, object>> TalkingDataEvent;

        public event System.Action<PlayerEquipment, bool> PlayerEquipmentInventroyChanged;
        public event Action<PlayerEquipmentPart> GotStrongerPlayerEquipment;
        public event Action<PlayerEquipmentPart> LostStrongerPlayerEquipment;

        public event System.Action PlayerFightPointChanged;
        public event Action<PlayerEquipment> PlayerEquipmentBattlePointChanged;
        public event System.Action PokemonInventroyChanged;
        public event System.Action FightPokemonsChanged;

        public event System.Action MaxStageChanged;
        public event System.Action AwardStageChanged;

        public event System.Action<bool> GotSdkChargeResult;
        public event System.Action PlayerTreeRipe;

        #endregion

        #region ILogicEventHolder Members

        /// <summary>
        /// Raising with no subscribers does nothing; the null check is what keeps the call from
        /// throwing a NullReferenceException.
        /// </summary>
        public void OnPlayerExpChanged() {
            if (PlayerExpChanged != null)
                PlayerExpChanged();
        }

        public void OnPlayerLevelChanged() {
            if (PlayerLevelChanged != null)
                PlayerLevelChanged();
        }

        public void OnPlayerSkillRedTipChanged() {
            if (PlayerSkillRedTipChanged != null)
                PlayerSkillRedTipChanged();
        }

        /// <summary>
        /// The success flag is forwarded as given; this class keeps no record of past results, so a
        /// listener that subscribes later never sees an earlier one.
        /// </summary>
        public void OnGotSdkChargeResult(bool success)
        {
            if(GotSdkChargeResult != null)
                GotSdkChargeResult(success);
        }

        public void OnItemInventoryChanged() {
            if (ItemInventoryChanged != null)
                ItemInventoryChanged();
        }

        /// <summary>
        /// A new GuidEventArgs is built from the id only when at least one subscriber exists, so
        /// calls with no listeners allocate nothing.
        /// </summary>
        public void OnPokemonLevelChanged(Guid id) {
            if (PokemonLevelChanged != null)
                PokemonLevelChanged(new GuidEventArgs(id));
        }

        public void OnPlayerVipLevelChanged() {
            if (PlayerVipLevelChanged != null)
                PlayerVipLevelChanged();
        }

        public void OnMyGuildNotExistAnymore() {
            if (MyGuildNotExistAnymore != null)
                MyGuildNotExistAnymore();
        }

        public void OnGameMoneyChanged() {
            if (GameMoneyChanged != null)
                GameMoneyChanged();
        }

        public void OnRealMoneyChanged() {
            if (RealMoneyChanged != null)
                RealMoneyChanged();
        }

        public void OnPlayerAttributeChanged() {
            if (PlayerAttributeChanged != null)
                PlayerAttributeChanged();
        }

        public void OnPlayerEquipmentChanged(PlayerEquipmentPart part) {
            if (PlayerEquipmentChanged != null)
                PlayerEquipmentChanged(part);
        }

        public void OnGameInitializing() {
            if (GameInitializing != null)
                GameInitializing();
        }

        public void OnPlayerHonorChanged() {
            if(PlayerHonorChanged != null)
                PlayerHonorChanged();
        }

        public void OnPokemonSkillChanged()
        {
            if(PokemonSkillChanged != null)
                PokemonSkillChanged();
        }

        /// <summary>
        /// Like OnPokemonLevelChanged, wraps the id in a fresh GuidEventArgs on each raise, so
        /// every raise hands its handlers a new args object.
        /// </summary>
        public void OnPokemonFightPointChanged(Guid pokemonId)
        {
            if(PokemonFightPointChanged != null)
                PokemonFightPointChanged(new GuidEventArgs(pokemonId));
        }
        
        public void OnPokemonEffortChanged(System.Guid pokemonId)
        {
            if(PokemonEffortChanged != null)
                PokemonEffortChanged(new GuidEventArgs(pokemonId));
        }

        /// <summary>
        /// The caller's FightShowInfoArgs object is passed through unchanged, so the caller and all
        /// handlers share that one instance.
        /// </summary>
        public void OnPlayerFightRecord(FightShowInfoArgs info)
        {
            if(PlayerFightRecord != null)
                PlayerFightRecord(info);
        }

        public void OnChangePlayerFightEnemy(FightChangeEnemyEventArgs info)
        {
            if(ChangePlayerFightEnemy != null)
                ChangePlayerFightEnemy(info);
        }

        /// <summary>
        /// Raises SetNextPlayerFightInfo, which is a separate event from ChangePlayerFightEnemy
        /// even though both carry FightChangeEnemyEventArgs; a listener attached to one is not
        /// notified by the other.
        /// </summary>
        public void OnSetNextPlayerFightInfo(FightChangeEnemyEventArgs info)
        {
            if(SetNextPlayerFightInfo != null)
                SetNextPlayerFightInfo(info);
        }

        /// <summary>
        /// The count is forwarded as given with no range check here, so zero or negative values
        /// reach handlers unchanged.
        /// </summary>
        public void OnShowFightQueueInfo(int count)
        {
            if(ShowFightQueueInfo != null)
                ShowFightQueueInfo(count);
        }

        public void OnShowChangeMapTip()
        {
            if (ShowChangeMapTip!= null)
                ShowChangeMapTip();
        }

        public void OnChangePlayerCurrentStage()
        {
            if(ChangePlayerCurrentStage != null)
                ChangePlayerCurrentStage();
        }

        /// <summary>
        /// The method name ends in Change while the event it raises is MaxStageChanged, so
        /// searching for subscribers needs the event name, not the method name.
        /// </summary>
        public void OnMaxStageChange()
        {
            if(MaxStageChanged != null)
                MaxStageChanged();
        }

        /// <summary>
        /// Same naming split as OnMaxStageChange: this raises AwardStageChanged.
        /// </summary>
        public void OnAwardStageChange()
        {
            if(AwardStageChanged != null)
                AwardStageChanged();
        }
        
        public void OnApplyFriendChanged()
        {
            if (ApplyFriendChanged != null)
                ApplyFriendChanged();
        }
        
        public void OnFriendListChanged()
        {
            if (FriendListChanged != null)
                FriendListChanged();
        }

        public void OnMailStateChanged()
        {
            if (MailStateChanged != null)
                MailStateChanged();
        }

        /// <summary>
        /// The StatusChangeArgs instance is forwarded as is; a null argument is not rejected here
        /// and reaches handlers as null.
        /// </summary>
        public void OnNewStatusChange(StatusChangeArgs newStatus)
        {
            if (NewStatusChange != null)
                NewStatusChange(newStatus);
        }

        /// <summary>
        /// Uses an early return instead of the guarded call used elsewhere, with the same effect:
        /// nothing happens when no handler is attached.
        /// </summary>
        public void OnPlayerTreeRipe() {
            if(PlayerTreeRipe == null)
                return;
            PlayerTreeRipe();
        }
        #endregion

        #region ILogicEvents Members

        /// <summary>
        /// The raiser passes the delegate on untouched and never calls it itself, so whether and
        /// when it runs is decided entirely by the handlers.
        /// </summary>
        public void OnServerResultError(System.Action action) {
            if(ServerResultError != null)
                ServerResultError(action);
        }

        public void OnEnterServer(int serverId) {
            if(EnterServer != null)
                EnterServer(serverId);
        }

        public void OnRechargeFinished(string productId) {
            if (RechargeFinished != null)
                RechargeFinished(productId);
        }

        public void OnVipBoxBuyFinished(String vipBoxId)
        {
            if (VipBoxBuyFinished != null)
                VipBoxBuyFinished(vipBoxId);
        }

        public void OnNeedMoreRealMoney() {
            if( NeedMoreRealMoney != null )
                NeedMoreRealMoney();
        }

        public void OnAccountBinded(Guid userId, string userName) {
            if( AccountBinded != null )
                AccountBinded(userId, userName);
        }

        /// <summary>
        /// All three values are forwarded in order; any meaning of isGuest is left to the handlers.
        /// </summary>
        public void OnAccountLogined(Guid userId, string userName, bool isGuest) {
            if( AccountLogined != null )
                AccountLogined(userId, userName, isGuest);
        }

        /// <summary>
        /// The dictionary is handed to handlers as the same reference the caller passed, so a
        /// handler that changes it changes the caller's data too, and a null dictionary is passed
        /// through without a check.
        /// </summary>
        public void OnTalkingDataEvent(string eventId, Dictionary<string, object> eventData) {
            if( TalkingDataEvent != null )
                TalkingDataEvent(eventId, eventData);
        }

        /// <summary>
        /// The arguments reach handlers positionally as delta, reason and count; both ints share a
        /// type, so swapping them at a call site still compiles.
        /// </summary>
        public void OnRealMoneyConsumed(int delta, string reason, int count)
        {
            if (RealMoneyConsumed != null)
                RealMoneyConsumed(delta, reason, count);
        }

        public void OnRealMoneyItemConsumed(string itemId, int count) {
            if( RealMoneyItemConsumed != null )
                RealMoneyItemConsumed(itemId, count);
        }
            
        public void OnBossDefeated(string stageId) {
            if (BossDefeated != null)
                BossDefeated(stageId);
        }

        /// <summary>
        /// The bool is passed through without interpretation, so caller and handlers must agree on
        /// what true and false mean.
        /// </summary>
        public void OnPlayerEquipmentInventroyChanged(PlayerEquipment equipment, bool addOrDelete) {
            if (PlayerEquipmentInventroyChanged != null)
                PlayerEquipmentInventroyChanged(equipment, addOrDelete);
        }

        public void OnGotStrongerPlayerEquipment(PlayerEquipmentPart part) {
            if( GotStrongerPlayerEquipment != null)
                GotStrongerPlayerEquipment(part);
        }

        public void OnLostStrongerPlayerEquipment(PlayerEquipmentPart part) {
            if( LostStrongerPlayerEquipment != null)
                LostStrongerPlayerEquipment(part);
        }

        public void OnPlayerFightPointChanged() {
            if( PlayerFightPointChanged != null)
                PlayerFightPointChanged();
        }

        public void OnPlayerEquipmentBattlePointChanged(PlayerEquipment equipment) {
            if( PlayerEquipmentBattlePointChanged != null)
                PlayerEquipmentBattlePointChanged(equipment);
        }

        public void OnPokemonInventroyChanged() {
            if( PokemonInventroyChanged != null)
                PokemonInventroyChanged();
        }

        public void OnFightPokemonsChanged() {
            if( FightPokemonsChanged != null)
                FightPokemonsChanged();
        }

        /// <summary>
        /// The PayParams object is forwarded as given; this method neither validates it nor waits
        /// for any payment result.
        /// </summary>
        public void OnRechargeRequested(PayParams param)
        {
            if(RechargeRequested != null)
                RechargeRequested(param);
        }

        /// <summary>
        /// Raises RechargeSucceed, a separate event from RechargeFinished; each passes only its own
        /// string argument through.
        /// </summary>
        public void OnRechargeSucceed(string orderId) {
            if(RechargeSucceed != null)
                RechargeSucceed(orderId);
        }

        #endregion
    }
}
