/*
 * Holds a player's public data as settable properties, plus three computed members. The
 * constructor is private, so outside code gets blank instances through CreateForNet and fills
 * them. IsOnline compares the last active time with a limit from OperatorBase.CoreSetting,
 * TotalFightPoint adds the two fight points, and Equals treats two entities as the same player
 * when their Ids match.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Core;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    /// <summary>
    /// 玩家的公开信息(好友、排行、公会成员等看到的玩家)
    /// </summary>
    public class BasePlayerEntity : IBasePlayerEntity
    {
        /// <summary>
        /// Private: code outside the class builds instances only through CreateForNet.
        /// </summary>
        private BasePlayerEntity()
        {
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public Guid Id { get; set; }

        public bool IsMale { get; set; }

        public string TemplateId { get; set; }

        public string Name { get; set; }

        public byte Level { get; set; }

        public uint Exp { get; set; }

        public byte VipLevel { get; set; }

        public string AvatarIconId { get; set; }

        public DateTime UploadAvatarTime { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// 出战宝可梦的战斗力
        /// </summary>
        public uint FightPoint { get; set; }

        public uint PokemonCount { get; set; }

        public uint GalleryPokemonCount { get; set; }

        public int ArenaRank { get; set; }

        public DateTime LastActiveTime { get; set; }

        /// <summary>
        /// 最近活跃时间在最长离线时间之内即为在线
        /// </summary>
        public bool IsOnline(DateTime serverTime)
        {
            // Example: with a limit of 300 seconds, a player last active 300 seconds before
            // serverTime is online and one last active 301 seconds before is offline. A
            // LastActiveTime later than serverTime gives a negative span and also counts as
            // online.
            return (serverTime - LastActiveTime).TotalSeconds <= OperatorBase.CoreSetting.MaxOutLineTimeInSecond;
        }

        public int FriendCount { get; set; }

        /// <summary>
        /// 训练师本身的战斗力
        /// </summary>
        public uint PlayerFightPoint { get; set; }

        public uint TotalFightPoint
        {
            // Computed on each read and never stored. Example: FightPoint 1200 and
            // PlayerFightPoint 300 give 1500.
            get { return FightPoint + PlayerFightPoint; }
        }

        public Guid GuildId { get; set; }

        public string GuildName { get; set; }

        public ulong GuildUlongId { get; set; }

        public ulong GuildContribution { get; set; }

        public ulong TotalGuildContributionOfHistory { get; set; }

        public uint Num { get; set; }

        public bool Equals(IBasePlayerEntity other)
        {
            // Identity is the Id alone, so two entities with the same Id but different names or
            // levels are equal, and null is never equal.
            return other != null && Id == other.Id;
        }

        /// <summary>
        /// Returns an entity with every property at its default, for the caller to fill.
        /// </summary>
        public static BasePlayerEntity CreateForNet()
        {
            return new BasePlayerEntity();
        }
    }
}
