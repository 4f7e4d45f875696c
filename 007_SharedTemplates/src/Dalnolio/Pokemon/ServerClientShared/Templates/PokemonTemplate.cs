/*
 * Holds one Pokemon entry: identity and rarity, evolution settings, three parallel groups of six
 * stats (base, Individual-prefixed and Grow-prefixed), six skill slots, pictures, a description
 * and the EvolveItems list. Only this assembly can assign the properties, and GetSkillByNum gives
 * index-based access to the six skill slots.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public ushort SerialNumber { get; internal set; }
        public PokemonAttributes Attribute { get; internal set; }
        public byte Rarity { get; internal set; }
        public string EvolvePostfix { get; internal set; }
        public int RaceId { get; internal set; }
        public byte RaceSerialNumber { get; internal set; }
        public EvolveTypes EvolveType { get; internal set; }
        public byte SkillCount { get; internal set; }
        public string EvolveId { get; internal set; }
        public uint EvolveGameMoney { get; internal set; }
        public byte EvolveConsumePokemonRarity { get; internal set; }
        public byte EvolveConsumePokemonCount { get; internal set; }
        /// <summary>
        /// These are the base stats; the Individual and Grow groups below repeat the same six names
        /// in the same order, all as uint, so none can be negative.
        /// </summary>
        public uint Hp { get; internal set; }
        public uint Attack { get; internal set; }
        public uint Defense { get; internal set; }
        public uint SpAtk { get; internal set; }
        public uint SpDef { get; internal set; }
        public uint Speed { get; internal set; }
        public uint IndividualHp { get; internal set; }
        public uint IndividualAttack { get; internal set; }
        public uint IndividualDefense { get; internal set; }
        public uint IndividualSpAtk { get; internal set; }
        public uint IndividualSpDef { get; internal set; }
        public uint IndividualSpeed { get; internal set; }
        public uint GrowHp { get; internal set; }
        public uint GrowAttack { get; internal set; }
        public uint GrowDefense { get; internal set; }
        public uint GrowSpAtk { get; internal set; }
        public uint GrowSpDef { get; internal set; }
        public uint GrowSpeed { get; internal set; }
        public uint Height { get; internal set; }
        public uint Weight { get; internal set; }
        /// <summary>
        /// The skill slots are plain strings that stay null unless assigned; GetSkillByNum maps
        /// index 0–5 onto Skill1–Skill6.
        /// </summary>
        public string Skill1 { get; internal set; }
        public string Skill2 { get; internal set; }
        public string Skill3 { get; internal set; }
        public string Skill4 { get; internal set; }
        public string Skill5 { get; internal set; }
        public string Skill6 { get; internal set; }
        /// <summary>
        /// MaxLevel is a byte, so it can be at most 255.
        /// </summary>
        public byte MaxLevel { get; internal set; }
        public string PictureLittle { get; internal set; }
        public string PictureBig { get; internal set; }
        public string Description { get; internal set; }
        public List<TemplateWithCount> EvolveItems { get; internal set; }

        /// <summary>
        /// The skill in slot <paramref name="num"/> (0 for Skill1).
        /// </summary>
        public string GetSkillByNum(int num)
        {
            // Builds a new six-element array on each call, and any num outside 0 to 5 throws
            // IndexOutOfRangeException; for example, num 2 returns Skill3, and an unassigned slot
            // returns null.
            return new[] { Skill1, Skill2, Skill3, Skill4, Skill5, Skill6 }[num];
        }
    }
}
