/*
 * Server-side tree state holding two histories, of waterings and of berry thefts, each paired with
 * a method that empties it in place.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class TreeGrowthEntity : IEntity, ITreeGrowthEntity
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them or clear them
        /// straight away.
        /// </summary>
        public TreeGrowthEntity()
        {
            BeWateredHistory = new List<WaterTreeRecordEntity>();
            BeStolenHistory = new List<StealBerryRecordEntity>();
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public List<WaterTreeRecordEntity> BeWateredHistory { get; set; }

        /// <summary>
        /// Clears the existing list instance, so any other holder of the same list reference sees
        /// it emptied too.
        /// </summary>
        public void ClearBeWateredHistory()
        {
            BeWateredHistory.Clear();
        }

        public List<StealBerryRecordEntity> BeStolenHistory { get; set; }

        public void ClearBeStolenHistory()
        {
            BeStolenHistory.Clear();
        }
    }
}
