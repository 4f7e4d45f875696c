/*
 * Arena shop state: a last refresh time, a manual refresh counter, and items keyed by a byte slot;
 * item lookups and sold-state updates both take that slot.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IArenaShopEntity : IEntity
    {
        DateTime LastRefreshTime { get; set; }
        UInt16 ManualRefreshShopItemsCount { get; set; }
        Dictionary<byte, ArenaShopItemInfo> ShopItems { get; set; }
        ArenaShopItemInfo GetShopItem(byte position);
        void UpdateShopItemState(byte slot, bool haveBeenSold);
    }
}
