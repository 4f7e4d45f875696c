/*
 * Holds Pokemon level-up templates keyed by level and looks up the experience cap for a level.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core {
	public static class PokemonConfig {
		private static readonly Dictionary<byte, PokemonLevelUpTemplate> PokemonLevelUpTemplates = new Dictionary<byte, PokemonLevelUpTemplate>();

		public static uint GetPokemonLevelUpExperice(byte level) {
			return PokemonLevelUpTemplates[level].CurrentLevelMaxExp;
		}

		public static void SetPokemonConfig(List<PokemonLevelUpTemplate> pokemonLevelUp) {
			foreach (var pokemonLevelUpTemplate in pokemonLevelUp) {
				// Later entries for a level overwrite earlier ones, and levels not in the list
				// keep their old templates.
				PokemonLevelUpTemplates[pokemonLevelUpTemplate.Level] = pokemonLevelUpTemplate;
			}
		}
	}
}
