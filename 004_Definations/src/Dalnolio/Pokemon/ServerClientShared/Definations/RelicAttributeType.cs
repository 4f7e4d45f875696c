namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// Members take implicit byte values from 0 in declaration order, so IncreaseSkillAccuracy is 0
    /// and IncreaseCriticalDamage is 19. Inserting, removing or reordering a member shifts the
    /// value of every member after it, so new members belong at the end. The byte backing allows at
    /// most 256 values.
    /// </summary>
    [DoNotRenameMember]
    public enum RelicAttributeType : byte
    {
        /// <summary>
        /// 技能准确率
        /// </summary>
        IncreaseSkillAccuracy,

        /// <summary>
        /// 技能暴击率
        /// </summary>
        IncreaseSkillCritical,

        /// <summary>
        /// 防御降低
        /// </summary>
        DecreaseDefence,

        /// <summary>
        /// 特防降低
        /// </summary>
        DecreaseSpDef,

        /// <summary>
        /// 攻击降低
        /// </summary>
        DecreaseAttack,

        /// <summary>
        /// 特攻降低
        /// </summary>
        DecreaseSpAtk,

        /// <summary>
        /// 速度降低
        /// </summary>
        DecreaseSpeed,

        /// <summary>
        /// 经验获得提升
        /// </summary>
        IncreaseExpLoot,

        /// <summary>
        /// 游戏币获得提升
        /// </summary>
        IncreaseGameMoneyLoot,

        /// <summary>
        /// 麻痹抵抗
        /// </summary>
        ResistanceParalysis,

        /// <summary>
        /// 魅惑抵抗
        /// </summary>
        ResistanceInfatuated,

        /// <summary>
        /// 混乱抵抗
        /// </summary>
        ResistanceConfused,

        /// <summary>
        /// 害怕抵抗
        /// </summary>
        ResistanceFlinch,

        /// <summary>
        /// 睡眠抵抗
        /// </summary>
        ResistanceSleep,

        /// <summary>
        /// 冰冻抵抗
        /// </summary>
        ResistanceFreeze,

        /// <summary>
        /// 燃烧抵抗
        /// </summary>
        ResistanceBurn,

        /// <summary>
        /// 异常状态成功率
        /// </summary>
        IncreaseAbnormalRate,

        /// <summary>
        /// 异常状态伤害加成
        /// </summary>
        IncreaseAbnormalAttack,

        /// <summary>
        /// 低血量时增加伤害
        /// </summary>
        IncreaseLowHpAttack,
        
        /// <summary>
        /// 爆击伤害提升
        /// </summary>
        IncreaseCriticalDamage

    }
}
