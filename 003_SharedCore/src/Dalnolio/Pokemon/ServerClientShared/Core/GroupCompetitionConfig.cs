/*
 * Caches contest mob templates in a static two-level lookup keyed first by Level and then by
 * SerialNumber. SetGroupCompetitionConfig fills the lookup and GetGroupCompetitionConfig reads it.
 */
using System.Collections.Generic;

using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public static class GroupCompetitionConfig
    {
        // templates
        private static readonly Dictionary<int, Dictionary<int, PokemonContestMobTemplate>> PokemonContestMobTemplates
            = new Dictionary<int, Dictionary<int, PokemonContestMobTemplate>>();

        public static PokemonContestMobTemplate GetGroupCompetitionConfig(int level, int pokemonNum)
        {
            // pokemonNum is matched against the SerialNumber key. A miss on either level returns
            // null rather than throwing.
            if (PokemonContestMobTemplates.ContainsKey(level) &&
                PokemonContestMobTemplates[level].ContainsKey(pokemonNum))
                return PokemonContestMobTemplates[level][pokemonNum];

            return null;
        }

        public static void SetGroupCompetitionConfig(List<PokemonContestMobTemplate> contestMobs)
        {
            foreach (var contestMob in contestMobs)
            {
                if (!PokemonContestMobTemplates.ContainsKey(contestMob.Level))
                    PokemonContestMobTemplates[contestMob.Level] = new Dictionary<int, PokemonContestMobTemplate>();
                // Adds to whatever is already loaded without clearing it; a later template with
                // the same Level and SerialNumber replaces the earlier one.
                PokemonContestMobTemplates[contestMob.Level][contestMob.SerialNumber] = contestMob;
            }
        }
    }
}
