namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// This enum is int-backed, unlike the byte-backed ones beside it. Values are implicit,
    /// Confused = 0 through Afraid = 9, so new effects belong at the end.
    /// </summary>
    public enum SpecialEffectEnum
    {
        /// <summary>
        /// 混乱
        /// </summary>
        Confused,
        /// <summary>
        /// 麻痹
        /// </summary>
        Paralysis,
        /// <summary>
        /// 魅惑
        /// </summary>
        Infatuated,
        /// <summary>
        /// 睡眠
        /// </summary>
        Sleep,
        /// <summary>
        /// 燃烧
        /// </summary>
        Burn,
        /// <summary>
        /// 冰冻
        /// </summary>
        Freeze,
        /// <summary>
        /// 中毒
        /// </summary>
        Poison,
        /// <summary>
        /// 秒杀
        /// </summary>
        OneHitKo,
        /// <summary>
        /// 暴击
        /// </summary>
        Critical,
        /// <summary>
        /// 恐惧
        /// </summary>
        Afraid,
    }
}
