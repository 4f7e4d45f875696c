/*
 * A pokemon a player owns, with a skill level per slot, effort values, and timestamps, counters
 * and flags kept as plain properties. CreateForNet is the only way for outside code to build one,
 * and it supplies an empty skill list and a new PokemonAttribute. The two methods reachable only
 * through IPokemonEntity depend on that, since they dereference SkillLevels and EffortAttributes.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class PokemonEntity : IPokemonEntity
    {
        private PokemonEntity()
        {
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public Guid Id { get; set; }

        public byte Level { get; set; }

        public bool IsMale { get; set; }

        public uint Exp { get; set; }

        public string TemplateId { get; set; }

        /// <summary>
        /// 各技能槽的技能等级
        /// </summary>
        public List<byte> SkillLevels { get; set; }

        void IPokemonEntity.UpdateSkillLevel(byte skillPositionNum)
        {
            // The list is padded with level 0 up to the slot. Example: with SkillLevels [3, 1] and
            // slot 4, it adds 0 at indexes 2, 3 and 4, then raises index 4 to 1, giving [3, 1, 0,
            // 0, 1]. SkillLevels must be non-null, as CreateForNet makes it.
            while (SkillLevels.Count <= skillPositionNum)
            {
                SkillLevels.Add(0);
            }
            SkillLevels[skillPositionNum]++;
        }

        /// <summary>
        /// 努力值
        /// </summary>
        public PokemonAttribute EffortAttributes { get; set; }

        void IPokemonEntity.SetEffortAttributes(uint hp, uint attack, uint defense, uint spatk, uint apdef, uint speed)
        {
            // The existing object is reused, so anyone holding EffortAttributes sees the new
            // values. A new one is made only when it is null.
            EffortAttributes = EffortAttributes ?? new PokemonAttribute();
            EffortAttributes.Hp = hp;
            EffortAttributes.Attack = attack;
            EffortAttributes.Defense = defense;
            EffortAttributes.SpAtk = spatk;
            // Parameters map in order, so the fifth, apdef, sets SpDef.
            EffortAttributes.SpDef = apdef;
            EffortAttributes.Speed = speed;
        }

        public bool IsLock { get; set; }

        public DateTime GeneratePokemonTime { get; set; }

        public byte GeneratePokemonCount { get; set; }

        public byte CanGeneratePokemonCount { get; set; }

        public uint PokemonFightPoint { get; set; }

        public bool SecondGeneration { get; set; }

        public bool Variant { get; set; }

        public DateTime CreateTime { get; set; }

        public bool ForbiddenWonder { get; set; }

        public static PokemonEntity CreateForNet()
        {
            return new PokemonEntity
            {
                SkillLevels = new List<byte>(),
                EffortAttributes = new PokemonAttribute()
            };
        }
    }
}
