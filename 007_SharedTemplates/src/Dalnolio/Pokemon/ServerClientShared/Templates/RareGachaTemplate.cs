/*
 * Matches RareGachaPartOneTemplate's five properties and adds an IsFirstGacha flag; Weight and
 * WeightPosition are signed ints, so their type does not exclude negative values.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class RareGachaTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string ItemId { get; internal set; }
        public int Weight { get; internal set; }
        public int WeightPosition { get; internal set; }
        public bool IsShow { get; internal set; }
        public bool IsFirstGacha { get; internal set; }
    }
}
