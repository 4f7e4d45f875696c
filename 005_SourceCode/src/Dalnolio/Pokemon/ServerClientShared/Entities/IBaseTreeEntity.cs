/*
 * Tree state shared by server and client: ids, ripeness, watering and stealing histories keyed by
 * Guid, and a daily steal counter, alongside the growth histories from ITreeGrowthEntity.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IBaseTreeEntity : IEntity, ITreeGrowthEntity
    {
        Guid Id { get; set; }
        ulong UniqueTreeId { get; set; }
        bool IsRipe { get; set; }

        /// <summary>
        /// Keyed by Guid, so each key holds at most one watering record; the same holds for
        /// StealHistory.
        /// </summary>
        Dictionary<Guid, WaterTreeEntity> WaterHistory { get; set; }
        void AddWaterHistory(Guid friendId, ulong treeId, DateTime time);

        Dictionary<Guid, StealBerryEntity> StealHistory { get; set; }
        void AddStealHistory(Guid friendId, ulong treeId, DateTime time, byte count);

        DateTime LastStealTime { get; set; }
        byte TodayStealCount { get; set; }
    }
}
