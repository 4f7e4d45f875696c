// Part of the game server stand-in: the generate rooms (the recommended rooms, search, create, enter, add a requested
// pokemon, take it back, turn one away, check out). Hatching a room's pokemons (GeneratePokemon) is not answered.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    /// <summary>A generate room: its creator and the creator's pokemon, and the pokemons added to it, by player.</summary>
    public sealed class GenerateRoomPlace
    {
        public ulong Id { get; set; }
        public string Title { get; set; }
        public PlayerState Creator { get; set; }
        public PokemonEntity Pokemon { get; set; }
        public List<KeyValuePair<PlayerState, PokemonEntity>> Requested { get; } = new List<KeyValuePair<PlayerState, PokemonEntity>>();
    }

    public sealed partial class World
    {
        private ulong _lastGenerateRoomId = 1000;

        /// <summary>The open generate rooms, by id.</summary>
        public readonly Dictionary<ulong, GenerateRoomPlace> GenerateRooms = new Dictionary<ulong, GenerateRoomPlace>();

        public ulong NextGenerateRoomId()
        {
            return ++_lastGenerateRoomId;
        }
    }

    public static class GenerateRoomCommands
    {
        /// <summary>How many rooms the recommended list holds at most.</summary>
        private const int RecommendedCount = 5;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.CGetRecommendGenerateRooms, Recommended);
            table.Add(CommandCodes.CQueryGenerateRoom, Query);
            table.Add(CommandCodes.CEnterRoom, Enter);
            table.Add(CommandCodes.CPerpareForCreateRoom, PrepareForCreate);
            table.Add(CommandCodes.CCreateRoom, Create);
            table.Add(CommandCodes.CAddRequestPokemon, AddRequestPokemon);
            table.Add(CommandCodes.CCancelPokemon, context => TakeBack(context, false));
            table.Add(CommandCodes.CKickOffRequestPokemon, context => TakeBack(context, true));
            table.Add(CommandCodes.CCancelRoom, CancelRoom);
        }

        private static PokemonEntity FindPokemon(PlayerState player, Guid id)
        {
            PokemonEntity pokemon;
            return player != null && player.Entity.PokemonInventoryEntity.Pokemons.TryGetValue(id, out pokemon) ? pokemon : null;
        }

        private static GenerateRoomPlace FindRoom(World world, ulong id)
        {
            GenerateRoomPlace room;
            return world.GenerateRooms.TryGetValue(id, out room) ? room : null;
        }

        private static GenerateRoomInfoEntity Info(GenerateRoomPlace room)
        {
            return new GenerateRoomInfoEntity
            {
                RoomId = room.Id, Title = room.Title ?? string.Empty, IsMale = room.Pokemon.IsMale,
                RequestPokemonCount = (byte)room.Requested.Count, CreateBasePlayerEntity = ArenaCommands.BasePlayer(room.Creator)
            };
        }

        private static string MaleGenerateItem(CommandContext context)
        {
            return context.World.NewCoreSetting(null).MaleGenerateItem;
        }

        /// <summary>The player's pokemon goes into a room: it is locked, the player is in the room; a male one takes its item.</summary>
        private static void PutInRoom(CommandContext context, PlayerState player, PokemonEntity pokemon, ulong roomId)
        {
            pokemon.IsLock = true;
            player.Entity.GenerateRoomId = roomId;
            (player.Entity.PokemonsInGenerateRoom ??= new List<Guid>()).Add(pokemon.Id);
            if (pokemon.IsMale)
                player.Entity.ItemInventory.ConsumeItem(MaleGenerateItem(context), 1, default);
        }

        /// <summary>The pokemon leaves its room: unlocked, a male one's item back to its player.</summary>
        private static void TakeOutOfRoom(CommandContext context, PlayerState player, PokemonEntity pokemon)
        {
            pokemon.IsLock = false;
            player.Entity.PokemonsInGenerateRoom?.Remove(pokemon.Id);
            if (player.Entity.PokemonsInGenerateRoom == null || player.Entity.PokemonsInGenerateRoom.Count == 0)
                player.Entity.GenerateRoomId = 0;
            if (pokemon.IsMale)
                player.Entity.ItemInventory.AddItem(MaleGenerateItem(context), 1);
        }

        /// <summary>Up to five open rooms of other players, the newest first.</summary>
        private static ResponseBodyBase Recommended(CommandContext context)
        {
            var player = context.Player;
            if (player == null) return CommandContext.Fail<GetRecommendGenerateRoomsResponse>(GameErrorCode.PlayerNotFound);
            var rooms = context.World.GenerateRooms.Values.Where(r => r.Creator != player).OrderByDescending(r => r.Id).Take(RecommendedCount);
            return new GetRecommendGenerateRoomsResponse { Result = GameErrorCode.Success, GenerateRoomInfos = rooms.Select(Info).ToList() };
        }

        private static ResponseBodyBase Query(CommandContext context)
        {
            var request = context.RequestAs<SimpleUlongRequest>();
            var room = request == null ? null : FindRoom(context.World, request.RoomId);
            return new QueryGenerateRoomResponse { Result = GameErrorCode.Success, Found = room != null, GenerateRoomInfo = room == null ? null : Info(room) };
        }

        /// <summary>
        /// The room as its visitor sees it: the creator and the creator's pokemon, the visitor's own pokemons in it, and
        /// for the creator the others' pokemons; not found (with the visitor's generate items) once the room is gone.
        /// </summary>
        private static ResponseBodyBase Enter(CommandContext context)
        {
            var request = context.RequestAs<SimpleUlongIdRequest>();
            var player = context.Player;
            if (request == null || player == null) return CommandContext.Fail<EnterGenerateRoomResponse>(GameErrorCode.PlayerNotFound);
            var room = FindRoom(context.World, request.Id);
            if (room == null)
                return new EnterGenerateRoomResponse { Result = GameErrorCode.Success, Found = false, MaleGenerateItemCount = player.Entity.ItemInventory.GetItemCount(MaleGenerateItem(context)) };
            var isCreator = room.Creator == player;
            return new EnterGenerateRoomResponse
            {
                Result = GameErrorCode.Success, Found = true, IsCreator = isCreator,
                CreateBasePlayerEntity = ArenaCommands.BasePlayer(room.Creator), CreatePokemonEntity = room.Pokemon,
                SelfPokemonIds = room.Requested.Where(r => r.Key == player).Select(r => r.Value.Id).ToList(),
                OthersAskedPokemons = isCreator
                    ? room.Requested.Where(r => r.Key != player).ToDictionary(r => ArenaCommands.BasePlayer(r.Key), r => r.Value)
                    : null,
                PositionCount = (byte)room.Requested.Count
            };
        }

        /// <summary>The pokemon's generate count goes one up for the GenerateCount.xml row's real money; answers the real money left.</summary>
        private static ResponseBodyBase PrepareForCreate(CommandContext context)
        {
            var request = context.RequestAs<SimpleGuidRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.Id);
            if (pokemon == null) return CommandContext.Fail<SimpleUInt32Response>(GameErrorCode.PokemonNotFound);
            BuyGenerateCount(context, pokemon);
            return new SimpleUInt32Response { Result = GameErrorCode.Success, Number = context.Player.Entity.RealMoney };
        }

        private static void BuyGenerateCount(CommandContext context, PokemonEntity pokemon)
        {
            var row = context.World.Templates.Rows("GenerateCount").FirstOrDefault(r => r.GetInt32("generatenum") == pokemon.CanGeneratePokemonCount + 1);
            context.Player.Entity.RealMoney -= (uint)(row == null ? 0 : row.GetInt64("consumerealmoney"));
            pokemon.CanGeneratePokemonCount++;
        }

        private static ResponseBodyBase Create(CommandContext context)
        {
            var request = context.RequestAs<CreateRoomRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.PokemonId);
            if (pokemon == null) return CommandContext.Fail<CreateRoomResponse>(GameErrorCode.PokemonNotFound);
            var room = new GenerateRoomPlace { Id = context.World.NextGenerateRoomId(), Title = request.Title, Creator = context.Player, Pokemon = pokemon };
            context.World.GenerateRooms.Add(room.Id, room);
            PutInRoom(context, context.Player, pokemon, room.Id);
            return new CreateRoomResponse { Result = GameErrorCode.Success, RoomId = room.Id };
        }

        /// <summary>The player's pokemon joins the room's requested ones (buying a generate count where it has none left).</summary>
        private static ResponseBodyBase AddRequestPokemon(CommandContext context)
        {
            var request = context.RequestAs<GenerateRoomWithPokemonIdRequestPokemonRequest>();
            var pokemon = request == null ? null : FindPokemon(context.Player, request.PokemonId);
            var room = request == null ? null : FindRoom(context.World, request.RoomId);
            if (pokemon == null || room == null) return CommandContext.Fail<AddRequestPokemonResponse>(GameErrorCode.RoomNotFound);
            if (pokemon.CanGeneratePokemonCount <= pokemon.GeneratePokemonCount)
                BuyGenerateCount(context, pokemon);
            room.Requested.Add(new KeyValuePair<PlayerState, PokemonEntity>(context.Player, pokemon));
            PutInRoom(context, context.Player, pokemon, room.Id);
            var entity = context.Player.Entity;
            return new AddRequestPokemonResponse { Result = GameErrorCode.Success, RealMoney = entity.RealMoney, MaleItemLeft = entity.ItemInventory.GetItemCount(MaleGenerateItem(context)) };
        }

        /// <summary>A requested pokemon leaves the room: taken back by its player, or turned away by the creator.</summary>
        private static ResponseBodyBase TakeBack(CommandContext context, bool byCreator)
        {
            var request = context.RequestAs<GenerateRoomWithPokemonIdRequestPokemonRequest>();
            var room = request == null ? null : FindRoom(context.World, request.RoomId);
            var requested = room == null ? default(KeyValuePair<PlayerState, PokemonEntity>)
                : room.Requested.FirstOrDefault(r => r.Value.Id == request.PokemonId && (byCreator ? room.Creator == context.Player : r.Key == context.Player));
            if (requested.Key == null) return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.RoomNotFound);
            room.Requested.Remove(requested);
            TakeOutOfRoom(context, requested.Key, requested.Value);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The creator closes the room: every pokemon in it goes back to its player.</summary>
        private static ResponseBodyBase CancelRoom(CommandContext context)
        {
            var request = context.RequestAs<SimpleUlongIdRequest>();
            var room = request == null ? null : FindRoom(context.World, request.Id);
            if (room == null || room.Creator != context.Player) return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.RoomNotFound);
            context.World.GenerateRooms.Remove(room.Id);
            foreach (var requested in room.Requested)
                TakeOutOfRoom(context, requested.Key, requested.Value);
            TakeOutOfRoom(context, room.Creator, room.Pokemon);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }
    }
}
