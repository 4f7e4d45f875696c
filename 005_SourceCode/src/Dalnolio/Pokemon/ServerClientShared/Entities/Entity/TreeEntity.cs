/*
 * A player's berry tree. It keeps water and steal records in dictionaries keyed by the other
 * player's id, holding at most one record per player, and lists of watered and stolen records that
 * this class only clears. The remaining state, such as ripeness, remaining time and today's steal
 * count, is plain properties set by callers.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class TreeEntity : ITreeEntity
    {
        public TreeEntity()
        {
            // The constructor is public and fills all four collections, so the Add and Clear
            // methods never meet null unless a setter replaces a collection.
            WaterHistory = new Dictionary<Guid, WaterTreeEntity>();
            StealHistory = new Dictionary<Guid, StealBerryEntity>();
            BeWateredHistory = new List<WaterTreeRecordEntity>();
            BeStolenHistory = new List<StealBerryRecordEntity>();
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public Guid Id { get; set; }

        public byte PlayerLevel { get; set; }

        public ulong UniqueTreeId { get; set; }

        public bool IsRipe { get; set; }

        public TimeSpan RemainRipeTime { get; set; }

        public Dictionary<Guid, WaterTreeEntity> WaterHistory { get; set; }

        public void AddWaterHistory(Guid friendId, ulong treeId, DateTime time)
        {
            // Keyed by friend, so a second water by the same friend replaces the first record.
            // Example: waters at 08:00 and 20:00 leave one record, at 20:00.
            WaterHistory[friendId] = new WaterTreeEntity
            {
                PlayerId = friendId,
                TreeId = treeId,
                WaterTime = time
            };
        }

        public Dictionary<Guid, StealBerryEntity> StealHistory { get; set; }

        public void AddStealHistory(Guid friendId, ulong treeId, DateTime time, byte count)
        {
            // Same replace-on-key rule as watering. Count belongs to this record only and is not
            // added to an earlier one.
            StealHistory[friendId] = new StealBerryEntity
            {
                PlayerId = friendId,
                TreeId = treeId,
                StealTime = time,
                Count = count
            };
        }

        public DateTime LastStealTime { get; set; }

        public byte TodayStealCount { get; set; }

        public List<WaterTreeRecordEntity> BeWateredHistory { get; set; }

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
