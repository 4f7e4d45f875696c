/*
 * Carries a guild shop purchase result: contribution used and contribution remaining, as two
 * 64-bit values, then a byte-counted list of granted Pokemon entities.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CBuyGuildShop)]
    public class BuyGuildShop : ResponseBodyBase
    {

        public List<PokemonEntity> AddPokemons { get; set; }


        public ulong UseContribution { get; set; }
        public ulong Contribution { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            UseContribution = reader.ReadUInt64();
            Contribution = reader.ReadUInt64();
            // No constructor creates the list, so both directions substitute an empty one; a null
            // list therefore packs as a zero count.
            AddPokemons = AddPokemons ?? new List<PokemonEntity>();
            var count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                AddPokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(UseContribution);
            writer.Write(Contribution);
            AddPokemons = AddPokemons ?? new List<PokemonEntity>();
            // The list must hold at most 255 entries for the one-byte count to match.
            writer.Write((byte)AddPokemons.Count);
            foreach (var item in AddPokemons)
            {
                PacketUnity.Write(writer, item);
            }
        }
    }
}
