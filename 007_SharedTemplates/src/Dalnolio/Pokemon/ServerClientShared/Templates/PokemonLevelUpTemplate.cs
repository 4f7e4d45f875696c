/*
 * Holds one level row: a byte Level paired with two uint experience amounts, TotalExp and
 * CurrentLevelMaxExp.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonLevelUpTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Level { get; internal set; }
        public uint TotalExp { get; internal set; }
        public uint CurrentLevelMaxExp { get; internal set; }
    }
}
