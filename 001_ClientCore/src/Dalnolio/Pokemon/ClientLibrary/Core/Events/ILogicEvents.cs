/*
 * Subscribing side of the game-logic events: each event here pairs with an On method of
 * ILogicEventHolder. All are Action delegates, so handlers receive only the payload and no sender.
 * The payload follows the holder's parameters, with a Guid wrapped in GuidEventArgs where the
 * holder takes a bare Guid.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    /// <summary>
    /// 游戏逻辑事件：界面和逻辑在这里订阅（由 ILogicEventHolder 发出）。
    /// </summary>
    public interface ILogicEvents {
        #region Player

        event Action PlayerExpChanged;

        event Action PlayerLevelChanged;

        event Action PlayerSkillRedTipChanged;

        event Action ItemInventoryChanged;

        event Action<GuidEventArgs> PokemonLevelChanged;

        event Action PlayerVipLevelChanged;

        /// <summary>
        /// RechargeFinished and VipBoxBuyFinished carry the product id and the VIP box id passed to
        /// their holder methods.
        /// </summary>
        event Action<string> RechargeFinished;

        event Action<string> VipBoxBuyFinished;

        event Action NeedMoreRealMoney;

        event Action GameMoneyChanged;

        event Action RealMoneyChanged;

        event Action PlayerAttributeChanged;

        event Action<PlayerEquipmentPart> PlayerEquipmentChanged;

        event Action GameInitializing;

        event Action PlayerHonorChanged;

        event Action PokemonSkillChanged;

        event Action<GuidEventArgs> PokemonFightPointChanged;

        event Action<FightShowInfoArgs> PlayerFightRecord;

        event Action<FightChangeEnemyEventArgs> ChangePlayerFightEnemy;

        event Action<FightChangeEnemyEventArgs> SetNextPlayerFightInfo;

        /// <summary>
        /// The int is the queue count passed to OnShowFightQueueInfo.
        /// </summary>
        event Action<int> ShowFightQueueInfo;

        event Action ShowChangeMapTip;

        event Action ChangePlayerCurrentStage;

        event Action ApplyFriendChanged;

        event Action FriendListChanged;

        event Action MailStateChanged;

        event Action<StatusChangeArgs> NewStatusChange;

        event Action<GuidEventArgs> PokemonEffortChanged;

        #endregion

        /// <summary>
        /// Handlers receive the Action given to OnServerResultError rather than any error details.
        /// </summary>
        event Action<Action> ServerResultError;

        event Action<PayParams> RechargeRequested;

        event Action<string> RechargeSucceed;

        #region InGame Events

        event Action MyGuildNotExistAnymore;

        event Action<int> EnterServer;

        event Action<Guid, string> AccountBinded;

        /// <summary>
        /// The arguments are the user id, the user name and the isGuest flag, in the holder's
        /// order.
        /// </summary>
        event Action<Guid, string, bool> AccountLogined;

        /// <summary>
        /// The arguments are delta, reason and count; count is 1 when the caller relies on the
        /// holder's default.
        /// </summary>
        event Action<int, string, int> RealMoneyConsumed;

        event Action<string, int> RealMoneyItemConsumed;

        event Action<string> BossDefeated;

        event Action<string, Dictionary<string, object>> TalkingDataEvent;

        event Action<PlayerEquipment, bool> PlayerEquipmentInventroyChanged;

        event Action<PlayerEquipmentPart> GotStrongerPlayerEquipment;

        event Action<PlayerEquipmentPart> LostStrongerPlayerEquipment;

        event Action PlayerFightPointChanged;

        event Action<PlayerEquipment> PlayerEquipmentBattlePointChanged;

        /// <summary>
        /// PokemonInventory triggers this through OnPokemonInventroyChanged after each add and each
        /// successful delete.
        /// </summary>
        event Action PokemonInventroyChanged;

        event Action FightPokemonsChanged;

        event Action MaxStageChanged;

        event Action AwardStageChanged;

        /// <summary>
        /// The bool is the success flag passed to OnGotSdkChargeResult.
        /// </summary>
        event Action<bool> GotSdkChargeResult;

        event Action PlayerTreeRipe;

        #endregion
    }
}
