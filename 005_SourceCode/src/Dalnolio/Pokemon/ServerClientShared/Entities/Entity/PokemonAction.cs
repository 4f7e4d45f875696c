/*
 * Groups the CastAction entries for one entry of a Round or of Record.AddBuffBeforeRound, starting
 * with an empty list.
 */
using System.Collections.Generic;
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity {
    public class PokemonAction {
        public PokemonAction() {
            Actions = new List<CastAction>();
        }
        public List<CastAction> Actions { get; set; }
    }
}
