namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    /// <summary>
    /// Opens the generate room screen; from a pokemon's details it brings the pokemon to create a room with.
    /// </summary>
    public class CreateGenerateRoomParameter : IUIParameter
    {
        public bool IsFromPokemonDetails { get; set; }

        /// <summary>
        /// Fully qualified because Pokemon alone would resolve to the Dalnolio.Pokemon namespace.
        /// </summary>
        public Entities.Pokemon Pokemon { get; set; }
    }
}
