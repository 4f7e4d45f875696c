// Part of the game server stand-in: guilds (create, recommend, search and join, members, the president's management,
// check in, donate, the guild shop, quit).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    /// <summary>A guild of one server: its entity (what the client is sent) and who is in it.</summary>
    public sealed class GuildState
    {
        internal GuildState(string serverPath, GuildEntity entity)
        {
            ServerPath = serverPath;
            Entity = entity;
            MemberIds = new List<Guid>();
            VicePresidentIds = new List<Guid>();
        }

        public string ServerPath { get; private set; }
        public GuildEntity Entity { get; private set; }
        public List<Guid> MemberIds { get; private set; }
        public List<Guid> VicePresidentIds { get; private set; }
    }

    public static class GuildCommands
    {
        /// <summary>The first short id a guild is shown with; each new guild takes the next.</summary>
        private const ulong FirstGuildULongId = 10001;

        /// <summary>What a check in gives the player and the guild (no template holds it).</summary>
        private const ulong CheckInContribution = 10;

        /// <summary>At most this many guilds are recommended.</summary>
        private const int RecommendCount = 10;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.CreateGuild, CreateGuild);
            table.Add(CommandCodes.EnterGuild, EnterGuild);
            table.Add(CommandCodes.GetRecommendGuilds, GetRecommendGuilds);
            table.Add(CommandCodes.JoinGuild, JoinGuild);
            table.Add(CommandCodes.IdSearchGuild, IdSearchGuild);
            table.Add(CommandCodes.GetMemberList, GetMemberList);
            table.Add(CommandCodes.KickMember, KickMember);
            table.Add(CommandCodes.ManagePrivilege, ManagePrivilege);
            table.Add(CommandCodes.ChangePresident, ChangePresident);
            table.Add(CommandCodes.SetFightPointLimit, SetFightPointLimit);
            table.Add(CommandCodes.EditGuildAnnouncement, EditGuildAnnouncement);
            table.Add(CommandCodes.GuildCheckIn, GuildCheckIn);
            table.Add(CommandCodes.GuildDonation, GuildDonation);
            table.Add(CommandCodes.BuyGuildShop, BuyGuildShop);
            table.Add(CommandCodes.QuitGuild, QuitGuild);
        }

        /// <summary>The guild the player is in, or null.</summary>
        public static GuildState GuildOf(World world, PlayerState player)
        {
            return player == null ? null : world.Guilds.FirstOrDefault(g => g.MemberIds.Contains(player.Id));
        }

        /// <summary>A guild of the request's name, level 1, the player its president and only member; pays createguildconsume (NotEnoughRealMoney if short).</summary>
        private static ResponseBodyBase CreateGuild(CommandContext context)
        {
            var player = context.Player;
            var request = context.RequestAs<SimpleStringRequest>();
            if (player == null || request == null)
                return Fail<CreateGuildResponse>(context, GameErrorCode.ArgumentInvalid);
            if (context.World.Guilds.Any(g => g.ServerPath == context.ServerPath && g.Entity.Name == request.Name))
                return Fail<CreateGuildResponse>(context, GameErrorCode.TheGuildNameHasBeenUsed);
            var consume = context.World.NewCoreSetting(null).CreateGuildConsume;
            if (player.Entity.RealMoney < consume)
                return Fail<CreateGuildResponse>(context, GameErrorCode.NotEnoughRealMoney);

            var entity = GuildEntity.CreateForNet();
            entity.Id = Guid.NewGuid();
            entity.GuildULongId = FirstGuildULongId + (ulong)context.World.Guilds.Count;
            entity.PresidentId = player.Id;
            entity.Level = 1;
            entity.Name = request.Name;
            entity.Title = string.Empty;
            var guild = new GuildState(context.ServerPath, entity);
            context.World.Guilds.Add(guild);
            AddMember(guild, player);

            player.Entity.RealMoney -= consume;
            return new CreateGuildResponse { Result = GameErrorCode.Success, GuildEntity = entity, RealMoney = player.Entity.RealMoney };
        }

        /// <summary>The player's guild, if any.</summary>
        private static ResponseBodyBase EnterGuild(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            return new EnterGuildResponse
            {
                Result = GameErrorCode.Success,
                CanEnterGuild = true,
                HasGuild = guild != null,
                GuildEntity = guild == null ? null : guild.Entity
            };
        }

        /// <summary>The server's guilds, the ten newest first.</summary>
        private static ResponseBodyBase GetRecommendGuilds(CommandContext context)
        {
            return new GetRecommendGuildsResponse
            {
                Result = GameErrorCode.Success,
                RecommendGuildEntities = context.World.Guilds.Where(g => g.ServerPath == context.ServerPath)
                    .Reverse().Take(RecommendCount).Select(g => g.Entity).ToList()
            };
        }

        private static ResponseBodyBase JoinGuild(CommandContext context)
        {
            var request = context.RequestAs<SimpleGuidRequest>();
            return Join(context, request == null ? null : context.World.Guilds.FirstOrDefault(g => g.Entity.Id == request.Id));
        }

        private static ResponseBodyBase IdSearchGuild(CommandContext context)
        {
            var request = context.RequestAs<SimpleUlongIdRequest>();
            return Join(context, request == null ? null : context.World.Guilds.FirstOrDefault(g =>
                g.ServerPath == context.ServerPath && g.Entity.GuildULongId == request.Id));
        }

        /// <summary>The player joins the guild (GuildNotFound if there is none, NotReachTheFightPointLimiteOfGuild below its fight point condition).</summary>
        private static ResponseBodyBase Join(CommandContext context, GuildState guild)
        {
            var player = context.Player;
            if (player == null || guild == null)
                return Fail<SimpleGuildResponse>(context, GameErrorCode.GuildNotFound);
            if (player.Entity.TotalFightPoint < guild.Entity.JoinInFightPointLimit)
                return Fail<SimpleGuildResponse>(context, GameErrorCode.NotReachTheFightPointLimiteOfGuild);
            AddMember(guild, player);
            return new SimpleGuildResponse { Result = GameErrorCode.Success, GuildEntity = guild.Entity };
        }

        /// <summary>The members' public info, the president and the vice presidents.</summary>
        private static ResponseBodyBase GetMemberList(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            if (guild == null)
                return Fail<ViewGuildMembersResponse>(context, GameErrorCode.NoGuild);
            return new ViewGuildMembersResponse
            {
                Result = GameErrorCode.Success,
                PresidentId = guild.Entity.PresidentId,
                VicePresisdentIds = new List<Guid>(guild.VicePresidentIds),
                Memebers = guild.MemberIds.Select(id => ToBasePlayer(context.World.FindPlayer(id).Entity)).ToList()
            };
        }

        private static ResponseBodyBase KickMember(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            var request = context.RequestAs<SimpleGuidListRequest>();
            if (guild == null || request == null)
                return Fail<ErrorCodeResponse>(context, GameErrorCode.NoGuild);
            foreach (var id in request.Ids)
                RemoveMember(context.World, guild, id);
            return Success();
        }

        private static ResponseBodyBase ManagePrivilege(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            var request = context.RequestAs<ChangePostTitleRequest>();
            if (guild == null || request == null)
                return Fail<ErrorCodeResponse>(context, GameErrorCode.NoGuild);
            guild.VicePresidentIds.Remove(request.Id);
            if (request.PostOperation == ChangeTitleOfGuildMember.Promote)
                guild.VicePresidentIds.Add(request.Id);
            return Success();
        }

        private static ResponseBodyBase ChangePresident(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            var request = context.RequestAs<SimpleGuidRequest>();
            if (guild == null || request == null)
                return Fail<ErrorCodeResponse>(context, GameErrorCode.NoGuild);
            guild.Entity.PresidentId = request.Id;
            guild.VicePresidentIds.Remove(request.Id);
            return Success();
        }

        private static ResponseBodyBase SetFightPointLimit(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            var request = context.RequestAs<SimpleUInt32Request>();
            if (guild == null || request == null)
                return Fail<ErrorCodeResponse>(context, GameErrorCode.NoGuild);
            guild.Entity.JoinInFightPointLimit = request.Number;
            return Success();
        }

        private static ResponseBodyBase EditGuildAnnouncement(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            var request = context.RequestAs<SimpleStringRequest>();
            if (guild == null || request == null)
                return Fail<ErrorCodeResponse>(context, GameErrorCode.NoGuild);
            guild.Entity.Title = request.Name ?? string.Empty;
            return Success();
        }

        /// <summary>Today's check in: the player and the guild gain CheckInContribution.</summary>
        private static ResponseBodyBase GuildCheckIn(CommandContext context)
        {
            var player = context.Player;
            var guild = GuildOf(context.World, player);
            if (guild == null)
                return Fail<GuildCheckInResponse>(context, GameErrorCode.NoGuild);
            player.Entity.LastGuildCheckInTime = DateTime.Now;
            AddContribution(player, guild, CheckInContribution, CheckInContribution);
            return new GuildCheckInResponse
            {
                Result = GameErrorCode.Success,
                LastCheckInTime = player.Entity.LastGuildCheckInTime,
                AddContribution = CheckInContribution,
                Contribution = player.Entity.GuildContribution,
                AddTotalContribution = CheckInContribution,
                TotalContribution = guild.Entity.TotalContribution,
                Level = guild.Entity.Level
            };
        }

        /// <summary>A donation as the Guild.xml row of the guild's level says: its cost in real money (NotEnoughRealMoney if short) and what it gives.</summary>
        private static ResponseBodyBase GuildDonation(CommandContext context)
        {
            var player = context.Player;
            var guild = GuildOf(context.World, player);
            if (guild == null)
                return Fail<GuildDonationResponse>(context, GameErrorCode.NoGuild);
            var row = context.World.Templates.Rows("Guild").FirstOrDefault(r => r.GetInt64("level") == guild.Entity.Level);
            var consume = row == null ? 0u : (uint)row.GetInt64("donationconsumerealmoney");
            var addPlayer = row == null ? 0ul : (ulong)row.GetInt64("donationawardplayercontribution");
            var addGuild = row == null ? 0ul : (ulong)row.GetInt64("donationawardguildcontribution");

            var now = DateTime.Now;
            var entity = player.Entity;
            if (entity.RealMoney < consume)
                return Fail<GuildDonationResponse>(context, GameErrorCode.NotEnoughRealMoney);
            entity.HasDonatedCountToday = (byte)(entity.LastDonationTime.Date == now.Date ? entity.HasDonatedCountToday + 1 : 1);
            entity.LastDonationTime = now;
            entity.RealMoney -= consume;
            AddContribution(player, guild, addPlayer, addGuild);
            return new GuildDonationResponse
            {
                Result = GameErrorCode.Success,
                HasDonatedCountToday = entity.HasDonatedCountToday,
                LastDonationTime = now,
                RealMoneyLeft = entity.RealMoney,
                AddContribution = addPlayer,
                Contribution = entity.GuildContribution,
                AddTotalContribution = addGuild,
                TotalContribution = guild.Entity.TotalContribution,
                Level = guild.Entity.Level
            };
        }

        /// <summary>
        /// Buys a GuildShop.xml row (GuildShopNotFound if none) with guild contribution: a pokemon template gives
        /// count new pokemons (sent back), an item adds count to the player's items.
        /// </summary>
        private static ResponseBodyBase BuyGuildShop(CommandContext context)
        {
            var player = context.Player;
            var request = context.RequestAs<SimpleStringRequest>();
            var row = request == null ? null : context.World.Templates.Find("GuildShop", request.Name);
            if (player == null || row == null)
                return Fail<BuyGuildShop>(context, GameErrorCode.GuildShopNotFound);
            var entity = player.Entity;
            var price = (ulong)row.GetInt64("contribution");
            entity.GuildContribution = entity.GuildContribution >= price ? entity.GuildContribution - price : 0;

            var itemId = row.Get("itemid");
            var count = Math.Max(1, row.GetInt32("count", 1));
            var pokemons = new List<PokemonEntity>();
            var pokemonTemplate = context.World.Templates.Find("Pokemon", itemId);
            for (var i = 0; pokemonTemplate != null && i < count; i++)
            {
                var pokemon = PokemonEntity.CreateForNet();
                pokemon.Id = Guid.NewGuid();
                pokemon.TemplateId = itemId;
                pokemon.Level = 1;
                pokemon.IsMale = entity.IsMale;
                pokemon.CreateTime = DateTime.Now;
                for (var s = 0; s < pokemonTemplate.GetByte("skillcount"); s++)
                    pokemon.SkillLevels.Add(0);
                entity.PokemonInventoryEntity.Pokemons.Add(pokemon.Id, pokemon);
                entity.PokemonCount++;
                pokemons.Add(pokemon);
            }
            if (pokemonTemplate == null)
            {
                TemplateWithCount item;
                if (!entity.ItemInventory.Items.TryGetValue(itemId, out item))
                    entity.ItemInventory.Items[itemId] = item = new TemplateWithCount { TemplateId = itemId };
                item.Count += count;
            }
            return new BuyGuildShop { Result = GameErrorCode.Success, UseContribution = price, Contribution = entity.GuildContribution, AddPokemons = pokemons };
        }

        /// <summary>The player leaves the guild; the last one to leave ends it.</summary>
        private static ResponseBodyBase QuitGuild(CommandContext context)
        {
            var guild = GuildOf(context.World, context.Player);
            if (guild == null)
                return Fail<ErrorCodeResponse>(context, GameErrorCode.NoGuild);
            RemoveMember(context.World, guild, context.Player.Id);
            return Success();
        }

        private static void AddMember(GuildState guild, PlayerState player)
        {
            guild.MemberIds.Add(player.Id);
            guild.Entity.MemberCount = (ushort)guild.MemberIds.Count;
            player.Entity.GuildId = guild.Entity.Id;
            player.Entity.GuildName = guild.Entity.Name;
            player.Entity.GuildUlongId = guild.Entity.GuildULongId;
        }

        private static void RemoveMember(World world, GuildState guild, Guid id)
        {
            if (!guild.MemberIds.Remove(id))
                return;
            guild.VicePresidentIds.Remove(id);
            guild.Entity.MemberCount = (ushort)guild.MemberIds.Count;
            if (guild.MemberIds.Count == 0)
                world.Guilds.Remove(guild);
            var player = world.FindPlayer(id);
            if (player == null)
                return;
            player.Entity.GuildId = Guid.Empty;
            player.Entity.GuildName = string.Empty;
            player.Entity.GuildUlongId = 0;
        }

        private static void AddContribution(PlayerState player, GuildState guild, ulong addPlayer, ulong addGuild)
        {
            player.Entity.GuildContribution += addPlayer;
            player.Entity.TotalGuildContributionOfHistory += addPlayer;
            guild.Entity.TotalContribution += addGuild;
        }

        /// <summary>The player's public info (what a member list shows).</summary>
        internal static BasePlayerEntity ToBasePlayer(PlayerEntity player)
        {
            var entity = BasePlayerEntity.CreateForNet();
            foreach (var property in typeof(BasePlayerEntity).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanWrite)
                    property.SetValue(entity, typeof(PlayerEntity).GetProperty(property.Name).GetValue(player));
            }
            return entity;
        }

        private static ErrorCodeResponse Success()
        {
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        private static T Fail<T>(CommandContext context, GameErrorCode error) where T : ResponseBodyBase, new()
        {
            if (!context.RequireAccount())
                return null;
            var body = (T)DefaultBodies.Create(typeof(T));
            body.Result = error;
            return body;
        }
    }
}
