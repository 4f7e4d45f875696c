/*
 * Answers the commit of effort changes: the updated attributes of a Pokemon, its fight point, the
 * player's fight point and the player's GameMoney. Attributes go through PacketUnity. The numbers
 * follow in fixed order, with GameMoney as a 64-bit value.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CCommitEffortChanges)]
    public class PokemonAttributeResponse : ResponseBodyBase
    {
        /// <summary>
        /// Leaves PokemonAttribute unset, so it should be assigned before packing. PackResponseBody
        /// passes it to PacketUnity.Write as it is.
        /// </summary>
        public PokemonAttributeResponse()
            : base()
        {
        }

        public PokemonAttribute PokemonAttribute { get; set; }

        public UInt32 PokemonFightPoint { get; set; }

        public UInt32 PlayerFightPoint { get; set; }

        public UInt64 GameMoney { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            PokemonAttribute = PacketUnity.ReadPokemonAttribute(reader);
            PokemonFightPoint = reader.ReadUInt32();
            PlayerFightPoint = reader.ReadUInt32();
            GameMoney = reader.ReadUInt64();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            PacketUnity.Write(writer, PokemonAttribute);
            writer.Write(PokemonFightPoint);
            writer.Write(PlayerFightPoint);
            writer.Write(GameMoney);
        }
    }
}
