namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    [DoNotRenameMember]
    public enum PokemonTargetTypes
    {
        /// <summary>
        /// 自我
        /// </summary>
        Self = 0,
        /// <summary>
        /// 自己 一个
        /// </summary>
        SelfSingle = 1,
        /// <summary>
        /// 自己 全体
        /// </summary>
        SelfAll = 2,
        /// <summary>
        /// 自己 全体 增益
        /// </summary>
        SelfAllBuff = 3,
        /// <summary>
        /// 自己 增益
        /// </summary>
        SelfBuff = 4,
        /// <summary>
        /// 敌方 一个
        /// </summary>
        EnemySingle = 5,
        /// <summary>
        /// 敌方 全体
        /// </summary>
        EnemyAll = 6,

        /// <summary>
        /// These aliases share values with the members above, so MySelfAll and AllSelfTeam both
        /// equal SelfAll, 2, and ToString may print any of them.
        /// </summary>
        MySelf = Self,
        MySelfSingle = SelfSingle,
        MySelfAll = SelfAll,
        AllSelfTeam = SelfAll,
        AllEnemyTeam = EnemyAll,
    }
}
