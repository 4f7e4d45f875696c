/*
 * Carries a Pokemon's new fight point, level and experience after it eats an experience potion,
 * plus the player's overall fight point.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CEatExpPotion)]
    public class EatExpPotionResponse : ResponseBodyBase
    {
        public EatExpPotionResponse() { }
        public uint PokemonFightPoint { get; set; }
        public byte PokemonLevel { get; set; }
        public uint PokemonExp { get; set; }
        public uint PlayerFightPoint { get; set; }
        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Reads the four values in the same order and widths the writer uses, 32-bit, byte,
            // 32-bit, 32-bit; changing one side requires changing the other.
            PokemonFightPoint = reader.ReadUInt32();
            PokemonLevel = reader.ReadByte();
            PokemonExp = reader.ReadUInt32();
            PlayerFightPoint = reader.ReadUInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(PokemonFightPoint);
            writer.Write(PokemonLevel);
            writer.Write(PokemonExp);
            writer.Write(PlayerFightPoint);
        }
    }
}
