/*
 * Per-player gacha state: when the last free rare draw happened, and a first-rare-draw flag.
 */
using System;
namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IGachaEntity : IEntity
    {
        DateTime LastFreeRareGachaTime { get; set; }
        bool IsFirstRareGacha { get; set; }
    }
}
