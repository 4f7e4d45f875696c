/*
 * Turns attributes into one fight-point score. The score is a weighted stat sum (HP 3, attack and
 * special attack 1.8, defense and special defense 1.5, speed 2) times a multiplier, rounded up to
 * uint. Equipment and players use a multiplier of 0.5% per point of critical and anti-critical,
 * and Pokémon use one built from skill levels.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public static class FightPointUtility
    {
        /// <summary>
        /// Weights by skill position, so skillCount must not exceed six.
        /// </summary>
        private static readonly double[] SkillWeight = new[] {0.001D, 0.003D, 0.006D, 0.009D, 0.012D, 0.015D};

        public static uint CalculatePlayerEquipmentFightPoint(PokemonAttribute attr)
        {
            return
                (uint)
                    Math.Ceiling((3*attr.Hp + 1.8D*attr.Attack + 1.5D*attr.Defense + 1.8D*attr.SpAtk + 1.5D*attr.SpDef +
                                  2*attr.Speed)*(1D + attr.Critical*0.005D + attr.AvoidCritical*0.005D));
        }

        /// <summary>
        /// Each of the first skillCount skills adds SkillWeight[position] times its level, with
        /// level 0 counted as 1. Example: skills [2, 0] give 1 + 0.001×2 + 0.003×1 = 1.005.
        /// </summary>
        public static uint CalculatePokemonFightPoint(uint hp, uint attack,
            uint defense, uint spatk, uint spdef, uint speed, int skillCount, List<byte> skills)
        {
            double weight = 1D;
            for (int i = 0; i < skillCount; i++)
            {
                var tempSKill = skills[i] != 0 ? skills[i] : 1;
                weight += SkillWeight[i]*tempSKill;
            }
            return
                (uint)
                    Math.Ceiling((3*hp + 1.8D*attack + 1.5D*defense + 1.8D*spatk + 1.5D*spdef +
                                  2*speed)*weight);
        }

        /// <summary>
        /// Each skill level adds 20 to the stat sum before the critical multiplier. Example: levels
        /// 3 and 4 add 140.
        /// </summary>
        public static uint CalculatePlayerFightPoint(PokemonAttribute attr, Dictionary<string, byte> playerSkills)
        {
            uint skillLevels = 0;
            foreach (var _skill in playerSkills)
            {
                skillLevels += _skill.Value;
            }
            return
                (uint)
                    Math.Ceiling((3*attr.Hp + 1.8D*attr.Attack + 1.5D*attr.Defense + 1.8D*attr.SpAtk + 1.5D*attr.SpDef +
                                  2*attr.Speed + skillLevels*20)*(1D + attr.Critical*0.005D + attr.AvoidCritical*0.005D));
        }
    }
}
