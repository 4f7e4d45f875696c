/*
 * Holds one login gift row of an activity: the login days it requires, a relic count and the
 * awards as template-and-count pairs, with setters internal to the assembly.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ActivityLoginPokemonGiftTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public ActivityType Type { get; internal set; }
        public int SerialNumber { get; internal set; }
        public string ActivityUniqueId { get; internal set; }
        public byte RequireLoginDays { get; internal set; }
        public int RelicCount { get; internal set; }
        public List<TemplateWithCount> Awards { get; internal set; }
    }
}
