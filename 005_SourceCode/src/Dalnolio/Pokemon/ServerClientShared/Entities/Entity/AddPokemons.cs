/*
 * Holds a batch of pokemon entities to be added, starting from an empty list.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Add pokemons
    /// </summary>
    public class AddPokemons
    {
        /// <summary>
        /// Pokemon entities
        /// </summary>
        public List<PokemonEntity> PokemonEntities { get; set; }

        public AddPokemons()
        {
            // An empty list, not null, means there are no pokemons to add.
            this.PokemonEntities = new List<PokemonEntity>();
        }
    }
}
