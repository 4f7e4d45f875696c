/*
 * Holds one relic attribute: a description, a RelicAttributeType, a ushort Value, an int MaxLevel
 * and LevelUpIncrement, and a list of PlayerEquipmentLevelInfo entries. No member here combines
 * Value with LevelUpIncrement.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class RelicAttributeTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Description { get; internal set; }
        public RelicAttributeType Type { get; internal set; }
        public ushort Value { get; internal set; }
        public int MaxLevel { get; internal set; }
        public int LevelUpIncrement { get; internal set; }
        public List<PlayerEquipmentLevelInfo> LevelInfos { get; internal set; }
    }
}
