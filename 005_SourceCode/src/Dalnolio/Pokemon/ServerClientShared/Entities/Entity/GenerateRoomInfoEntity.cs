namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    /// <summary>
    /// Generate room as listed to players
    /// </summary>
    public class GenerateRoomInfoEntity
    {
        public ulong RoomId { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Sex of the creator's pokemon
        /// </summary>
        public bool IsMale { get; set; }

        /// <summary>
        /// Held in a byte, so at most 255 pokemons can be requested.
        /// </summary>
        public byte RequestPokemonCount { get; set; }

        /// <summary>
        /// Public profile of the player who created the room.
        /// </summary>
        public BasePlayerEntity CreateBasePlayerEntity { get; set; }
    }
}
