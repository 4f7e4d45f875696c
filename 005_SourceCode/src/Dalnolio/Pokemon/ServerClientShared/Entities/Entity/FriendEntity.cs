/*
 * Pairs a copy of a player's public data with a date. FromIBasePlayerEntity reads each property of
 * any IBasePlayerEntity into a new BasePlayerEntity made by CreateForNet, then wraps that copy.
 * The friend therefore holds its own object, not the source, so later changes to the source don't
 * show up in the friend.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;

    /// <summary>
    /// Friend
    /// </summary>
    public class FriendEntity : IFriendEntity<BasePlayerEntity>
    {
        public bool IsClientEntity
        {
            get { return false; }
        }

        /// <summary>
        /// The friend
        /// </summary>
        public BasePlayerEntity PlayerEntity { get; set; }

        /// <summary>
        /// Date of becoming friends (or of applying)
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Friend made of a player known by its public info
        /// </summary>
        public static FriendEntity FromIBasePlayerEntity(IBasePlayerEntity player, DateTime date)
        {
            // PlayerEntity must be the concrete BasePlayerEntity, so a fresh one is filled here,
            // and any IBasePlayerEntity implementation can serve as the source.
            var entity = BasePlayerEntity.CreateForNet();
            // A null player throws here on the first read. Every settable property of
            // BasePlayerEntity is copied. IsOnline and TotalFightPoint need no copy because they
            // are computed from LastActiveTime, FightPoint and PlayerFightPoint. A property added
            // to BasePlayerEntity must also be added here, or friends will carry its default
            // value.
            entity.Id = player.Id;
            entity.IsMale = player.IsMale;
            entity.TemplateId = player.TemplateId;
            entity.Name = player.Name;
            entity.Level = player.Level;
            entity.Exp = player.Exp;
            entity.VipLevel = player.VipLevel;
            entity.AvatarIconId = player.AvatarIconId;
            entity.UploadAvatarTime = player.UploadAvatarTime;
            entity.Title = player.Title;
            entity.FightPoint = player.FightPoint;
            entity.PokemonCount = player.PokemonCount;
            entity.GalleryPokemonCount = player.GalleryPokemonCount;
            entity.ArenaRank = player.ArenaRank;
            entity.LastActiveTime = player.LastActiveTime;
            entity.FriendCount = player.FriendCount;
            entity.PlayerFightPoint = player.PlayerFightPoint;
            entity.GuildId = player.GuildId;
            entity.GuildName = player.GuildName;
            entity.GuildUlongId = player.GuildUlongId;
            entity.GuildContribution = player.GuildContribution;
            entity.TotalGuildContributionOfHistory = player.TotalGuildContributionOfHistory;
            entity.Num = player.Num;

            // The date is stored exactly as the caller passed it.
            return new FriendEntity
            {
                PlayerEntity = entity,
                Date = date
            };
        }
    }
}
