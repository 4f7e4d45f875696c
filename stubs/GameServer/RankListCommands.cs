// Part of the game server stand-in: the rank lists (arena ranking, pokemon fight points, gallery, diamonds from red envelopes).
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class RankListCommands
    {
        /// <summary>How many rows a rank list carries.</summary>
        private const int ListLength = 50;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.Client_GetPlayerRankingList, GetPlayerRankingList);
            table.Add(CommandCodes.Client_GetPokemonRankingList, GetPokemonRankingList);
            table.Add(CommandCodes.Client_GetGalleryRankingList, GetGalleryRankingList);
            table.Add(CommandCodes.Client_GetRedEnvelopeRankingList, GetRedEnvelopeRankingList);
        }

        /// <summary>The arena ranking's first places, and the player's own arena rank (0: not in the arena).</summary>
        private static ResponseBodyBase GetPlayerRankingList(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<GetPlayerRankingListResponse>(GameErrorCode.PlayerNotFound);
            var world = context.World;
            var response = new GetPlayerRankingListResponse { Result = GameErrorCode.Success };
            foreach (var place in world.ArenaRanking.Take(ListLength))
            {
                var entity = ArenaCommands.BasePlayer(world, place);
                response.Players[entity.ArenaRank] = entity;
            }
            var own = world.ArenaRanking.FirstOrDefault(p => p.Player == player);
            response.ArenaRank = own == null ? 0 : world.ArenaRankOf(own);
            return response;
        }

        /// <summary>The pokemons of the server's players with the most fight points, with their owners' names.</summary>
        private static ResponseBodyBase GetPokemonRankingList(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var response = new GetPokemonRankingListResponse { Result = GameErrorCode.Success };
            var owned = context.World.Players
                .Where(p => string.Equals(p.ServerPath, context.ServerPath, System.StringComparison.OrdinalIgnoreCase))
                .SelectMany(p => p.Entity.PokemonInventoryEntity.Pokemons.Values.Select(pokemon => new { Owner = p.Entity.Name, Pokemon = pokemon }))
                .OrderByDescending(o => o.Pokemon.PokemonFightPoint).ThenByDescending(o => o.Pokemon.Level)
                .Take(ListLength);
            foreach (var o in owned)
            {
                response.Pokemons.Add(o.Pokemon);
                response.PokemonOwners[o.Pokemon.Id] = o.Owner ?? string.Empty;
            }
            return response;
        }

        /// <summary>The server's players with the most pokemons in their gallery.</summary>
        private static ResponseBodyBase GetGalleryRankingList(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var response = new GetGalleryRankingListResponse { Result = GameErrorCode.Success };
            response.Players.AddRange(context.World.Players
                .Where(p => string.Equals(p.ServerPath, context.ServerPath, System.StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(p => p.Entity.GalleryPokemonCount).ThenByDescending(p => p.Entity.Level)
                .Take(ListLength)
                .Select(ArenaCommands.BasePlayer));
            return response;
        }

        /// <summary>The server's players who got the most diamonds from red envelopes.</summary>
        private static ResponseBodyBase GetRedEnvelopeRankingList(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var world = context.World;
            var response = new GetRedEnvelopeRankingListResponse { Result = GameErrorCode.Success };
            foreach (var got in world.RedEnvelopeDiamonds.OrderByDescending(g => g.Value).Take(ListLength))
            {
                var player = world.FindPlayer(got.Key);
                if (player == null || !string.Equals(player.ServerPath, context.ServerPath, System.StringComparison.OrdinalIgnoreCase))
                    continue;
                response.Players.Add(new RedEnvelopeEntity { Player = ArenaCommands.BasePlayer(player), Count = got.Value });
            }
            return response;
        }
    }
}
