/*
 * Holds a minion group: the minion list string and count, lower and upper limits for level, HP,
 * attack, defense, special attack and defense, speed and skill level, and the experience, player
 * experience, game money and loot string, rate and count they give.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class MinionInfo
    {
        public string MinionsStr { get; internal set; }
        public byte Count { get; internal set; }
        public byte LevelLowerLimit { get; internal set; }
        public byte LevelUpperLimit { get; internal set; }
        /// <summary>
        /// Every range is a pair of properties with the same stem, such as HpLowerLimit and
        /// HpUpperLimit.
        /// </summary>
        public uint HpLowerLimit { get; internal set; }
        public uint HpUpperLimit { get; internal set; }
        public uint AttackLowerLimit { get; internal set; }
        public uint AttackUpperLimit { get; internal set; }
        public uint DefenseLowerLimit { get; internal set; }
        public uint DefenseUpperLimit { get; internal set; }
        public uint SpAtkLowerLimit { get; internal set; }
        public uint SpAtkUpperLimit { get; internal set; }
        public uint SpDefLowerLimit { get; internal set; }
        public uint SpDefUpperLimit { get; internal set; }
        public uint SpeedLowerLimit { get; internal set; }
        public uint SpeedUpperLimit { get; internal set; }
        public byte SkillLevelLowerLimit { get; internal set; }
        public byte SkillLevelUpperLimit { get; internal set; }
        public uint Exp { get; internal set; }
        public uint PlayerExp { get; internal set; }
        public ulong GameMoney { get; internal set; }
        public string LootItemsStr { get; internal set; }
        public float LootRate { get; internal set; }
        public byte LootCount { get; internal set; }
    }
}
