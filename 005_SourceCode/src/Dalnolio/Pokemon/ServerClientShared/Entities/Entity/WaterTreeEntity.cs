/*
 * Records one player watering a tree at a given time, marked serializable; the record subclass
 * adds the player's display name for history lists.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    [Serializable]
    public class WaterTreeEntity
    {
        public Guid PlayerId { get; set; }
        public ulong TreeId { get; set; }
        public DateTime WaterTime { get; set; }
    }

    [Serializable]
    public class WaterTreeRecordEntity : WaterTreeEntity
    {
        public string PlayerName { get; set; }
    }
}
