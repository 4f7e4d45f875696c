/*
 * Holds one skill's data and derives its level-dependent values. GetPowerByLevel and
 * GetSelfHpChangeForSelfSkill scale by the factor 1 + LevelUpIncreasement * (level - 1), the same
 * factor SkillAttributeChange.GetEffectByLevel applies, so level 1 yields the stored values.
 * SkillLevelUps reindexes LevelUpNodes by Level on every read.
 */
using System.Linq;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonSkillTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public byte Rarity { get; internal set; }
        public PokemonSkillTypes Type { get; internal set; }
        public byte MaxLevel { get; internal set; }
        public uint Power { get; internal set; }
        public byte Accuracy { get; internal set; }
        public byte Cd { get; internal set; }
        public byte Critical { get; internal set; }
        public bool FirstStrike { get; internal set; }
        public bool AlwaysHit { get; internal set; }
        public float SelfHpChange { get; internal set; }
        public bool ConfusedSkill { get; internal set; }
        public PokemonTargetTypes TargetType { get; internal set; }
        public float LevelUpIncreasement { get; internal set; }
        public string Turn { get; internal set; }
        public bool OneHitKo { get; internal set; }
        public string Picture { get; internal set; }
        public string Discribe { get; internal set; }
        public string LevelUpDescription { get; internal set; }
        public SkillDescribeTypes DiscribeType { get; internal set; }
        public int PlayerLevelUpParameter { get; internal set; }
        public List<SkillLevelUp> LevelUpNodes { get; internal set; }
        public SkillAttributeChange SelfAttributes { get; internal set; }
        public SelfEffect SelfEffect { get; internal set; }
        public SkillAttributeChange TargetAttributes { get; internal set; }
        public TargetEffect TargetEffect { get; internal set; }

        /// <summary>
        /// The level-up costs by the level reached.
        /// </summary>
        public Dictionary<byte, SkillLevelUp> SkillLevelUps
        {
            // ToDictionary builds a new dictionary on each read; a null LevelUpNodes throws
            // ArgumentNullException, and two nodes with the same Level throw ArgumentException.
            get { return LevelUpNodes.ToDictionary(node => node.Level); }
        }

        /// <summary>
        /// The power at a skill level: each level above the first adds the level-up increase.
        /// </summary>
        public uint GetPowerByLevel(byte level)
        {
            // level - 1 is computed as an int, so the factor is a float, and Power times it is
            // rounded up before the cast; for example, Power 90, increase 0.25 and level 2 give 90
            // * 1.25 = 112.5, returned as 113.
            return (uint)System.Math.Ceiling(Power * (1 + LevelUpIncreasement * (level - 1)));
        }

        /// <summary>
        /// The share of its own HP a self skill restores at a skill level.
        /// </summary>
        public float GetSelfHpChangeForSelfSkill(byte level)
        {
            // Uses the same factor with no rounding, so SelfHpChange 0.2, increase 0.5 and level 3
            // give 0.2 * 2 = 0.4.
            return SelfHpChange * (1 + LevelUpIncreasement * (level - 1));
        }
    }
}
