/*
 * Holds three byte limits, TotalUpperLimit, LowerLimit and UpperLimit, each 0–255; nothing here
 * checks their order.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonWonderTradePlusTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte TotalUpperLimit { get; internal set; }
        public byte LowerLimit { get; internal set; }
        public byte UpperLimit { get; internal set; }
    }
}
