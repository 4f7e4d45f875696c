/*
 * Per-player tower progress: current layer, last sweep and boss fight times, and byte counters for
 * sweeps and bought sweeps.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IDestinyTowerEntity : IEntity
    {
        byte Layer { get; set; }
        DateTime LastSweepTime { get; set; }
        byte SweepCount { get; set; }
        byte BuySweepCount { get; set; }
        DateTime LastFightWithBossTime { get; set; }
    }
}
