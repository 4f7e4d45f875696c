/*
 * Carries a list of pokemon entities to the client, packed as a one-byte count followed by each
 * entity in PacketUnity's format. Unpacking always starts a new list, so entities from an earlier
 * read are dropped.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CViewAttackOrDefensePokemons)]
    public class ViewAttackOrDefensePokemonsResponse : ResponseBodyBase
    {
        public ViewAttackOrDefensePokemonsResponse()
        {
            Pokemons = new List<PokemonEntity>();
        }

        public List<PokemonEntity> Pokemons { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.Pokemons = new List<PokemonEntity>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.Pokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null list is packed as a zero count. The count goes out as a single byte, and
            // UnpackResponseBody reads it back with ReadByte.
            this.Pokemons = this.Pokemons ?? new List<PokemonEntity>();
            writer.Write((byte)this.Pokemons.Count);
            foreach (var pokemon in this.Pokemons)
            {
                PacketUnity.Write(writer, pokemon);
            }
        }
    }
}
