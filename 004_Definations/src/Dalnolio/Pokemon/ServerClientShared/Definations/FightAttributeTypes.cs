/*
 * Fight attributes as single bits of a byte, so they can be combined.
 * PokemonAttribute.ToFightAttributeDictionary relies on this order, mapping stat index i to 1 <<
 * i.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 战斗属性类型: one bit each; the other names callers use stand as aliases.
    /// </summary>
    public enum FightAttributeTypes : byte
    {
        None = 0,
        Hp = 1,
        Attack = 2,
        Defense = 4,
        SpAtk = 8,
        SpDef = 16,
        Speed = 32,
        Critical = 64,
        AvoidCritical = 128,

        /// <summary>
        /// These names add no values; each equals one of the eight bits above, so, for example,
        /// Tenacity and DodgeRatePoint compare equal to AvoidCritical.
        /// </summary>
        LifePoint = Hp,
        MaxHitPoin = Hp,
        PhysicalAttackPoint = Attack,
        PhyAttack = Attack,
        PhysicalDefencePoint = Defense,
        PhyDefend = Defense,
        MagicalAttackPoint = SpAtk,
        MagAttack = SpAtk,
        SpecialAttack = SpAtk,
        MagicalDefencePoint = SpDef,
        MagDefend = SpDef,
        SpecialDefense = SpDef,
        SpeedPoint = Speed,
        CriticalStrikesPoint = Critical,
        DodgeRatePoint = AvoidCritical,
        Tenacity = AvoidCritical,
    }
}
