/*
 * Server-wide tuning values: time bounds, level caps, chat and mail limits, and friend, gacha,
 * equipment, arena, tower and guild settings, plus level gates for features. Every member is a
 * plain get/set property, so implementations decide where the values come from.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface ICoreSettingEntity : IEntity
    {
        DateTime DefaultMinTime { get; set; }
        DateTime DefaultMaxTime { get; set; }
        /// <summary>
        /// Level caps here are bytes, so no limit can exceed 255; MaxLevel shares its range with
        /// the byte Level of IBasePlayerEntity.
        /// </summary>
        byte MaxLevel { get; set; }
        byte PlayerTitleMaxLength { get; set; }
        /// <summary>
        /// SendMessageCD is a double while RequestChatMessageInterval is a byte, so the two chat
        /// timing values accept different ranges and precisions.
        /// </summary>
        double SendMessageCD { get; set; }
        byte RequestChatMessageInterval { get; set; }
        int MaxMessageCharacterCount { get; set; }
        int MaxGuildMessageCount { get; set; }
        int MaxWorldMessageCount { get; set; }
        int MaxPeerMessageCount { get; set; }
        int MaxAnnouncementCount { get; set; }
        int MaxOperationInterval { get; set; }
        int MaxMailCount { get; set; }
        /// <summary>
        /// The three mail retention values are ints and are kept separately for mail with
        /// attachments, unread mail and read mail.
        /// </summary>
        int HasAttachmentMailRemainDays { get; set; }
        int UnreadMailRemainDays { get; set; }
        int HasReadMailRemainDays { get; set; }
        byte ActiveFriendSystemLevel { get; set; }
        byte MaxApplyFriendCount { get; set; }
        int ApplyFriendRemainDays { get; set; }
        int RandomRecommandCount { get; set; }
        byte RecommandFriendLevelOffset { get; set; }
        byte MaxRecommandFriendCount { get; set; }
        /// <summary>
        /// MaxStealTreeCount and MaxBeStolenTreeCount are bytes like
        /// IBaseTreeEntity.TodayStealCount, so daily steal counters and their caps share the 0 to
        /// 255 range.
        /// </summary>
        byte MaxStealTreeCount { get; set; }
        byte MaxBeStolenTreeCount { get; set; }
        int MaxBlacklistCount { get; set; }
        uint MaxEffortAttribute { get; set; }
        /// <summary>
        /// Gacha is configured by item template ids as strings, the same key type that
        /// IItemInventoryEntity uses for its Items dictionary.
        /// </summary>
        string NormalGachaItemTemplateId { get; set; }
        string RareGachaItemTemplateId { get; set; }
        int FreeRareGachaWaitSeconds { get; set; }
        byte RarityUpEquipmentLevelCondition { get; set; }
        byte MaxEnhanceEquipmentLevel { get; set; }
        byte MaxEquipmentRarity { get; set; }
        byte CopperHammerPrice { get; set; }
        byte SilverHammerPrice { get; set; }
        byte GoldenHammerPrice { get; set; }
        uint GameMoneyForRefreshEffort { get; set; }
        uint RealMoneyForRefreshEffort { get; set; }
        uint MaxOutLineTimeInSecond { get; set; }
        uint GalleryCount { get; set; }
        string MaleGenerateItem { get; set; }
        int AskPokemonsInGenerateRoomCount { get; set; }
        byte TalentLimitedLevel { get; set; }
        byte RestTimeInHours { get; set; }
        byte WonderTradeConsumePokemonCount { get; set; }
        byte ArenaOpenConditionLevel { get; set; }
        /// <summary>
        /// MaxFreeFightWithPlayerCount and BuyFightCountCost share the byte type of the
        /// FightCountOfToday and BuyFightCountOfToday counters on IArenaEntity.
        /// </summary>
        byte MaxFreeFightWithPlayerCount { get; set; }
        uint ManualRefreshShopCost { get; set; }
        /// <summary>
        /// RefreshArenaShopHours is a list, so the arena shop can have any number of refresh hours,
        /// each of them a byte.
        /// </summary>
        List<byte> RefreshArenaShopHours { get; set; }
        byte ArenaRankSettlingClock { get; set; }
        byte BuyFightCountCost { get; set; }
        byte OpenDestinyTowerLevel { get; set; }
        byte DestinyTowerCD { get; set; }
        /// <summary>
        /// Has the same byte type as IBasePlayerEntity.VipLevel.
        /// </summary>
        byte VipLevelConditionOfAutoFightWithDestinyTowerBoss { get; set; }
        byte MaxDestinyTowerLayer { get; set; }
        byte FreeFightWithBossCount { get; set; }
        uint RealMoneyForBuyFightWithBoss { get; set; }
        byte RefreshPokemonEffectLevelLimited { get; set; }
        byte GenerateLevelLimited { get; set; }
        byte MaxContinuousLoginCount { get; set; }
        string ServerId { get; set; }
        string MapServer { get; set; }
        string LevelUpEquipmentConsumeMaterialTemplateId { get; set; }
        /// <summary>
        /// The level-limit bytes that follow share the 0 to 255 range of IBasePlayerEntity.Level.
        /// </summary>
        byte JoinGuildLevelLimited { get; set; }
        uint CreateGuildConsume { get; set; }
        byte GachaLevelLimited { get; set; }
        byte WorldChatLevelLimited { get; set; }
        byte ServerChatLevelLimited { get; set; }
        byte GuildChatLevelLimited { get; set; }
        byte PeerChatLevelLimited { get; set; }
        byte WonderTradeLevelLimited { get; set; }
        byte OpenShopLevelLimited { get; set; }
        byte PokemonEvolveLevelLimited { get; set; }
        byte QuickFightLevelLimited { get; set; }
        int StartTime { get; set; }
        int EndTime { get; set; }
        int StartTimeSpanInMinitues { get; set; }
        uint GroupMemberFightPointLimited { get; set; }
        uint GroupBuyLifeConsumeRealMoney { get; set; }
        byte TurnInseonds { get; set; }
        byte RevivalTurnCount { get; set; }
        byte ResetPvpTimeConsumeRealMoney { get; set; }
        byte RevengeConsumeRealMoney { get; set; }
        byte GroupCompetitionLevelLimited { get; set; }
        byte MaxStageNum { get; set; }
        byte SweepDestinyTowerLayerLimit { get; set; }
    }
}
