/*
 * One battle round as an ordered list of PokemonAction entries; the list starts empty.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity {
    public class Round {
        public Round() {
            PokemonActions = new List<PokemonAction>();
        }
        public List<PokemonAction> PokemonActions { get; set; }
    }
}
