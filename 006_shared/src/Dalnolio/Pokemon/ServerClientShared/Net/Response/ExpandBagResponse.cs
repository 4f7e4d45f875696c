/*
 * Returns the player's real money and the new bag cell count after expanding either the pokemon
 * bag or the equipment bag. Both commands share this one layout.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CExpandPokemonBag, CommandCodes.CExpandPlayerEquipmentBag)]
    public class ExpandBagResponse : ResponseBodyBase
    {
        public ExpandBagResponse() { }
        public uint RealMoney { get; set; }
        /// <summary>
        /// Sent as 16 bits, so values range from 0 to 65535.
        /// </summary>
        public ushort BagCellCount { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.RealMoney = reader.ReadUInt32();
            this.BagCellCount = reader.ReadUInt16();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.RealMoney);
            writer.Write(this.BagCellCount);
        }
    }
}
