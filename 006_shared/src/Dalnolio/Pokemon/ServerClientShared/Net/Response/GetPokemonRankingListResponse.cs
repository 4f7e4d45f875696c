/*
 * Sends a pokemon ranking as a one-byte count, then for each entry a pokemon entity followed by an
 * owner string. Pokemons keeps the entries in stream order. PokemonOwners maps each pokemon's Id
 * to its owner string.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetPokemonRankingList)]
    public class GetPokemonRankingListResponse : ResponseBodyBase
    {
        public GetPokemonRankingListResponse()
        {
            Pokemons = new List<PokemonEntity>();
            PokemonOwners = new Dictionary<System.Guid, string>();
        }

        public List<PokemonEntity> Pokemons { get; set; }

        public Dictionary<System.Guid, string> PokemonOwners { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            byte countOfTotalPlayer = reader.ReadByte();
            for (int index = 0; index < countOfTotalPlayer; index++)
            {
                PokemonEntity pokemonEntity = PacketUnity.ReadPokemonEntity(reader);
                Pokemons.Add(pokemonEntity);
                // The owner string sits right after its pokemon entity, so these two reads must
                // stay in this order. A repeated pokemon Id makes Add throw.
                PokemonOwners.Add(pokemonEntity.Id, reader.ReadString());
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write((byte)Pokemons.Count);
            foreach (PokemonEntity each in Pokemons)
            {
                PacketUnity.Write(writer, each);
                // Every pokemon in the list needs an entry in PokemonOwners under its Id, or the
                // indexer throws KeyNotFoundException.
                writer.Write(PokemonOwners[each.Id]);
            }
        }
    }
}
