/*
 * Holds game-wide settings as one mutable object behind ICoreSettingEntity, so callers read
 * limits, prices, level gates and timing values through its properties. Every property except
 * IsClientEntity is a plain get/set pair over its own private field, with no validation,
 * conversion or side effect, so each value is stored exactly as assigned. The constructor's only
 * work is to give RefreshArenaShopHours an empty list. Unset fields keep their type defaults: zero
 * for numbers, null for strings and DateTime.MinValue for the two dates.
 */
using System;
using System.Collections.Generic;


namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
	/// <summary>
	/// The class has no locking of its own. Nothing is copied on read, so a value set through one
	/// reference is seen by every holder of the same instance.
	/// </summary>
	public class CoreSettingEntity : ICoreSettingEntity
	{
		private DateTime _DefaultMinTime;
		private DateTime _DefaultMaxTime;
		private bool _IsClientEntity;
		/// <summary>
		/// A byte caps the stored value at 255, so a larger setting cannot be represented.
		/// Assigning a wider integer needs an explicit cast, which wraps in an unchecked context:
		/// (byte)300 gives 44.
		/// </summary>
		private byte _MaxLevel;
		private byte _PlayerTitleMaxLength;
		/// <summary>
		/// This is the only floating-point setting, so it can hold fractional values such as 1.5
		/// where the other counters are whole numbers.
		/// </summary>
		private double _SendMessageCD;
		private byte _RequestChatMessageInterval;
		/// <summary>
		/// The int counters can be negative. No setter rejects negatives, so a limit of -1 is
		/// stored as given, and any check against it is left to the code that reads it.
		/// </summary>
		private int _MaxMessageCharacterCount;
		private int _MaxGuildMessageCount;
		private int _MaxWorldMessageCount;
		private int _MaxPeerMessageCount;
		private int _MaxAnnouncementCount;
		private int _MaxOperationInterval;
		private int _MaxMailCount;
		private int _HasAttachmentMailRemainDays;
		private int _UnreadMailRemainDays;
		private int _HasReadMailRemainDays;
		private byte _ActiveFriendSystemLevel;
		private byte _MaxApplyFriendCount;
		private int _ApplyFriendRemainDays;
		private int _RandomRecommandCount;
		private byte _RecommandFriendLevelOffset;
		private byte _MaxRecommandFriendCount;
		private byte _MaxStealTreeCount;
		private byte _MaxBeStolenTreeCount;
		private int _MaxBlacklistCount;
		/// <summary>
		/// Template-id strings stay null until assigned. An empty string is stored unchanged like
		/// any other value.
		/// </summary>
		private string _NormalGachaItemTemplateId;
		private string _RareGachaItemTemplateId;
		private int _FreeRareGachaWaitSeconds;
		/// <summary>
		/// uint values run from 0 to 4,294,967,295 and cannot go negative. In an unchecked context,
		/// a uint holding 5 minus 6 wraps to 4,294,967,295 rather than becoming -1.
		/// </summary>
		private uint _MaxEffortAttribute;
		private byte _RarityUpEquipmentLevelCondition;
		private byte _MaxEnhanceEquipmentLevel;
		private byte _MaxEquipmentRarity;
		private byte _CopperHammerPrice;
		private byte _SilverHammerPrice;
		private byte _GoldenHammerPrice;
		private uint _GameMoneyForRefreshEffort;
		private uint _RealMoneyForRefreshEffort;
		private uint _MaxOutLineTimeInSecond;
		private uint _GalleryCount;
		private string _MaleGenerateItem;
		private int _AskPokemonsInGenerateRoomCount;
		private byte _TalentLimitedLevel;
		private byte _RestTimeInHours;
		private byte _WonderTradeConsumePokemonCount;
		private byte _ArenaOpenConditionLevel;
		private byte _MaxFreeFightWithPlayerCount;
		private byte _ArenaRankSettlingClock;
		private byte _BuyFightCountCost;
		private uint _ManualRefreshShopCost;
		/// <summary>
		/// This is the one reference-type field among the value fields. The getter hands out this
		/// same list, so adding to or removing from it changes the entity's own settings.
		/// </summary>
		private List<byte> _RefreshArenaShopHours;
		private byte _OpenDestinyTowerLevel;
		private byte _DestinyTowerCD;
		private byte _VipLevelConditionOfAutoFightWithDestinyTowerBoss;
		private byte _MaxDestinyTowerLayer;
		private byte _SweepDestinyTowerLayerLimit;
		private byte _FreeFightWithBossCount;
		private uint _RealMoneyForBuyFightWithBoss;
		private byte _RefreshPokemonEffectLevelLimited;
		private byte _GenerateLevelLimited;
		private byte _MaxContinuousLoginCount;
		private string _ServerId;
		private string _MapServer;
		private string _LevelUpEquipmentConsumeMaterialTemplateId;
		private byte _JoinGuildLevelLimited;
		private uint _CreateGuildConsume;
		private byte _GachaLevelLimited;
		private byte _WorldChatLevelLimited;
		private byte _ServerChatLevelLimited;
		private byte _GuildChatLevelLimited;
		private byte _PeerChatLevelLimited;
		private byte _WonderTradeLevelLimited;
		private byte _OpenShopLevelLimited;
		private byte _PokemonEvolveLevelLimited;
		private byte _QuickFightLevelLimited;
		/// <summary>
		/// StartTime and EndTime are plain ints with no relation enforced between them, so an
		/// EndTime smaller than StartTime is stored without complaint.
		/// </summary>
		private int _StartTime;
		private int _EndTime;
		private int _StartTimeSpanInMinitues;
		private uint _GroupMemberFightPointLimited;
		private uint _GroupBuyLifeConsumeRealMoney;
		private byte _TurnInseonds;
		private byte _RevivalTurnCount;
		private byte _ResetPvpTimeConsumeRealMoney;
		private byte _RevengeConsumeRealMoney;
		private byte _GroupCompetitionLevelLimited;
		private byte _MaxStageNum;

		/// <summary>
		/// The constructor only gives RefreshArenaShopHours an empty list, so a freshly built
		/// entity can take Add calls or be enumerated without a null check.
		/// </summary>
		public CoreSettingEntity()
		{
			// This goes through the property setter rather than the field. Both paths end up
			// storing the same new list in _RefreshArenaShopHours.
			RefreshArenaShopHours = new List<byte>();
		}

		/// <summary>
		/// Until set, both dates hold DateTime.MinValue, the default for DateTime. Nothing here
		/// requires DefaultMinTime to come before DefaultMaxTime.
		/// </summary>
		public DateTime DefaultMinTime { get { return _DefaultMinTime; } set { _DefaultMinTime = value; } }
		public DateTime DefaultMaxTime { get { return _DefaultMaxTime; } set { _DefaultMaxTime = value; } }

		/// <summary>
		/// This property has a getter only, so callers cannot change the flag. No member of this
		/// class writes _IsClientEntity, so it keeps its default and returns false for every
		/// instance.
		/// </summary>
		public bool IsClientEntity { get { return _IsClientEntity; } }

		/// <summary>
		/// Because the type is byte, a maximum level above 255 cannot be configured here.
		/// </summary>
		public byte MaxLevel { get { return _MaxLevel; } set { _MaxLevel = value; } }

		public byte PlayerTitleMaxLength { get { return _PlayerTitleMaxLength; } set { _PlayerTitleMaxLength = value; } }

		public double SendMessageCD { get { return _SendMessageCD; } set { _SendMessageCD = value; } }

		public byte RequestChatMessageInterval { get { return _RequestChatMessageInterval; } set { _RequestChatMessageInterval = value; } }

		public int MaxMessageCharacterCount { get { return _MaxMessageCharacterCount; } set { _MaxMessageCharacterCount = value; } }

		public int MaxGuildMessageCount { get { return _MaxGuildMessageCount; } set { _MaxGuildMessageCount = value; } }

		public int MaxWorldMessageCount { get { return _MaxWorldMessageCount; } set { _MaxWorldMessageCount = value; } }

		public int MaxPeerMessageCount { get { return _MaxPeerMessageCount; } set { _MaxPeerMessageCount = value; } }

		public int MaxAnnouncementCount { get { return _MaxAnnouncementCount; } set { _MaxAnnouncementCount = value; } }

		public int MaxOperationInterval { get { return _MaxOperationInterval; } set { _MaxOperationInterval = value; } }

		public int MaxMailCount { get { return _MaxMailCount; } set { _MaxMailCount = value; } }

		/// <summary>
		/// The three mail-retention day counts are ints, so zero or negative values are accepted
		/// and stored as given.
		/// </summary>
		public int HasAttachmentMailRemainDays { get { return _HasAttachmentMailRemainDays; } set { _HasAttachmentMailRemainDays = value; } }

		public int UnreadMailRemainDays { get { return _UnreadMailRemainDays; } set { _UnreadMailRemainDays = value; } }

		public int HasReadMailRemainDays { get { return _HasReadMailRemainDays; } set { _HasReadMailRemainDays = value; } }

		/// <summary>
		/// Level thresholds such as this one are bytes, the same type as MaxLevel, so they share
		/// its 0 to 255 range.
		/// </summary>
		public byte ActiveFriendSystemLevel { get { return _ActiveFriendSystemLevel; } set { _ActiveFriendSystemLevel = value; } }
		public byte MaxApplyFriendCount { get { return _MaxApplyFriendCount; } set { _MaxApplyFriendCount = value; } }

		public int ApplyFriendRemainDays { get { return _ApplyFriendRemainDays; } set { _ApplyFriendRemainDays = value; } }

		public int RandomRecommandCount { get { return _RandomRecommandCount; } set { _RandomRecommandCount = value; } }

		public byte RecommandFriendLevelOffset { get { return _RecommandFriendLevelOffset; } set { _RecommandFriendLevelOffset = value; } }
		public byte MaxRecommandFriendCount { get { return _MaxRecommandFriendCount; } set { _MaxRecommandFriendCount = value; } }

		public byte MaxStealTreeCount { get { return _MaxStealTreeCount; } set { _MaxStealTreeCount = value; } }

		public byte MaxBeStolenTreeCount { get { return _MaxBeStolenTreeCount; } set { _MaxBeStolenTreeCount = value; } }

		public int MaxBlacklistCount { get { return _MaxBlacklistCount; } set { _MaxBlacklistCount = value; } }

		/// <summary>
		/// The normal and rare gacha ids are independent strings, and nothing in the class stops
		/// them from being equal or null.
		/// </summary>
		public string NormalGachaItemTemplateId { get { return _NormalGachaItemTemplateId; } set { _NormalGachaItemTemplateId = value; } }

		public string RareGachaItemTemplateId { get { return _RareGachaItemTemplateId; } set { _RareGachaItemTemplateId = value; } }

		public int FreeRareGachaWaitSeconds { get { return _FreeRareGachaWaitSeconds; } set { _FreeRareGachaWaitSeconds = value; } }

		public uint MaxEffortAttribute { get { return _MaxEffortAttribute; } set { _MaxEffortAttribute = value; } }
		public byte RarityUpEquipmentLevelCondition { get { return _RarityUpEquipmentLevelCondition; } set { _RarityUpEquipmentLevelCondition = value; } }

		public byte MaxEnhanceEquipmentLevel { get { return _MaxEnhanceEquipmentLevel; } set { _MaxEnhanceEquipmentLevel = value; } }

		public byte MaxEquipmentRarity { get { return _MaxEquipmentRarity; } set { _MaxEquipmentRarity = value; } }

		/// <summary>
		/// The three hammer prices are bytes, so each one tops out at 255.
		/// </summary>
		public byte CopperHammerPrice { get { return _CopperHammerPrice; } set { _CopperHammerPrice = value; } }
		public byte SilverHammerPrice { get { return _SilverHammerPrice; } set { _SilverHammerPrice = value; } }
		public byte GoldenHammerPrice { get { return _GoldenHammerPrice; } set { _GoldenHammerPrice = value; } }

		public uint GameMoneyForRefreshEffort { get { return _GameMoneyForRefreshEffort; } set { _GameMoneyForRefreshEffort = value; } }

		public uint RealMoneyForRefreshEffort { get { return _RealMoneyForRefreshEffort; } set { _RealMoneyForRefreshEffort = value; } }

		/// <summary>
		/// Stored as a uint, so a value of 0 is possible but a negative duration is not.
		/// </summary>
		public uint MaxOutLineTimeInSecond { get { return _MaxOutLineTimeInSecond; } set { _MaxOutLineTimeInSecond = value; } }

		public uint GalleryCount { get { return _GalleryCount; } set { _GalleryCount = value; } }

		public string MaleGenerateItem { get { return _MaleGenerateItem; } set { _MaleGenerateItem = value; } }

		public int AskPokemonsInGenerateRoomCount { get { return _AskPokemonsInGenerateRoomCount; } set { _AskPokemonsInGenerateRoomCount = value; } }

		public byte TalentLimitedLevel { get { return _TalentLimitedLevel; } set { _TalentLimitedLevel = value; } }

		public byte RestTimeInHours { get { return _RestTimeInHours; } set { _RestTimeInHours = value; } }

		public byte WonderTradeConsumePokemonCount { get { return _WonderTradeConsumePokemonCount; } set { _WonderTradeConsumePokemonCount = value; } }

		public byte ArenaOpenConditionLevel { get { return _ArenaOpenConditionLevel; } set { _ArenaOpenConditionLevel = value; } }

		public byte MaxFreeFightWithPlayerCount { get { return _MaxFreeFightWithPlayerCount; } set { _MaxFreeFightWithPlayerCount = value; } }

		public byte ArenaRankSettlingClock { get { return _ArenaRankSettlingClock; } set { _ArenaRankSettlingClock = value; } }

		public byte BuyFightCountCost { get { return _BuyFightCountCost; } set { _BuyFightCountCost = value; } }

		public uint ManualRefreshShopCost { get { return _ManualRefreshShopCost; } set { _ManualRefreshShopCost = value; } }

		/// <summary>
		/// The setter keeps whatever reference it is given, including null, which replaces the
		/// constructor's empty list. A caller that keeps the list it assigned goes on sharing that
		/// list with the entity.
		/// </summary>
		public List<byte> RefreshArenaShopHours { get { return _RefreshArenaShopHours; } set { _RefreshArenaShopHours = value; } }

		public byte OpenDestinyTowerLevel { get { return _OpenDestinyTowerLevel; } set { _OpenDestinyTowerLevel = value; } }
		public byte DestinyTowerCD { get { return _DestinyTowerCD; } set { _DestinyTowerCD = value; } }

		public byte VipLevelConditionOfAutoFightWithDestinyTowerBoss { get { return _VipLevelConditionOfAutoFightWithDestinyTowerBoss; } set { _VipLevelConditionOfAutoFightWithDestinyTowerBoss = value; } }

		public byte MaxDestinyTowerLayer { get { return _MaxDestinyTowerLayer; } set { _MaxDestinyTowerLayer = value; } }

		public byte SweepDestinyTowerLayerLimit { get { return _SweepDestinyTowerLayerLimit; } set { _SweepDestinyTowerLayerLimit = value; } }

		public byte FreeFightWithBossCount { get { return _FreeFightWithBossCount; } set { _FreeFightWithBossCount = value; } }

		public uint RealMoneyForBuyFightWithBoss { get { return _RealMoneyForBuyFightWithBoss; } set { _RealMoneyForBuyFightWithBoss = value; } }

		public byte RefreshPokemonEffectLevelLimited { get { return _RefreshPokemonEffectLevelLimited; } set { _RefreshPokemonEffectLevelLimited = value; } }
		public byte GenerateLevelLimited { get { return _GenerateLevelLimited; } set { _GenerateLevelLimited = value; } }

		public byte MaxContinuousLoginCount { get { return _MaxContinuousLoginCount; } set { _MaxContinuousLoginCount = value; } }

		/// <summary>
		/// ServerId and MapServer are plain strings that stay null until assigned.
		/// </summary>
		public string ServerId { get { return _ServerId; } set { _ServerId = value; } }

		public string MapServer { get { return _MapServer; } set { _MapServer = value; } }

		public string LevelUpEquipmentConsumeMaterialTemplateId { get { return _LevelUpEquipmentConsumeMaterialTemplateId; } set { _LevelUpEquipmentConsumeMaterialTemplateId = value; } }

		public byte JoinGuildLevelLimited { get { return _JoinGuildLevelLimited; } set { _JoinGuildLevelLimited = value; } }

		public uint CreateGuildConsume { get { return _CreateGuildConsume; } set { _CreateGuildConsume = value; } }

		public byte GachaLevelLimited { get { return _GachaLevelLimited; } set { _GachaLevelLimited = value; } }

		/// <summary>
		/// Each chat channel has its own byte gate. The gates are independent, so a world gate
		/// lower than the guild gate is allowed.
		/// </summary>
		public byte WorldChatLevelLimited { get { return _WorldChatLevelLimited; } set { _WorldChatLevelLimited = value; } }
		public byte ServerChatLevelLimited { get { return _ServerChatLevelLimited; } set { _ServerChatLevelLimited = value; } }
		public byte GuildChatLevelLimited { get { return _GuildChatLevelLimited; } set { _GuildChatLevelLimited = value; } }
		public byte PeerChatLevelLimited { get { return _PeerChatLevelLimited; } set { _PeerChatLevelLimited = value; } }

		public byte WonderTradeLevelLimited { get { return _WonderTradeLevelLimited; } set { _WonderTradeLevelLimited = value; } }

		public byte OpenShopLevelLimited { get { return _OpenShopLevelLimited; } set { _OpenShopLevelLimited = value; } }
		public byte PokemonEvolveLevelLimited { get { return _PokemonEvolveLevelLimited; } set { _PokemonEvolveLevelLimited = value; } }
		public byte QuickFightLevelLimited { get { return _QuickFightLevelLimited; } set { _QuickFightLevelLimited = value; } }



		public int
		StartTime { get { return _StartTime; } set { _StartTime = value; } }
		public int EndTime { get { return _EndTime; } set { _EndTime = value; } }
		/// <summary>
		/// Only the name marks this value as minutes. The int itself carries no unit and accepts
		/// any value, negative included.
		/// </summary>
		public int StartTimeSpanInMinitues { get { return _StartTimeSpanInMinitues; } set { _StartTimeSpanInMinitues = value; } }

		public uint GroupMemberFightPointLimited { get { return _GroupMemberFightPointLimited; } set { _GroupMemberFightPointLimited = value; } }

		public uint GroupBuyLifeConsumeRealMoney { get { return _GroupBuyLifeConsumeRealMoney; } set { _GroupBuyLifeConsumeRealMoney = value; } }

		/// <summary>
		/// The per-turn value is a byte, so it cannot exceed 255.
		/// </summary>
		public byte TurnInseonds { get { return _TurnInseonds; } set { _TurnInseonds = value; } }

		public byte RevivalTurnCount { get { return _RevivalTurnCount; } set { _RevivalTurnCount = value; } }

		/// <summary>
		/// These two real-money costs are bytes, capping them at 255, while
		/// GroupBuyLifeConsumeRealMoney above is a uint.
		/// </summary>
		public byte ResetPvpTimeConsumeRealMoney { get { return _ResetPvpTimeConsumeRealMoney; } set { _ResetPvpTimeConsumeRealMoney = value; } }

		public byte RevengeConsumeRealMoney { get { return _RevengeConsumeRealMoney; } set { _RevengeConsumeRealMoney = value; } }

		public byte GroupCompetitionLevelLimited { get { return _GroupCompetitionLevelLimited; } set { _GroupCompetitionLevelLimited = value; } }

		/// <summary>
		/// A new setting follows the same pattern as this one: a private field plus a get/set
		/// property over it.
		/// </summary>
		public byte MaxStageNum { get { return _MaxStageNum; } set { _MaxStageNum = value; } }
	}
}
