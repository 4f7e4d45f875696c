/*
 * Client wrapper around the shared basic player record: identity, level and experience, VIP level,
 * avatar, title, fight points, counts, arena rank, activity time and guild data. Outside code
 * creates it through FromServer, since the constructor is protected; FromServer stores the server
 * entity, and each property forwards reads and writes to it. The entity decides online status for
 * a server time the caller supplies, and equality between players rests on Id alone.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class BasePlayer : IBasePlayerEntity, IEquatable<IBasePlayerEntity>
    {
        /// <summary>
        /// The wrapper keeps no other player state, so every property's value comes from this
        /// entity.
        /// </summary>
        private BasePlayerEntity _sharedBasePlayerEntity;

        protected BasePlayer()
        { }

        public static BasePlayer FromServer(BasePlayerEntity serverEntity)
        {
            return new BasePlayer() { _sharedBasePlayerEntity = serverEntity };
        }

        public bool IsClientEntity
        {
            // Hard-coded true, independent of the wrapped entity's contents.
            get { return true; }
        }

        public Guid Id
        {
            // Id is the only key Equals uses, so changing it changes which players compare equal
            // to this one.
            get { return this._sharedBasePlayerEntity.Id; }
            set { this._sharedBasePlayerEntity.Id = value; }
        }

        public bool IsMale
        {
            get { return this._sharedBasePlayerEntity.IsMale; }
            set { this._sharedBasePlayerEntity.IsMale = value; }
        }

        public string TemplateId
        {
            get { return this._sharedBasePlayerEntity.TemplateId; }
            set { this._sharedBasePlayerEntity.TemplateId = value; }
        }

        public string Name
        {
            get { return this._sharedBasePlayerEntity.Name; }
            set { this._sharedBasePlayerEntity.Name = value; }
        }

        /// <summary>
        /// A byte, so the level ranges from 0 to 255.
        /// </summary>
        public byte Level
        {
            get { return this._sharedBasePlayerEntity.Level; }
            set { this._sharedBasePlayerEntity.Level = value; }
        }

        public uint Exp
        {
            get { return this._sharedBasePlayerEntity.Exp; }
            set { this._sharedBasePlayerEntity.Exp = value; }
        }

        public byte VipLevel
        {
            get { return this._sharedBasePlayerEntity.VipLevel; }
            set { this._sharedBasePlayerEntity.VipLevel = value; }
        }

        /// <summary>
        /// 玩家的头像ID
        /// </summary>
        public string AvatarIconId
        {
            set { this._sharedBasePlayerEntity.AvatarIconId = value; }
            get { return this._sharedBasePlayerEntity.AvatarIconId; }
        }

        /// <summary>
        /// 上传头像的时间
        /// </summary>
        public DateTime UploadAvatarTime
        {
            set { this._sharedBasePlayerEntity.UploadAvatarTime = value; }
            get { return this._sharedBasePlayerEntity.UploadAvatarTime; }
        }

        public string Title
        {
            get { return this._sharedBasePlayerEntity.Title; }
            set { this._sharedBasePlayerEntity.Title = value; }
        }

        /// <summary>
        /// 战斗力
        /// </summary>
        public uint FightPoint
        {
            get { return this._sharedBasePlayerEntity.FightPoint; }
            set { this._sharedBasePlayerEntity.FightPoint = value; }
        }

        /// <summary>
        /// 英雄数量
        /// </summary>
        public uint PokemonCount
        {
            get { return this._sharedBasePlayerEntity.PokemonCount; }
            set { this._sharedBasePlayerEntity.PokemonCount = value; }
        }

        /// <summary>
        /// 获得同伴数
        /// </summary>
        public uint GalleryPokemonCount
        {
            get { return this._sharedBasePlayerEntity.GalleryPokemonCount; }
            // Stored separately from PokemonCount; this class does not relate the two.
            set { this._sharedBasePlayerEntity.GalleryPokemonCount = value; }
        }

        /// <summary>
        /// 竞技场排名
        /// </summary>
        public int ArenaRank
        {
            get { return this._sharedBasePlayerEntity.ArenaRank; }
            set { this._sharedBasePlayerEntity.ArenaRank = value; }
        }

        #region 在线状态
        public DateTime LastActiveTime
        {
            get { return this._sharedBasePlayerEntity.LastActiveTime; }
            set { this._sharedBasePlayerEntity.LastActiveTime = value; }
        }

        /// <summary>
        /// Passes the caller's server time on to the entity, so the answer depends on which time
        /// the caller supplies; the online rule itself lives in the entity.
        /// </summary>
        public bool IsOnline(DateTime serverTime)
        {
            return this._sharedBasePlayerEntity.IsOnline(serverTime);

        }

        #endregion

        public int FriendCount
        {
            get { return this._sharedBasePlayerEntity.FriendCount; }
            set { this._sharedBasePlayerEntity.FriendCount = value; }
        }
        /// <summary>
        /// 人员战斗力
        /// </summary>
        public uint PlayerFightPoint
        {
            get { return this._sharedBasePlayerEntity.PlayerFightPoint; }
            set { this._sharedBasePlayerEntity.PlayerFightPoint = value; }
        }

        /// <summary>
        /// 总体战斗力
        /// </summary>
        public uint TotalFightPoint
        {
            // Read-only here, so unlike FightPoint and PlayerFightPoint the total cannot be
            // assigned through this class.
            get { return this._sharedBasePlayerEntity.TotalFightPoint; }
        }

        #region 公会ID
        /// <summary>
        /// GuildId, GuildUlongId and GuildName each forward to a separate entity member; setting
        /// one does not update the others in this class.
        /// </summary>
        public Guid GuildId
        {
            get { return this._sharedBasePlayerEntity.GuildId; }
            set { this._sharedBasePlayerEntity.GuildId = value; }
        }
        #endregion

        #region 公会名字
        public String GuildName
        {
            get { return this._sharedBasePlayerEntity.GuildName; }
            set { this._sharedBasePlayerEntity.GuildName = value; }
        }
        #endregion

        #region 公会ulong的ID
        public ulong GuildUlongId
        {
            get { return this._sharedBasePlayerEntity.GuildUlongId; }
            set { this._sharedBasePlayerEntity.GuildUlongId = value; }
        }
        #endregion

        #region 公会贡献值
        /// <summary>
        /// Current and historical contribution are separate values, and setting one here does not
        /// change the other.
        /// </summary>
        public ulong GuildContribution
        {
            get { return this._sharedBasePlayerEntity.GuildContribution; }
            set { this._sharedBasePlayerEntity.GuildContribution = value; }
        }
        #endregion

        #region 历史总贡献
        public ulong TotalGuildContributionOfHistory
        {
            get { return this._sharedBasePlayerEntity.TotalGuildContributionOfHistory; }
            set { this._sharedBasePlayerEntity.TotalGuildContributionOfHistory = value; }
        }
        #endregion

        public uint Num
        {
            get
            {
                return this._sharedBasePlayerEntity.Num;
            }
            set
            {
                this._sharedBasePlayerEntity.Num = value;
            }
        }

        /// <summary>
        /// Compares only Id, so two players with the same Guid are equal even if their names or
        /// levels differ. A null argument returns false before Id is read; two wrappers whose Ids
        /// are the same Guid return true.
        /// </summary>
        public bool Equals(IBasePlayerEntity other)
        {
            if (other == null) return false;
            else return other.Id == Id;
        }
    }
}
