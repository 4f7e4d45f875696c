/*
 * Arena state for a player: honor, rank, last fight time, and per-day fight and bought-fight
 * counters, each a byte capped at 255.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IArenaEntity : IEntity
    {
        uint Honor { get; set; }
        int Rank { get; set; }
        DateTime LastFightTime { get; set; }

        byte FightCountOfToday { get; set; }
        byte BuyFightCountOfToday { get; set; }
    }
}
