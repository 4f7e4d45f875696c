/*
 * Describes one fought battle: both sides' FightPokemonInfo lists, buff actions applied before the
 * first round, and the ordered Round list, each round holding PokemonAction entries. It also holds
 * the outcome flags, the enemy name and a stage or destiny id. The constructor sets the lists, the
 * name and the id, so none of them starts null.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity {
    public class Record {
        public Record() {
            PlayerFightPokemonInfos = new List<FightPokemonInfo>();
            EnemyFightPokemonsInfos = new List<FightPokemonInfo>();
            Rounds = new List<Round>();
            AddBuffBeforeRound = new List<PokemonAction>();
            EnemeyName = string.Empty;
            StageOrDestinyId = 0;
        }
        public List<FightPokemonInfo> PlayerFightPokemonInfos { get; set; }
        public List<FightPokemonInfo> EnemyFightPokemonsInfos { get; set; }
        public List<Round> Rounds { get; set; }
        public List<PokemonAction> AddBuffBeforeRound { get; set; }
        /// <summary>
        /// Win and Escaped are separate flags, so nothing here stops both from being set.
        /// </summary>
        public bool Win { get; set; }
        public bool Escaped { get; set; }
        public string EnemeyName { get; set; }
        /// <summary>
        /// As a byte, this id is limited to 0–255.
        /// </summary>
        public byte StageOrDestinyId { get; set; }
    }
}
