/*
 * Holds a starting player character: name, gender, icons, attribute, initial level, pokemon and
 * equipment, and raw skill strings. The derived properties parse those strings on every read.
 * ParseSkillValues splits Skills or LearnSkillConsume into entries with TemplateLists.Split, then
 * splits each entry on '|'. The two skill maps take the first part as the skill id and parse the
 * second.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PlayerTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public GenderTypes Gender { get; internal set; }
        public byte InitLevel { get; internal set; }
        public string Icon { get; internal set; }
        public string BigIcon { get; internal set; }
        public string FullAvatar { get; internal set; }
        public PokemonAttributes PlayerAttribute { get; internal set; }
        public string InitPokemonId { get; internal set; }
        public string InitPlayerEquipment { get; internal set; }
        public string InitAlternativePokemonIdStr { get; internal set; }
        public byte InitPokemonLevel { get; internal set; }
        public string Discribe { get; internal set; }
        public string Skills { get; internal set; }
        public string LearnSkillConsume { get; internal set; }

        /// <summary>
        /// The player level each skill needs, from Skills ("skillId|level,...").
        /// </summary>
        public Dictionary<string, byte> LevelLimitOfSkill
        {
            // For an entry "a|30" the parts are ["a","30"], giving a → 30. byte.Parse throws on
            // text that is not a number from 0 to 255. An entry without '|' throws on pair[1], and
            // a repeated skill id makes ToDictionary throw.
            get { return ParseSkillValues(Skills).ToDictionary(pair => pair[0], pair => byte.Parse(pair[1])); }
        }

        /// <summary>
        /// The game money learning each skill costs, from LearnSkillConsume ("skillId|gameMoney,...").
        /// </summary>
        public Dictionary<string, ulong> ConsumeGameMoneyOfSkill
        {
            // Same parsing and the same failure cases, with ulong.Parse for the cost.
            get { return ParseSkillValues(LearnSkillConsume).ToDictionary(pair => pair[0], pair => ulong.Parse(pair[1])); }
        }

        private static IEnumerable<string[]> ParseSkillValues(string text)
        {
            return TemplateLists.Split(text).Select(entry => entry.Split('|'));
        }

        /// <summary>
        /// The pokemons a new player may choose from, from InitAlternativePokemonIdStr ("id,id,...").
        /// </summary>
        public List<string> InitAlternativePokemonIds
        {
            get { return TemplateLists.Split(InitAlternativePokemonIdStr).ToList(); }
        }
    }
}
