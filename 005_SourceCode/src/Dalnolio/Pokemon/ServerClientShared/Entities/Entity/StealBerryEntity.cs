/*
 * Records of one player taking berries from a tree, marked serializable; the record subclass adds
 * the taker's display name for history lists.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    [Serializable]
    public class StealBerryEntity
    {
        public ulong TreeId { get; set; }
        public Guid PlayerId { get; set; }
        public DateTime StealTime { get; set; }
        /// <summary>
        /// Count is a byte, so one record holds 0 to 255 berries.
        /// </summary>
        public byte Count { get; set; }
    }

    [Serializable]
    public class StealBerryRecordEntity : StealBerryEntity
    {
        public string PlayerName { get; set; }
    }
}
