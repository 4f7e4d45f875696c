/*
 * Wraps the server's player data for the logged-in player on the client. FromServer keeps the
 * server entity as the backing store and converts the inventories and the worn equipment into
 * client objects. Most properties read and write straight through to that entity, so a write
 * changes the server entity object that was passed in. Setters of values such as level, money,
 * fight points and stages raise a LogicEventHolder event only when the value really changes.
 * Collection setters and mutator methods either raise their event unconditionally or raise none.
 * Client-only lists start empty.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 当前登录的玩家（客户端实体），包装服务器传来的PlayerEntity
    /// </summary>
    public class Player : IPlayerEntity, IBasePlayerEntity, IEquatable<IBasePlayerEntity>
    {
        /// <summary>
        /// Backing store for every pass-through property. FromServer sets it once, and nothing in
        /// this class replaces it.
        /// </summary>
        private PlayerEntity _sharedPlayerEntity;

        /// <summary>
        /// Private, so FromServer is the way to build a Player and the backing entity is always
        /// set.
        /// </summary>
        private Player()
        { }

        public static Player FromServer(PlayerEntity serverEntity)
        {
            // Inventories are converted from the server's, and worn equipment starts in a new
            // client dictionary. The client-only lists and queue start empty, and RecordTimerGuid
            // starts at Guid.Empty. TutorialStatus, RechargeDataEntity and GachaDataEntity stay
            // null, and the byte counters stay 0, until they are assigned.
            var player = new Player
            {
                _sharedPlayerEntity = serverEntity,
                ItemInventory = ItemInventory.FromServer(serverEntity.ItemInventory),
                PokemonInventory = PokemonInventory.FromServer(serverEntity.PokemonInventoryEntity),
                PlayerEquipmentInventory = PlayerEquipmentInventory.FromServer(serverEntity.PlayerEquipmentInventory),
                PlayerEquipments = new Dictionary<PlayerEquipmentPart, PlayerEquipment>(),
                Mails = new List<Mail>(),
                FightResultInfos = new List<FightResultInfo>(),
                CastActionShowInfo = new Queue<ActionShowInfo>(),
                FriendList = new List<Guid>(),
                AppliedFriendList = new List<Guid>(),
                RecordTimerGuid = Guid.Empty
            };

            // A null PlayerEquipments is treated as nothing worn: the dictionary stays empty, and
            // ContainsPlayerEquipment returns false for every part.
            if (serverEntity.PlayerEquipments != null)
            {
                foreach (var pair in serverEntity.PlayerEquipments)
                {
                    // Each server piece is converted to a client PlayerEquipment. Later equip
                    // changes go to this dictionary, not to the server entity's.
                    player.PlayerEquipments[pair.Key] = PlayerEquipment.FromServer(pair.Value);
                }
            }

            return player;
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        #region 背包

        /// <summary>
        /// 道具背包
        /// </summary>
        public ItemInventory ItemInventory { get; set; }

        /// <summary>
        /// 宝可梦背包
        /// </summary>
        public PokemonInventory PokemonInventory { get; set; }

        /// <summary>
        /// 装备背包（未穿戴的装备）
        /// </summary>
        public PlayerEquipmentInventory PlayerEquipmentInventory { get; set; }

        /// <summary>
        /// 已穿戴的装备
        /// </summary>
        public Dictionary<PlayerEquipmentPart, PlayerEquipment> PlayerEquipments { get; private set; }

        #endregion

        #region 仅客户端持有的信息

        /// <summary>
        /// 邮件
        /// </summary>
        public List<Mail> Mails { get; set; }

        /// <summary>
        /// 待播放的战斗结果队列
        /// </summary>
        public List<FightResultInfo> FightResultInfos { get; set; }

        /// <summary>
        /// 待显示的战斗动作
        /// </summary>
        public Queue<ActionShowInfo> CastActionShowInfo { get; set; }

        /// <summary>
        /// 战斗记录播放计时器
        /// </summary>
        public Guid RecordTimerGuid { get; set; }

        /// <summary>
        /// 新手教程完成情况
        /// </summary>
        public Tutorial TutorialStatus { get; set; }

        /// <summary>
        /// 充值信息
        /// </summary>
        public RechargeInfo RechargeDataEntity { get; set; }

        /// <summary>
        /// 抽卡信息
        /// </summary>
        public GachaInfo GachaDataEntity { get; set; }

        /// <summary>
        /// 好友
        /// </summary>
        public List<Guid> FriendList { get; set; }

        /// <summary>
        /// 已申请的好友
        /// </summary>
        public List<Guid> AppliedFriendList { get; set; }

        /// <summary>
        /// 今天已申请好友的次数
        /// </summary>
        public byte ApplyFriendCount { get; set; }

        /// <summary>
        /// 命运之塔层数
        /// </summary>
        public byte DestinyTowerLayer { get; set; }

        /// <summary>
        /// 命运之塔扫荡次数
        /// </summary>
        public byte DestinyTowerSweepCount { get; set; }

        /// <summary>
        /// 当前VIP等级的模板
        /// </summary>
        public VipTemplate VipTemplate
        {
            // Recomputed on every read by scanning the template cache, so it follows VipLevel at
            // once. It is null when no template has that level.
            get { return FindVipTemplateByVipLevel(VipLevel); }
        }

        /// <summary>
        /// 按VIP等级查找VIP模板
        /// </summary>
        public static VipTemplate FindVipTemplateByVipLevel(byte vipLevel)
        {
            // Returns the first cached template whose Level matches. For VipLevel 3 it returns the
            // first template with Level 3, or null if the scan finds none.
            foreach (var template in TemplateManager.Instance.FindTemplateFromCache<VipTemplate>())
            {
                if (template.Level == vipLevel) return template;
            }
            return null;
        }

        /// <summary>
        /// 背包中是否有比该部位已穿戴装备更强的装备
        /// </summary>
        public bool HasStrongerEquipmentFor(PlayerEquipmentPart part)
        {
            // When nothing is worn at this part, current stays null, and any unworn piece then
            // counts as stronger.
            PlayerEquipment current;
            PlayerEquipments.TryGetValue(part, out current);

            foreach (var equipment in PlayerEquipmentInventory.GetPlayerEquipmentByPart(part))
            {
                // Pieces marked equipped are skipped; only unworn ones are compared.
                if (equipment.IsEquipped) continue;
                // The comparison is strict. With a worn piece of 120 fight points, an unworn piece
                // of 120 does not count, but one of 150 returns true at once.
                if (current == null || equipment.BaseFightPoint > current.BaseFightPoint) return true;
            }
            return false;
        }

        /// <summary>
        /// 更新玩家所在公会的信息
        /// </summary>
        public void UpdateGuildInfo(IGuildEntity guild)
        {
            // A null guild resets the three guild fields to Guid.Empty, an empty string and 0.
            // GuildContribution and its history total are left as they are.
            if (guild == null)
            {
                GuildId = Guid.Empty;
                GuildName = string.Empty;
                GuildUlongId = 0;
                return;
            }

            GuildId = guild.Id;
            GuildName = guild.Name;
            GuildUlongId = guild.GuildULongId;
        }

        #endregion

        #region IBasePlayerEntity

        /// <summary>
        /// The IBasePlayerEntity members below pass through to the backing entity. Members without
        /// a change event notify nobody when they are set.
        /// </summary>
        public Guid Id
        {
            get { return _sharedPlayerEntity.Id; }
            set { _sharedPlayerEntity.Id = value; }
        }

        public bool IsMale
        {
            get { return _sharedPlayerEntity.IsMale; }
            set { _sharedPlayerEntity.IsMale = value; }
        }

        public string TemplateId
        {
            get { return _sharedPlayerEntity.TemplateId; }
            set { _sharedPlayerEntity.TemplateId = value; }
        }

        public string Name
        {
            get { return _sharedPlayerEntity.Name; }
            set { _sharedPlayerEntity.Name = value; }
        }

        public byte Level
        {
            get { return _sharedPlayerEntity.Level; }
            set
            {
                // Guards against equal values, so OnPlayerLevelChanged fires only on a real
                // change: setting Level to 5 while it is already 5 raises nothing.
                if (_sharedPlayerEntity.Level == value) return;
                // Stored before the event is raised, so listeners that read Level see the new
                // value.
                _sharedPlayerEntity.Level = value;
                EventSenders.LogicEventHolder.OnPlayerLevelChanged();
            }
        }

        public uint Exp
        {
            get { return _sharedPlayerEntity.Exp; }
            set
            {
                // Same guard-then-store-then-notify order as Level, here for OnPlayerExpChanged.
                if (_sharedPlayerEntity.Exp == value) return;
                _sharedPlayerEntity.Exp = value;
                EventSenders.LogicEventHolder.OnPlayerExpChanged();
            }
        }

        public byte VipLevel
        {
            get { return _sharedPlayerEntity.VipLevel; }
            set
            {
                // VipTemplate is derived from this value, so a listener of OnPlayerVipLevelChanged
                // that reads VipTemplate gets the new level's template.
                if (_sharedPlayerEntity.VipLevel == value) return;
                _sharedPlayerEntity.VipLevel = value;
                EventSenders.LogicEventHolder.OnPlayerVipLevelChanged();
            }
        }

        public string AvatarIconId
        {
            get { return _sharedPlayerEntity.AvatarIconId; }
            set { _sharedPlayerEntity.AvatarIconId = value; }
        }

        public DateTime UploadAvatarTime
        {
            get { return _sharedPlayerEntity.UploadAvatarTime; }
            set { _sharedPlayerEntity.UploadAvatarTime = value; }
        }

        public string Title
        {
            get { return _sharedPlayerEntity.Title; }
            set { _sharedPlayerEntity.Title = value; }
        }

        /// <summary>
        /// 出战宝可梦的战斗力
        /// </summary>
        public uint FightPoint
        {
            get { return _sharedPlayerEntity.FightPoint; }
            set
            {
                // FightPoint and PlayerFightPoint raise the same OnPlayerFightPointChanged event,
                // so a listener cannot tell which of the two changed.
                if (_sharedPlayerEntity.FightPoint == value) return;
                _sharedPlayerEntity.FightPoint = value;
                EventSenders.LogicEventHolder.OnPlayerFightPointChanged();
            }
        }

        public uint PokemonCount
        {
            get { return _sharedPlayerEntity.PokemonCount; }
            set { _sharedPlayerEntity.PokemonCount = value; }
        }

        public uint GalleryPokemonCount
        {
            get { return _sharedPlayerEntity.GalleryPokemonCount; }
            set { _sharedPlayerEntity.GalleryPokemonCount = value; }
        }

        public int ArenaRank
        {
            get { return _sharedPlayerEntity.ArenaRank; }
            set { _sharedPlayerEntity.ArenaRank = value; }
        }

        public DateTime LastActiveTime
        {
            get { return _sharedPlayerEntity.LastActiveTime; }
            set { _sharedPlayerEntity.LastActiveTime = value; }
        }

        public bool IsOnline(DateTime serverTime)
        {
            // The caller supplies the time to judge against; the rule itself lives in the backing
            // entity.
            return _sharedPlayerEntity.IsOnline(serverTime);
        }

        public int FriendCount
        {
            get { return _sharedPlayerEntity.FriendCount; }
            set { _sharedPlayerEntity.FriendCount = value; }
        }

        /// <summary>
        /// 训练师本身的战斗力
        /// </summary>
        public uint PlayerFightPoint
        {
            get { return _sharedPlayerEntity.PlayerFightPoint; }
            set
            {
                if (_sharedPlayerEntity.PlayerFightPoint == value) return;
                _sharedPlayerEntity.PlayerFightPoint = value;
                EventSenders.LogicEventHolder.OnPlayerFightPointChanged();
            }
        }

        public uint TotalFightPoint
        {
            // Read-only here. Its value comes from the backing entity, and it has no change event
            // of its own.
            get { return _sharedPlayerEntity.TotalFightPoint; }
        }

        public Guid GuildId
        {
            get { return _sharedPlayerEntity.GuildId; }
            set { _sharedPlayerEntity.GuildId = value; }
        }

        public string GuildName
        {
            get { return _sharedPlayerEntity.GuildName; }
            set { _sharedPlayerEntity.GuildName = value; }
        }

        public ulong GuildUlongId
        {
            get { return _sharedPlayerEntity.GuildUlongId; }
            set { _sharedPlayerEntity.GuildUlongId = value; }
        }

        public ulong GuildContribution
        {
            get { return _sharedPlayerEntity.GuildContribution; }
            set { _sharedPlayerEntity.GuildContribution = value; }
        }

        public ulong TotalGuildContributionOfHistory
        {
            get { return _sharedPlayerEntity.TotalGuildContributionOfHistory; }
            set { _sharedPlayerEntity.TotalGuildContributionOfHistory = value; }
        }

        public uint Num
        {
            get { return _sharedPlayerEntity.Num; }
            set { _sharedPlayerEntity.Num = value; }
        }

        public bool Equals(IBasePlayerEntity other)
        {
            // Players are equal by Id alone, so a BasePlayer with the same Id equals this Player.
            // Null is never equal.
            if (other == null) return false;
            return other.Id == Id;
        }

        #endregion

        #region IPlayerEntity 用户信息

        public ulong GameMoney
        {
            get { return _sharedPlayerEntity.GameMoney; }
            set
            {
                // Same change guard as Level: OnGameMoneyChanged fires only when the amount
                // differs.
                if (_sharedPlayerEntity.GameMoney == value) return;
                _sharedPlayerEntity.GameMoney = value;
                EventSenders.LogicEventHolder.OnGameMoneyChanged();
            }
        }

        public uint RealMoney
        {
            get { return _sharedPlayerEntity.RealMoney; }
            set
            {
                // OnRealMoneyChanged likewise fires only when the amount differs.
                if (_sharedPlayerEntity.RealMoney == value) return;
                _sharedPlayerEntity.RealMoney = value;
                EventSenders.LogicEventHolder.OnRealMoneyChanged();
            }
        }

        public uint TotalChargeRealMoneyAmount
        {
            get { return _sharedPlayerEntity.TotalChargeRealMoneyAmount; }
            set { _sharedPlayerEntity.TotalChargeRealMoneyAmount = value; }
        }

        public DateTime CreateTime
        {
            get { return _sharedPlayerEntity.CreateTime; }
            set { _sharedPlayerEntity.CreateTime = value; }
        }

        public List<Guid> Blacklist
        {
            get { return _sharedPlayerEntity.Blacklist; }
            set { _sharedPlayerEntity.Blacklist = value; }
        }

        public List<Guid> FightPokemons
        {
            get { return _sharedPlayerEntity.FightPokemons; }
            set
            {
                // No equality guard: assigning a list, even the same one, always raises
                // OnFightPokemonsChanged.
                _sharedPlayerEntity.FightPokemons = value;
                EventSenders.LogicEventHolder.OnFightPokemonsChanged();
            }
        }

        public void UpdateFightPokemon(byte slot, Guid newId)
        {
            // The backing entity updates the slot first and the event follows, so listeners see
            // the new lineup.
            _sharedPlayerEntity.UpdateFightPokemon(slot, newId);
            EventSenders.LogicEventHolder.OnFightPokemonsChanged();
        }

        public void AddFightPokemon(Guid newId)
        {
            _sharedPlayerEntity.AddFightPokemon(newId);
            EventSenders.LogicEventHolder.OnFightPokemonsChanged();
        }

        public void AddBlacklistPlayerId(Guid id)
        {
            // Blacklist changes raise no event.
            _sharedPlayerEntity.AddBlacklistPlayerId(id);
        }

        public bool DeleteBlacklistPlayerId(Guid id)
        {
            return _sharedPlayerEntity.DeleteBlacklistPlayerId(id);
        }

        #endregion

        #region IPlayerEntity 召唤

        public uint BuyGenerateCount
        {
            get { return _sharedPlayerEntity.BuyGenerateCount; }
            set { _sharedPlayerEntity.BuyGenerateCount = value; }
        }

        public uint GenerateCount
        {
            get { return _sharedPlayerEntity.GenerateCount; }
            set { _sharedPlayerEntity.GenerateCount = value; }
        }

        public ulong GenerateRoomId
        {
            get { return _sharedPlayerEntity.GenerateRoomId; }
            set { _sharedPlayerEntity.GenerateRoomId = value; }
        }

        public List<Guid> PokemonsInGenerateRoom
        {
            get { return _sharedPlayerEntity.PokemonsInGenerateRoom; }
            set { _sharedPlayerEntity.PokemonsInGenerateRoom = value; }
        }

        public void AddPokemon(Guid pokemonId)
        {
            // These pokemon list mutators pass through without raising any event.
            _sharedPlayerEntity.AddPokemon(pokemonId);
        }

        public void RemovePokemon(Guid pokemonId)
        {
            _sharedPlayerEntity.RemovePokemon(pokemonId);
        }

        public void ClearPokemons()
        {
            _sharedPlayerEntity.ClearPokemons();
        }

        #endregion

        #region IPlayerEntity 关卡

        public byte MaxStageNum
        {
            get { return _sharedPlayerEntity.MaxStageNum; }
            set
            {
                // MaxStageNum, AwardedStageNum and CurrentStageNum each raise their own stage
                // event, and only when the value changes.
                if (_sharedPlayerEntity.MaxStageNum == value) return;
                _sharedPlayerEntity.MaxStageNum = value;
                EventSenders.LogicEventHolder.OnMaxStageChange();
            }
        }

        public byte AwardedStageNum
        {
            get { return _sharedPlayerEntity.AwardedStageNum; }
            set
            {
                if (_sharedPlayerEntity.AwardedStageNum == value) return;
                _sharedPlayerEntity.AwardedStageNum = value;
                EventSenders.LogicEventHolder.OnAwardStageChange();
            }
        }

        public byte CurrentStageNum
        {
            get { return _sharedPlayerEntity.CurrentStageNum; }
            set
            {
                if (_sharedPlayerEntity.CurrentStageNum == value) return;
                _sharedPlayerEntity.CurrentStageNum = value;
                EventSenders.LogicEventHolder.OnChangePlayerCurrentStage();
            }
        }

        public int StageWinCount
        {
            get { return _sharedPlayerEntity.StageWinCount; }
            set { _sharedPlayerEntity.StageWinCount = value; }
        }

        public int StageLossCount
        {
            get { return _sharedPlayerEntity.StageLossCount; }
            set { _sharedPlayerEntity.StageLossCount = value; }
        }

        public byte UseQuickFightCount
        {
            get { return _sharedPlayerEntity.UseQuickFightCount; }
            set { _sharedPlayerEntity.UseQuickFightCount = value; }
        }

        public byte FightWithBossCount
        {
            get { return _sharedPlayerEntity.FightWithBossCount; }
            set { _sharedPlayerEntity.FightWithBossCount = value; }
        }

        public byte OnlineFightSellEquipmentSettings
        {
            get { return _sharedPlayerEntity.OnlineFightSellEquipmentSettings; }
            set { _sharedPlayerEntity.OnlineFightSellEquipmentSettings = value; }
        }

        public byte UnusedBuyFightWithStageBossCount
        {
            get { return _sharedPlayerEntity.UnusedBuyFightWithStageBossCount; }
            set { _sharedPlayerEntity.UnusedBuyFightWithStageBossCount = value; }
        }

        public DateTime LastFightTime
        {
            get { return _sharedPlayerEntity.LastFightTime; }
            set { _sharedPlayerEntity.LastFightTime = value; }
        }

        public DateTime LastUseQuickFightTime
        {
            get { return _sharedPlayerEntity.LastUseQuickFightTime; }
            set { _sharedPlayerEntity.LastUseQuickFightTime = value; }
        }

        public DateTime RefreshGenerateTime
        {
            get { return _sharedPlayerEntity.RefreshGenerateTime; }
            set { _sharedPlayerEntity.RefreshGenerateTime = value; }
        }

        public DateTime FightWithStageBossTime
        {
            get { return _sharedPlayerEntity.FightWithStageBossTime; }
            set { _sharedPlayerEntity.FightWithStageBossTime = value; }
        }

        #endregion

        #region IPlayerEntity 属性、绝技、装备、遗物

        public PokemonAttribute PlayerAttribute
        {
            get { return _sharedPlayerEntity.PlayerAttribute; }
            set
            {
                // No equality guard: every assignment raises OnPlayerAttributeChanged.
                _sharedPlayerEntity.PlayerAttribute = value;
                EventSenders.LogicEventHolder.OnPlayerAttributeChanged();
            }
        }

        public void SetPlayerAttribute(uint hp, uint attack, uint defense, uint spatk, uint apdef, uint speed,
            uint critical, uint avoidCritical)
        {
            // All eight values go to the backing entity first, and then one event fires for the
            // whole set.
            _sharedPlayerEntity.SetPlayerAttribute(hp, attack, defense, spatk, apdef, speed, critical, avoidCritical);
            EventSenders.LogicEventHolder.OnPlayerAttributeChanged();
        }

        public Dictionary<string, byte> PlayerSkills
        {
            get { return _sharedPlayerEntity.PlayerSkills; }
            set { _sharedPlayerEntity.PlayerSkills = value; }
        }

        public void AddOrUpdateSkill(string templateId)
        {
            // Skill changes raise no event.
            _sharedPlayerEntity.AddOrUpdateSkill(templateId);
        }

        public void AddOrUpdatePlayerEquipments(PlayerEquipmentPart part, IPlayerEquipmentEntity equipment)
        {
            // Worn equipment lives in the client dictionary, not in the backing entity. The cast
            // requires a client PlayerEquipment: any other IPlayerEquipmentEntity type throws
            // InvalidCastException, while null is stored as it is. An existing entry for the part
            // is overwritten, and the event carries the part.
            PlayerEquipments[part] = (PlayerEquipment)equipment;
            EventSenders.LogicEventHolder.OnPlayerEquipmentChanged(part);
        }

        public bool ContainsPlayerEquipment(PlayerEquipmentPart part)
        {
            // Checks the client dictionary only.
            return PlayerEquipments.ContainsKey(part);
        }

        public Guid GetPlayerEquiment(PlayerEquipmentPart part)
        {
            PlayerEquipment equipment;
            // Gives the worn piece's Id, or Guid.Empty when nothing is stored for the part.
            if (PlayerEquipments.TryGetValue(part, out equipment)) return equipment.Id;
            return Guid.Empty;
        }

        public bool DeletePlayerEquipments(PlayerEquipmentPart part)
        {
            // The event fires only when a piece was actually removed; removing from an empty part
            // returns false without notifying anyone.
            if (!PlayerEquipments.Remove(part)) return false;
            EventSenders.LogicEventHolder.OnPlayerEquipmentChanged(part);
            return true;
        }

        public Dictionary<RelicAttributeType, short> Relics
        {
            get { return _sharedPlayerEntity.Relics; }
            set { _sharedPlayerEntity.Relics = value; }
        }

        public void ChangeRelics(RelicAttributeType type, short detaValue)
        {
            // Relic changes pass through to the backing entity without an event.
            _sharedPlayerEntity.ChangeRelics(type, detaValue);
        }

        #endregion

        #region IPlayerEntity 公会、其他

        /// <summary>
        /// The guild check-in, donation and award fields below are plain pass-through properties
        /// with no events.
        /// </summary>
        public DateTime LastGuildCheckInTime
        {
            get { return _sharedPlayerEntity.LastGuildCheckInTime; }
            set { _sharedPlayerEntity.LastGuildCheckInTime = value; }
        }

        public byte HasDonatedCountToday
        {
            get { return _sharedPlayerEntity.HasDonatedCountToday; }
            set { _sharedPlayerEntity.HasDonatedCountToday = value; }
        }

        public DateTime LastDonationTime
        {
            get { return _sharedPlayerEntity.LastDonationTime; }
            set { _sharedPlayerEntity.LastDonationTime = value; }
        }

        public bool FinishAwardProcess
        {
            get { return _sharedPlayerEntity.FinishAwardProcess; }
            set { _sharedPlayerEntity.FinishAwardProcess = value; }
        }

        #endregion
    }
}
