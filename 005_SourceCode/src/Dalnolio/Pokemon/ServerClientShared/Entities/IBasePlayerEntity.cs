/*
 * Public profile of a player shared by server and client, with identity, level, guild, ranking and
 * fight-point fields, and equality against other player entities through IEquatable.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IBasePlayerEntity : IEquatable<IBasePlayerEntity>, IEntity
    {
        Guid Id { get; set; }
        bool IsMale { get; set; }

        string TemplateId { get; set; }
        string Name { get; set; }
        byte Level { get; set; }
        uint Exp { get; set; }
        byte VipLevel { get; set; }
        string AvatarIconId { get; set; }
        DateTime UploadAvatarTime { get; set; }
        string Title { get; set; }
        uint FightPoint { get; set; }
        uint PokemonCount { get; set; }
        uint GalleryPokemonCount { get; set; }
        int ArenaRank { get; set; }
        DateTime LastActiveTime { get; set; }

        /// <summary>
        /// Online status takes the server's time as an argument, so callers supply the clock to
        /// compare against.
        /// </summary>
        bool IsOnline(DateTime serverTime);
        int FriendCount { get; set; }
        uint PlayerFightPoint { get; set; }
        /// <summary>
        /// TotalFightPoint is read-only here, unlike the settable FightPoint and PlayerFightPoint,
        /// so only the implementation can produce its value.
        /// </summary>
        uint TotalFightPoint { get; }
        Guid GuildId { get; set; }
        string GuildName { get; set; }
        ulong GuildUlongId { get; set; }
        ulong GuildContribution { get; set; }
        ulong TotalGuildContributionOfHistory { get; set; }
        uint Num { get; set; }
    }
}
