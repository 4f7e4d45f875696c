/*
 * Holds a player's shop: items keyed by byte slot, the last refresh time, and the count and last
 * time of game-money purchases. CreateForNet is the only way to construct one, and it starts with
 * an empty slot dictionary. Reads and updates go through ContainsKey checks, so a missing slot
 * never throws.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class ShopEntity : IShopEntity
    {

        private ShopEntity()
        {
            ShopItems = new Dictionary<byte, ShopItemInfo>();
        }

        public DateTime LastRefreshTime { get; set; }

        public byte BuyGameMoneyCount { get; set; }

        public DateTime LastBuyGameMoneyTime { get; set; }

        public bool IsClientEntity { get; private set; }

        public Dictionary<byte, ShopItemInfo> ShopItems { get; set; }

        public ShopItemInfo GetShopItem(byte slot)
        {
            // A missing slot returns null instead of throwing KeyNotFoundException, so callers
            // must check for null.
            if (!ShopItems.ContainsKey(slot))
            {
                return null;
            }

            return ShopItems[slot];
        }

        public void UpdateShopItemState(byte slot,bool haveBeenSold)
        {
            // An update to an absent slot is ignored; no new entry is created.
            if (ShopItems.ContainsKey(slot))
            {
                ShopItems[slot].HaveBeenSold = haveBeenSold;
            }
        }

        public static ShopEntity CreateForNet()
        {
            return new ShopEntity();
        }
    }
}
