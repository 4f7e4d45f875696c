/*
 * Holds one player's game state for code shared by server and client: profile data kept in an
 * inner BasePlayerEntity, plus fight slots, generate-room contents, blacklist, skills, equipment
 * by part, relic values, inventories, money, stage progress and guild timers. The constructor is
 * private, so outside code gets instances from CreatePlayerEntityForNet, which fills every list,
 * dictionary and nested entity before any helper can touch them. The Add/Remove/Change helpers use
 * those collections without null checks, so a setter given null makes the next helper call throw.
 * The IBasePlayerEntity region keeps no state of its own and forwards every read and write to the
 * inner base entity, as IsOnline and Equals also do.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class PlayerEntity : IEquatable<IBasePlayerEntity>, IPlayerEntity, IBasePlayerEntity
    {
        /// <summary>
        /// Backing store for all IBasePlayerEntity members and for IsOnline and Equals; only the
        /// factory assigns it, and each forwarded member depends on it being non-null.
        /// </summary>
        private BasePlayerEntity _basePlayerEntity;

        private bool _isClientEntity;
        public bool IsClientEntity { get { return _isClientEntity; } }

        /// <summary>
        /// Leaves every reference field null, which is why construction goes through
        /// CreatePlayerEntityForNet instead.
        /// </summary>
        private PlayerEntity() { }

        /// <summary>
        /// Pokemon ids in fight order, where the index is the slot number used by
        /// UpdateFightPokemon; the null here is replaced by an empty list in the factory.
        /// </summary>
        private List<Guid> _fightPokemons = null;
        public List<Guid> FightPokemons
        {
            get { return _fightPokemons; }
            set { _fightPokemons = value; }
        }

        /// <summary>
        /// 更新出战宠物
        /// </summary>
        /// <param name="slot">新的宠物所在的位置</param>
        /// <param name="newId">新的宠物GUID</param>
        public void UpdateFightPokemon(byte slot, Guid newId)
        {
            // Removing and then inserting at the same index swaps one entry and keeps every other
            // slot in place: for [A, B, C] with slot 1 and newId D, RemoveAt gives [A, C] and
            // Insert gives [A, D, C]. If slot is not less than Count, RemoveAt throws before the
            // list changes.
            FightPokemons.RemoveAt(slot);
            FightPokemons.Insert(slot, newId);
        }

        /// <summary>
        /// Appends at index Count, so the new pokemon takes the next free slot; the same id can be
        /// added more than once because nothing is checked first.
        /// </summary>
        public void AddFightPokemon(Guid newId)
        {
            FightPokemons.Add(newId);
        }

        private PokemonInventoryEntity _pokemonInventoryEntity;
        public PokemonInventoryEntity PokemonInventoryEntity
        {
            get { return _pokemonInventoryEntity; }
            set { _pokemonInventoryEntity = value; }
        }

        private ItemInventoryEntity _inventoryItem;
        /// <summary>
        /// Replaced only by reference; the factory seeds it from ItemInventoryEntity.CreateForNet.
        /// </summary>
        public ItemInventoryEntity ItemInventory
        {
            get { return _inventoryItem; }
            set { _inventoryItem = value; }
        }

        private PlayerEquipmentInventoryEntity _inventoryPlayerEquipment;
        public PlayerEquipmentInventoryEntity PlayerEquipmentInventory
        {
            get { return _inventoryPlayerEquipment; }
            set { _inventoryPlayerEquipment = value; }
        }

        /// <summary>
        /// GameMoney is a ulong while RealMoney and TotalChargeRealMoneyAmount are uint; these
        /// setters take any value, so range and overflow checks on spending or charging rest with
        /// whoever computes the new total.
        /// </summary>
        private ulong _gameMoney;
        public ulong GameMoney
        {
            get { return _gameMoney; }
            set { _gameMoney = value; }
        }

        private uint _realMoney;
        public uint RealMoney
        {
            get { return _realMoney; }
            set { _realMoney = value; }
        }

        private uint _totalChargeRealMoneyAmount;
        public uint TotalChargeRealMoneyAmount
        {
            get { return _totalChargeRealMoneyAmount; }
            set { _totalChargeRealMoneyAmount = value; }
        }

        private DateTime _createTime;
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        /// <summary>
        /// BuyGenerateCount, GenerateCount and GenerateRoomId start at zero from the factory and
        /// are plain stored values with no link enforced between them here.
        /// </summary>
        private uint _buyGenerateCount;
        public uint BuyGenerateCount
        {
            get { return _buyGenerateCount; }
            set { _buyGenerateCount = value; }
        }

        private uint _generateCount;
        public uint GenerateCount
        {
            get { return _generateCount; }
            set { _generateCount = value; }
        }

        private ulong _generateRoomId;
        public ulong GenerateRoomId
        {
            get { return _generateRoomId; }
            set { _generateRoomId = value; }
        }

        /// <summary>
        /// Ids of pokemon placed in the generate room; the three helpers below edit this list in
        /// place rather than replacing it.
        /// </summary>
        private List<Guid> _pokemonsInGenerateRoom;
        public List<Guid> PokemonsInGenerateRoom
        {
            get { return _pokemonsInGenerateRoom; }
            set { _pokemonsInGenerateRoom = value; }
        }

        /// <summary>
        /// No duplicate check, so adding an id that is already present stores it twice.
        /// </summary>
        public void AddPokemon(Guid pokemonId)
        {
            PokemonsInGenerateRoom.Add(pokemonId);
        }

        /// <summary>
        /// List.Remove drops only the first matching id and does nothing if the id is absent, so a
        /// duplicated id needs two calls to disappear.
        /// </summary>
        public void RemovePokemon(Guid pokemonId)
        {
            PokemonsInGenerateRoom.Remove(pokemonId);
        }

        /// <summary>
        /// Empties the existing list object, so any code still holding this list reference also
        /// sees it empty.
        /// </summary>
        public void ClearPokemons()
        {
            PokemonsInGenerateRoom.Clear();
        }

        /// <summary>
        /// The online decision is made entirely by the base entity, using the caller's serverTime
        /// rather than the local clock, so server and client give the same answer for the same
        /// time.
        /// </summary>
        public bool IsOnline(DateTime serverTime)
        {
            return _basePlayerEntity.IsOnline(serverTime);
        }

        /// <summary>
        /// Player ids this player has blocked; the factory sets it to an empty list.
        /// </summary>
        private List<Guid> _blackIds;
        public List<Guid> Blacklist
        {
            get { return _blackIds; }
            set { _blackIds = value; }
        }
        /// <summary>
        /// Appends without checking, so blocking the same id twice leaves two entries.
        /// </summary>
        public void AddBlacklistPlayerId(Guid id)
        {
            Blacklist.Add(id);
        }

        /// <summary>
        /// Returns false when the id is not listed; when it was added twice, one call removes one
        /// copy and the id stays blocked.
        /// </summary>
        public bool DeleteBlacklistPlayerId(Guid id)
        {
            return Blacklist.Remove(id);
        }

        /// <summary>
        /// Stage counters are bytes, so each holds 0 to 255; this class keeps no ordering between
        /// the max, awarded and current stage numbers, and callers must keep them consistent.
        /// </summary>
        private byte _maxStageNum;
        public byte MaxStageNum
        {
            get { return _maxStageNum; }
            set { _maxStageNum = value; }
        }

        private byte _awardedStageNum;
        public byte AwardedStageNum
        {
            get { return _awardedStageNum; }
            set { _awardedStageNum = value; }
        }

        private byte _currentStageNum;
        public byte CurrentStageNum
        {
            get { return _currentStageNum; }
            set { _currentStageNum = value; }
        }

        /// <summary>
        /// Win and loss counts are signed ints and start at zero from the factory.
        /// </summary>
        private int _stageWinCount;
        public int StageWinCount
        {
            get { return _stageWinCount; }
            set { _stageWinCount = value; }
        }

        private int _stageLossCount;
        public int StageLossCount
        {
            get { return _stageLossCount; }
            set { _stageLossCount = value; }
        }

        private byte _unusedBuyFightWithStageBossCount;
        public byte UnusedBuyFightWithStageBossCount
        {
            get { return _unusedBuyFightWithStageBossCount; }
            set { _unusedBuyFightWithStageBossCount = value; }
        }

        private byte _onlineFightSellEquipmentSettings;
        public byte OnlineFightSellEquipmentSettings
        {
            get { return _onlineFightSellEquipmentSettings; }
            set { _onlineFightSellEquipmentSettings = value; }
        }

        private byte _fightWithBossCount;
        public byte FightWithBossCount
        {
            get { return _fightWithBossCount; }
            set { _fightWithBossCount = value; }
        }

        /// <summary>
        /// DateTime fields not set by the factory start at DateTime.MinValue, so code comparing
        /// against them sees "never happened" as a time far in the past.
        /// </summary>
        private DateTime _lastFightTime;
        public DateTime LastFightTime
        {
            get { return _lastFightTime; }
            set { _lastFightTime = value; }
        }

        private DateTime _lastUseQuickFightTime;
        public DateTime LastUseQuickFightTime
        {
            get { return _lastUseQuickFightTime; }
            set { _lastUseQuickFightTime = value; }
        }

        private DateTime _refreshGenerateTime;
        public DateTime RefreshGenerateTime
        {
            get { return _refreshGenerateTime; }
            set { _refreshGenerateTime = value; }
        }

        private DateTime _fightWithStageBossTime;
        public DateTime FightWithStageBossTime
        {
            get { return _fightWithStageBossTime; }
            set { _fightWithStageBossTime = value; }
        }

        /// <summary>
        /// The factory creates one PokemonAttribute object; SetPlayerAttribute edits that object in
        /// place, while this setter swaps in a different one.
        /// </summary>
        private PokemonAttribute _playerAttribute;
        public PokemonAttribute PlayerAttribute
        {
            get { return _playerAttribute; }
            set { _playerAttribute = value; }
        }

        /// <summary>
        /// Writes all eight stats into the current PlayerAttribute object one by one without
        /// replacing it, so every holder of that reference sees the new values; the apdef argument
        /// fills SpDef. PlayerAttribute must be non-null.
        /// </summary>
        public void SetPlayerAttribute(uint hp, uint attack, uint defense
            , uint spatk, uint apdef, uint speed
            , uint critical, uint avoidCritical)
        {
            PlayerAttribute.Hp = hp;
            PlayerAttribute.Attack = attack;
            PlayerAttribute.Defense = defense;
            PlayerAttribute.SpAtk = spatk;
            PlayerAttribute.SpDef = apdef;
            PlayerAttribute.Speed = speed;
            PlayerAttribute.Critical = critical;
            PlayerAttribute.AvoidCritical = avoidCritical;
        }

        /// <summary>
        /// Maps a skill template id to its level; a skill missing from the dictionary has not been
        /// unlocked.
        /// </summary>
        private Dictionary<string, byte> _playerSkills;
        public Dictionary<string, byte> PlayerSkills
        {
            get { return _playerSkills; }
            set { _playerSkills = value; }
        }

        /// <summary>
        /// A new skill starts at level 1 and an owned one goes up by one, e.g. absent gives 1 and
        /// level 3 gives 4. The byte increment runs unchecked by default, so level 255 becomes 0.
        /// </summary>
        public void AddOrUpdateSkill(string templateId)
        {
            // 若已拥有,则 开启或升级该技能
            if (PlayerSkills.ContainsKey(templateId))
                PlayerSkills[templateId]++;
            else
                PlayerSkills[templateId] = 1;
        }

        /// <summary>
        /// At most one equipment per part, because the part is the dictionary key.
        /// </summary>
        private Dictionary<PlayerEquipmentPart, PlayerEquipmentEntity> _playerEquipments;
        public Dictionary<PlayerEquipmentPart, PlayerEquipmentEntity> PlayerEquipments
        {
            get { return _playerEquipments; }
            set { _playerEquipments = value; }
        }

        /// <summary>
        /// Indexer assignment adds or overwrites, so equipping a part that is already filled
        /// replaces the old entry. The cast throws InvalidCastException for any other
        /// IPlayerEquipmentEntity type, while a null argument passes the cast and is stored as
        /// null.
        /// </summary>
        public void AddOrUpdatePlayerEquipments(PlayerEquipmentPart part, IPlayerEquipmentEntity equipment)
        {
            PlayerEquipments[part] = (PlayerEquipmentEntity)equipment;
        }

        public bool ContainsPlayerEquipment(PlayerEquipmentPart part)
        {
            return PlayerEquipments.ContainsKey(part);
        }

        /// <summary>
        /// Reads the stored entity's Id; a part with no entry gives Guid.Empty instead of throwing
        /// KeyNotFoundException.
        /// </summary>
        public Guid GetPlayerEquiment(PlayerEquipmentPart part)
        {
            if (PlayerEquipments.ContainsKey(part))
            {
                return PlayerEquipments[part].Id;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// The return value tells the caller whether the part held anything, which matches what
        /// Dictionary.Remove reports by itself.
        /// </summary>
        public bool DeletePlayerEquipments(PlayerEquipmentPart part)
        {
            if (PlayerEquipments.ContainsKey(part))
            {
                PlayerEquipments.Remove(part);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Relic bonus per attribute type; after ChangeRelics runs, a type keeps an entry only
        /// while its value is above zero.
        /// </summary>
        private Dictionary<RelicAttributeType, short> _myRelics;
        public Dictionary<RelicAttributeType, short> Relics
        {
            get { return _myRelics; }
            set { _myRelics = value; }
        }

        /// <summary>
        /// Adds the delta to the current value, or uses the delta as the start value, then removes
        /// the entry once it is zero or below. Example: absent plus 5 gives 5, minus 3 gives 2,
        /// minus 2 gives 0 and the key is removed. An absent type with a negative delta is stored
        /// and removed at once. The short addition wraps, so 32767 plus 1 gives -32768 and the
        /// entry is removed.
        /// </summary>
        public void ChangeRelics(RelicAttributeType type, short detaValue)
        {
            if (Relics.ContainsKey(type))
                Relics[type] += detaValue;
            else
            {
                Relics[type] = detaValue;
            }
            // Runs after both branches, so a first-time negative delta and a reduction to zero
            // follow the same removal rule.
            if (Relics[type] <= 0)
            {
                Relics.Remove(type);
            }
        }

        /// <summary>
        /// 最后一次工会签到时间
        /// </summary>
        private DateTime _lastGuildCheckInTime;
        public DateTime LastGuildCheckInTime
        {
            get
            {
                return _lastGuildCheckInTime;
            }
            set
            {
                _lastGuildCheckInTime = value;
            }
        }

        /// <summary>
        /// 今天工会捐赠的次数
        /// </summary>
        private byte _hasDonatedCountToday;
        /// <summary>
        /// Stored as given; nothing in this class resets it when the day changes, so that reset
        /// must happen together with LastDonationTime.
        /// </summary>
        public byte HasDonatedCountToday
        {
            get
            {
                return _hasDonatedCountToday;
            }
            set
            {
                _hasDonatedCountToday = value;
            }
        }

        /// <summary>
        /// 最后一次工会捐赠的时间戳
        /// </summary>
        private DateTime _lastDonationTime;
        public DateTime LastDonationTime
        {
            get
            {
                return _lastDonationTime;
            }
            set
            {
                _lastDonationTime = value;
            }
        }

        private bool _finishAwardProcess;
        public bool FinishAwardProcess
        {
            get
            {
                return _finishAwardProcess;
            }
            set
            {
                _finishAwardProcess = value;
            }

        }

        /// <summary>
        /// Byte count, so it holds 0 to 255; it pairs with LastUseQuickFightTime, and nothing here
        /// ties the two together.
        /// </summary>
        private byte _useQuickFightCount;
        /// <summary>
        /// 使用一键战斗的次数
        /// </summary>
        public byte UseQuickFightCount
        {
            get
            {
                return _useQuickFightCount;
            }
            set
            {
                _useQuickFightCount = value;
            }
        }

        /// <summary>
        /// Gives each list and dictionary its own new empty instance and builds nested entities
        /// through their own ForNet factories, so no two players share a collection. Money, counts
        /// and stage numbers stay at zero, flags stay false and times stay DateTime.MinValue until
        /// set.
        /// </summary>
        public static PlayerEntity CreatePlayerEntityForNet()
        {
            PlayerEntity entity = new PlayerEntity();
            entity._basePlayerEntity = BasePlayerEntity.CreateForNet();
            entity.FightPokemons = new List<Guid>();
            entity.Blacklist = new List<Guid>();
            entity.PokemonsInGenerateRoom = new List<Guid>();
            entity.PokemonInventoryEntity = PokemonInventoryEntity.CreatePokemonInventoryEntityForNet();
            entity.ItemInventory = ItemInventoryEntity.CreateForNet();
            entity.PlayerEquipmentInventory = PlayerEquipmentInventoryEntity.CreateForNet();
            entity.PlayerSkills = new Dictionary<string, byte>();
            entity.PlayerEquipments = new Dictionary<PlayerEquipmentPart, PlayerEquipmentEntity>();
            entity.Relics = new Dictionary<RelicAttributeType, short>();
            entity.PlayerAttribute = new PokemonAttribute();
            return entity;
        }

        #region IBasePlayerEntity 成员

        /// <summary>
        /// Each member from here to the end of the region reads and writes the inner base entity
        /// directly and keeps no copy here, so a value set through this wrapper is read back from
        /// the base entity.
        /// </summary>
        public Guid Id
        {
            get
            {
                return _basePlayerEntity.Id;
            }
            set
            {
                _basePlayerEntity.Id = value;
            }
        }

        public bool IsMale
        {
            get
            {
                return _basePlayerEntity.IsMale;
            }
            set
            {
                _basePlayerEntity.IsMale = value;
            }
        }

        public string TemplateId
        {
            get
            {
                return _basePlayerEntity.TemplateId;
            }
            set
            {
                _basePlayerEntity.TemplateId = value;
            }
        }

        public string Name
        {
            get
            {
                return _basePlayerEntity.Name;
            }
            set
            {
                _basePlayerEntity.Name = value;
            }
        }

        public byte Level
        {
            get
            {
                return _basePlayerEntity.Level;
            }
            set
            {
                _basePlayerEntity.Level = value;
            }
        }

        public uint Exp
        {
            get
            {
                return _basePlayerEntity.Exp;
            }
            set
            {
                _basePlayerEntity.Exp = value;
            }
        }

        public byte VipLevel
        {
            get
            {
                return _basePlayerEntity.VipLevel;
            }
            set
            {
                _basePlayerEntity.VipLevel = value;
            }
        }

        public string AvatarIconId
        {
            get
            {
                return _basePlayerEntity.AvatarIconId;
            }
            set
            {
                _basePlayerEntity.AvatarIconId = value;
            }
        }

        public DateTime UploadAvatarTime
        {
            get
            {
                return _basePlayerEntity.UploadAvatarTime;
            }
            set
            {
                _basePlayerEntity.UploadAvatarTime = value;
            }
        }

        public string Title
        {
            get
            {
                return _basePlayerEntity.Title;
            }
            set
            {
                _basePlayerEntity.Title = value;
            }
        }

        public uint FightPoint
        {
            get
            {
                return _basePlayerEntity.FightPoint;
            }
            set
            {
                _basePlayerEntity.FightPoint = value;
            }
        }

        public uint PokemonCount
        {
            get
            {
                return _basePlayerEntity.PokemonCount;
            }
            set
            {
                _basePlayerEntity.PokemonCount = value;
            }
        }

        public uint GalleryPokemonCount
        {
            get
            {
                return _basePlayerEntity.GalleryPokemonCount;
            }
            set
            {
                _basePlayerEntity.GalleryPokemonCount = value;
            }
        }

        public int ArenaRank
        {
            get
            {
                return _basePlayerEntity.ArenaRank;
            }
            set
            {
                _basePlayerEntity.ArenaRank = value;
            }
        }

        public DateTime LastActiveTime
        {
            get
            {
                return _basePlayerEntity.LastActiveTime;
            }
            set
            {
                _basePlayerEntity.LastActiveTime = value;
            }
        }

        /// <summary>
        /// 好友度
        /// </summary>
        public int FriendCount
        {
            get
            {
                return _basePlayerEntity.FriendCount;
            }
            set
            {
                _basePlayerEntity.FriendCount = value;
            }
        }

        public uint PlayerFightPoint
        {
            get
            {
                return _basePlayerEntity.PlayerFightPoint;
            }
            set
            {
                _basePlayerEntity.PlayerFightPoint = value;
            }
        }

        /// <summary>
        /// Read-only through this class: there is no setter, so the value comes only from the base
        /// entity's own logic.
        /// </summary>
        public uint TotalFightPoint
        {
            get { return _basePlayerEntity.TotalFightPoint; }
        }

        public Guid GuildId
        {
            get
            {
                return _basePlayerEntity.GuildId;
            }
            set
            {
                _basePlayerEntity.GuildId = value;
            }
        }

        public string GuildName
        {
            get
            {
                return _basePlayerEntity.GuildName;
            }
            set
            {
                _basePlayerEntity.GuildName = value;
            }
        }

        /// <summary>
        /// GuildId, GuildName and GuildUlongId are three separate stored values; changing one here
        /// does not update the others.
        /// </summary>
        public ulong GuildUlongId
        {
            get
            {
                return _basePlayerEntity.GuildUlongId;
            }
            set
            {
                _basePlayerEntity.GuildUlongId = value;
            }
        }

        /// <summary>
        /// 公会贡献值
        /// </summary>
        public ulong GuildContribution
        {
            get
            {
                return _basePlayerEntity.GuildContribution;
            }
            set
            {
                _basePlayerEntity.GuildContribution = value;
            }
        }

        /// <summary>
        /// 历史贡献值
        /// </summary>
        public ulong TotalGuildContributionOfHistory
        {
            get
            {
                return _basePlayerEntity.TotalGuildContributionOfHistory;
            }
            set
            {
                _basePlayerEntity.TotalGuildContributionOfHistory = value;
            }
        }

        public uint Num
        {
            get
            {
                return _basePlayerEntity.Num;
            }
            set
            {
                _basePlayerEntity.Num = value;
            }
        }

        /// <summary>
        /// Equality is whatever the base entity defines. other is passed on as is, so when it is
        /// another PlayerEntity the base entity receives that wrapper, not the wrapper's inner base
        /// entity.
        /// </summary>
        public bool Equals(IBasePlayerEntity other)
        {
            return _basePlayerEntity.Equals(other);
        }

        #endregion

    }
}
