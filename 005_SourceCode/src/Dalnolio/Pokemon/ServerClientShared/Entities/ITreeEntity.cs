using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 树信息类接口
    /// </summary>
    public interface ITreeEntity : IBaseTreeEntity, IEntity, ITreeGrowthEntity
    {
        /// <summary>
        /// 剩余成熟时间
        /// </summary>
        TimeSpan RemainRipeTime { get; set; }
    }
}
