/*
 * Client view of a tree's growth record, holding only the being-watered and being-stolen histories
 * of the wrapped TreeGrowthEntity. Both lists are read, replaced and cleared through that entity.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 果树成长记录(客户端实体): 被浇水与被偷的记录
    /// </summary>
    public class TreeGrowth : ITreeGrowthEntity
    {
        private TreeGrowthEntity _sharedTreeGrowthEntity;

        private TreeGrowth()
        { }

        public static TreeGrowth FromServer(TreeGrowthEntity serverEntity)
        {
            // serverEntity is stored without a null check, so a null one makes each member throw.
            return new TreeGrowth { _sharedTreeGrowthEntity = serverEntity };
        }

        /// <summary>
        /// 客户端实体
        /// </summary>
        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 被浇水记录
        /// </summary>
        public List<WaterTreeRecordEntity> BeWateredHistory
        {
            get { return _sharedTreeGrowthEntity.BeWateredHistory; }
            set { _sharedTreeGrowthEntity.BeWateredHistory = value; }
        }

        public void ClearBeWateredHistory()
        {
            // Forwarded to the entity, which decides how the watered history is emptied.
            _sharedTreeGrowthEntity.ClearBeWateredHistory();
        }

        /// <summary>
        /// 被偷记录
        /// </summary>
        public List<StealBerryRecordEntity> BeStolenHistory
        {
            get { return _sharedTreeGrowthEntity.BeStolenHistory; }
            set { _sharedTreeGrowthEntity.BeStolenHistory = value; }
        }

        public void ClearBeStolenHistory()
        {
            // Forwarded to the entity, which decides how the stolen history is emptied.
            _sharedTreeGrowthEntity.ClearBeStolenHistory();
        }
    }
}
