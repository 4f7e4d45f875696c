/*
 * Keeps arena shop state: shop items keyed by a byte slot, the last refresh time and a count of
 * manual refreshes. The constructor is private, so code outside the class gets instances from
 * CreateForNet, which starts with an empty item map. Both slot methods check the key first, so a
 * slot with no entry gives null or no change instead of an exception.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;
    using System.Collections.Generic;

    using Dalnolio.Pokemon.ServerClientShared.Definations;

    /// <summary>
    /// Arena shop
    /// </summary>
    public class ArenaShopEntity : IArenaShopEntity, IEntity
    {
        /// <summary>
        /// Last refresh time
        /// </summary>
        public DateTime LastRefreshTime { get; set; }

        /// <summary>
        /// Manual refresh shop items count
        /// </summary>
        public ushort ManualRefreshShopItemsCount { get; set; }

        /// <summary>
        /// If it is client entity false
        /// </summary>
        public bool IsClientEntity
        {
            get { return false; }
        }

        /// <summary>
        /// Shop items
        /// </summary>
        public Dictionary<byte, ArenaShopItemInfo> ShopItems { get; set; }

        private ArenaShopEntity()
        {
            ShopItems = new Dictionary<byte, ArenaShopItemInfo>();
        }

        /// <summary>
        /// Returns the stored item for the slot, or null when the key is absent; for example, if
        /// only slots 0 and 1 are filled, slot 3 gives null.
        /// </summary>
        public ArenaShopItemInfo GetShopItem(byte slot)
        {
            if (!ShopItems.ContainsKey(slot))
                return null;

            return ShopItems[slot];
        }

        /// <summary>
        /// Sets the sold flag on an existing slot's item; an unknown slot is silently ignored.
        /// </summary>
        public void UpdateShopItemState(byte slot, bool haveBeenSold)
        {
            if (!ShopItems.ContainsKey(slot))
                return;

            ShopItems[slot].HaveBeenSold = haveBeenSold;
        }

        public static ArenaShopEntity CreateForNet()
        {
            return new ArenaShopEntity();
        }
    }
}
