/*
 * Holds one egg entry as plain data: each property has a public getter, but only code in this
 * assembly can set it.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonEggTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string PokemonEggId { get; internal set; }
        public byte LootCount { get; internal set; }
        public string LootItemsStr { get; internal set; }
    }
}
