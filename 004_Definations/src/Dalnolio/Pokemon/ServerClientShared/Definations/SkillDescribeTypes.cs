/*
 * Picks which value a skill description substitutes. The eight base members number 0 to 7 by
 * position, from SkillPower to SelfAttributeSpeedChange, and every later name is an alias of one
 * of them.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 技能描述替换格式
    /// </summary>
    [DoNotRenameMember]
    public enum SkillDescribeTypes
    {
        /// <summary>
        /// 技能威力
        /// </summary>
        SkillPower,

        /// <summary>
        /// 自身回复生命
        /// </summary>
        SelfHpChange,

        /// <summary>
        /// 基于自身属性值（生命）变化
        /// </summary>
        SelfAttributeHpChange,

        /// <summary>
        /// 基于自身属性值（攻击）变化
        /// </summary>
        SelfAttributeAttackChange,

        /// <summary>
        /// 基于自身属性值（特攻）变化
        /// </summary>
        SelfAttributeSpAtkChange,

        /// <summary>
        /// 基于自身属性值（防御）变化
        /// </summary>
        SelfAttributeDefenseChange,

        /// <summary>
        /// 基于自身属性值（特防）变化
        /// </summary>
        SelfAttributeSpDefChange,

        /// <summary>
        /// 基于自身属性值（速度）变化
        /// </summary>
        SelfAttributeSpeedChange,

        /// <summary>
        /// Aliases refer to base members by name, so they follow a base member if it is renumbered.
        /// Power and FixedDamage are both 0, SelfHpPercentDamage is 1, and each of the other six
        /// base members gets exactly two aliases.
        /// </summary>
        Power = SkillPower,
        FixedDamage = SkillPower,
        SelfHpPercentDamage = SelfHpChange,
        SelfHpEffect = SelfAttributeHpChange,
        SelfAttrChangeHp = SelfAttributeHpChange,
        SelfAttackEffect = SelfAttributeAttackChange,
        SelfAttrChangeAttack = SelfAttributeAttackChange,
        SelfSpAtkEffect = SelfAttributeSpAtkChange,
        SelfAttrChangeSpAtk = SelfAttributeSpAtkChange,
        SelfDefenseEffect = SelfAttributeDefenseChange,
        SelfAttrChangeDef = SelfAttributeDefenseChange,
        SelfSpDefEffect = SelfAttributeSpDefChange,
        SelfAttrChangeSpDef = SelfAttributeSpDefChange,
        SelfSpeedEffect = SelfAttributeSpeedChange,
        SelfAttrChangeSpeed = SelfAttributeSpeedChange,
    }
}
