/*
 * Holds a pokemon's or trainer's eight unsigned stats and turns them into the forms other code
 * needs. One is a dictionary of the nonzero stats keyed by FightAttributeTypes. The other is the
 * signed difference of two stat sets, returned as PokemonAttributeChanges.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 宝可梦(训练师)属性
    /// </summary>
    public class PokemonAttribute
    {
        public uint Hp { get; set; }

        public uint Attack { get; set; }

        public uint Defense { get; set; }

        public uint SpAtk { get; set; }

        public uint SpDef { get; set; }

        public uint Speed { get; set; }

        public uint Critical { get; set; }

        public uint AvoidCritical { get; set; }

        /// <summary>
        /// The attributes that are not zero, by fight attribute type.
        /// </summary>
        internal Dictionary<FightAttributeTypes, ushort> ToFightAttributeDictionary()
        {
            var attributes = new Dictionary<FightAttributeTypes, ushort>();
            // The array order must match the bits of FightAttributeTypes, because index i becomes
            // the flag 1 << i: Hp at 0 gives 1, Speed at 5 gives 32, AvoidCritical at 7 gives 128.
            var values = new[] { Hp, Attack, Defense, SpAtk, SpDef, Speed, Critical, AvoidCritical };
            for (var i = 0; i < values.Length; i++)
            {
                if (values[i] != 0)
                    attributes.Add((FightAttributeTypes)(1 << i), (ushort)values[i]);
            }
            return attributes;
        }

        /// <summary>
        /// 两组属性之差(可为负)
        /// </summary>
        public static PokemonAttributeChanges operator -(PokemonAttribute left, PokemonAttribute right)
        {
            // Each stat is subtracted as long so the result can go below zero, then cast to int;
            // Hp 100 minus Hp 150 gives -50.
            return new PokemonAttributeChanges
            {
                Hp = (int)((long)left.Hp - right.Hp),
                Attack = (int)((long)left.Attack - right.Attack),
                Defense = (int)((long)left.Defense - right.Defense),
                SpAtk = (int)((long)left.SpAtk - right.SpAtk),
                SpDef = (int)((long)left.SpDef - right.SpDef),
                Speed = (int)((long)left.Speed - right.Speed),
                Critical = (int)((long)left.Critical - right.Critical),
                AvoidCritical = (int)((long)left.AvoidCritical - right.AvoidCritical)
            };
        }
    }
}
