/*
 * Holds one treasure drop for StageTemplate.TreasureDrop: an id, a float rate and a byte count.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class TreasureDropInfo
    {
        public string Id { get; internal set; }
        public float TreasureLootRate { get; internal set; }
        public byte TreasureLootCount { get; internal set; }
    }
}
