/*
 * Holds a byte rarity and a TradePokemonsStr kept as raw text; no member here parses that string.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonWonderTradeTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Rarity { get; internal set; }
        public string TradePokemonsStr { get; internal set; }
    }
}
