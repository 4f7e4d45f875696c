namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// Numbers are fixed explicitly because server and client share them. Special below is an alias
    /// of StatusMove, not a seventh kind.
    /// </summary>
    [DoNotRenameMember]
    public enum PokemonSkillTypes
    {
        /// <summary>
        /// 物攻技能
        /// </summary>
        PhysicalMove = 0,
        /// <summary>
        /// 特殊技能
        /// </summary>
        SpecialMove = 1,
        /// <summary>
        /// 状态技能
        /// </summary>
        StatusMove = 2,
        /// <summary>
        /// 法术技能
        /// </summary>
        MagicMove = 3,
        /// <summary>
        /// 回复技能
        /// </summary>
        RecoverMove = 4,
        /// <summary>
        /// 被动技能
        /// </summary>
        PassiveMove = 5,

        // the fight playback's skills on its own side (a SpecialMove attack takes the attack's way)
        Special = StatusMove,
    }
}
