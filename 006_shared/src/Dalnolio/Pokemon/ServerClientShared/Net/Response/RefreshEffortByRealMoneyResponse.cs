/*
 * Returns the result of rerolling effort values with real money. The body holds the attribute
 * changes, the new attribute totals, the Pokemon's fight point, the player's fight point, the
 * remaining real money and the money delta. The change set and the attributes go through
 * PacketUnity in that order.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CRefreshEffortByRealMoney)]
    public class RefreshEffortByRealMoneyResponse : ResponseBodyBase
    {
        public RefreshEffortByRealMoneyResponse()
            : base()
        {
        }

        public PokemonAttributeChanges Changes { get; set; }

        public PokemonAttribute PokemonAttribute { get; set; }

        public UInt32 PokemonFightPoint { get; set; }

        public UInt32 PlayerFightPoint { get; set; }

        public UInt32 RealMoney { get; set; }

        /// <summary>
        /// A signed amount, unlike the unsigned RealMoney balance. It is read and written as an
        /// Int32.
        /// </summary>
        public Int32 DetaRealMoney { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            Changes = PacketUnity.ReadPokemonAttributeChanges(reader);
            PokemonAttribute = PacketUnity.ReadPokemonAttribute(reader);
            PokemonFightPoint = reader.ReadUInt32();
            PlayerFightPoint = reader.ReadUInt32();
            RealMoney = reader.ReadUInt32();
            DetaRealMoney = reader.ReadInt32();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            // Both objects are defaulted to empty instances when unset, and the defaults are kept
            // on the object. The two PacketUnity writes that follow therefore always have a value
            // to write.
            Changes = Changes ?? new PokemonAttributeChanges();
            PokemonAttribute = PokemonAttribute ?? new PokemonAttribute();
            PacketUnity.Write(writer, Changes);
            PacketUnity.Write(writer, PokemonAttribute);
            writer.Write(PokemonFightPoint);
            writer.Write(PlayerFightPoint);
            writer.Write(RealMoney);
            writer.Write(DetaRealMoney);
        }
    }
}
