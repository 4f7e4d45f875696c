/*
 * Pairs a FightAttributeTypes value with a ushort range of 0–65535; nothing here checks that
 * LowerLimit is at most UpperLimit.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class RandomAttributeInfo
    {
        public FightAttributeTypes AttributeType { get; internal set; }
        public ushort LowerLimit { get; internal set; }
        public ushort UpperLimit { get; internal set; }
    }
}
