using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 树生长接口(记录偷取和浇水信息)
    /// </summary>
    public interface ITreeGrowthEntity : IEntity
    {
        /// <summary>
        /// 被浇记录
        /// </summary>
        List<WaterTreeRecordEntity> BeWateredHistory { get; set; }

        /// <summary>
        /// 清空被浇水记录
        /// </summary>
        void ClearBeWateredHistory();

        /// <summary>
        /// 被偷记录
        /// </summary>
        List<StealBerryRecordEntity> BeStolenHistory { get; set; }

        /// <summary>
        /// 清空被偷记录
        /// </summary>
        void ClearBeStolenHistory();
    }
}
