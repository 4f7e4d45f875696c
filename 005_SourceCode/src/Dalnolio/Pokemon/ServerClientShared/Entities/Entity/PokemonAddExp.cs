/*
 * Carries the result of an experience gain. It holds a combat-power change and total for the whole
 * group, plus, per pokemon Guid, the current and added experience, current and added level, and
 * that pokemon's own combat-power change and total. The dictionary starts empty.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class PokemonAddExp
    {
        public PokemonAddExp()
        {
            Pokemons = new Dictionary<Guid, PokemonExpAndLevel>();
        }
        /// <summary>
        /// This is signed so a drop in combat power can be sent, while FightPoint holds the
        /// unsigned total after the change.
        /// </summary>
        public int DetaFightPoint { get; set; }
        public uint FightPoint { get; set; }
        public Dictionary<Guid, PokemonExpAndLevel> Pokemons { get; set; }
    }

    /// <summary>
    /// Level is a byte (0–255), while AddLevel is a uint, so the added amount is not bounded by the
    /// level's range.
    /// </summary>
    public class PokemonExpAndLevel
    {
        public PokemonExpAndLevel() { }
        /// <summary>
        /// 怪物当前的经验
        /// </summary>
        public uint Exp { get; set; }
        /// <summary>
        /// 此次增加的经验
        /// </summary>
        public uint AddExp { get; set; }
        /// <summary>
        /// 怪物当前的等级
        /// </summary>
        public byte Level { get; set; }
        /// <summary>
        /// 此次增加的等级
        /// </summary>
        public uint AddLevel { get; set; }
        /// <summary>
        /// 此次战斗力减少或增加多少
        /// </summary>
        public int DetaFightPoint { get; set; }
        /// <summary>
        /// 减少或增加后的战斗力
        /// </summary>
        public uint FightPoint { get; set; }
    }
}
