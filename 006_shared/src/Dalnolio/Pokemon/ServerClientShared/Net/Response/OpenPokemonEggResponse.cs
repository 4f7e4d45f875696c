/*
 * Returns the Pokemon produced by opening an egg. The body is a 32-bit count followed by that many
 * Pokemon entities, each read and written through PacketUnity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.COpenPokemonEgg)]
    public class OpenPokemonEggResponse : ResponseBodyBase
    {
        public OpenPokemonEggResponse() : base()
        {
            Pokemons = new List<PokemonEntity>();
        }

        public List<PokemonEntity> Pokemons { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            // The count here is a full Int32, unlike the one-byte counts in other responses. Read
            // items are appended, so unpacking into a list that already holds entries keeps them.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++ i)
            {
                this.Pokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            // Count is an int, so this pairs with the ReadInt32 in UnpackResponseBody.
            writer.Write(Pokemons.Count);
            foreach (var pokemon in this.Pokemons)
            {
                PacketUnity.Write(writer, pokemon);
            }
        }
    }
}
