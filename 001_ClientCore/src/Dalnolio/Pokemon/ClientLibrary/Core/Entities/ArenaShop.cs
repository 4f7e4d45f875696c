/*
 * Client wrapper around the shared arena shop record. FromServer stores the server entity, and the
 * refresh time, manual refresh count and shelf items read and write through to it. Item lookup and
 * sold-state updates go to the entity through the IArenaShopEntity interface, so the rules for
 * both live there and not here.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class ArenaShop : IArenaShopEntity
    {
        private ArenaShopEntity _sharedArenaShopEntity;

        protected ArenaShop()
        { }

        public static ArenaShop FromServer(ArenaShopEntity serverEntity)
        {
            return new ArenaShop() { _sharedArenaShopEntity = serverEntity };
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 上次刷新时间
        /// </summary>
        public DateTime LastRefreshTime
        {
            get { return _sharedArenaShopEntity.LastRefreshTime; }
            set { _sharedArenaShopEntity.LastRefreshTime = value; }
        }

        /// <summary>
        /// 手动刷新的商品的数量
        /// </summary>
        public ushort ManualRefreshShopItemsCount
        {
            // Held as a ushort, so the count ranges from 0 to 65535.
            get { return _sharedArenaShopEntity.ManualRefreshShopItemsCount; }
            set { _sharedArenaShopEntity.ManualRefreshShopItemsCount = value; }
        }
        
        /// <summary>
        /// 商店中商品对应的信息 [key-position货架编号]
        /// </summary>
        public Dictionary<byte, ArenaShopItemInfo> ShopItems
        {
            get { return _sharedArenaShopEntity.ShopItems; }
            set { _sharedArenaShopEntity.ShopItems = value; }
        }

        /// <summary>
        /// The cast routes the call to the entity's interface implementation, which works even if
        /// that implementation is explicit.
        /// </summary>
        public ArenaShopItemInfo GetShopItem(byte position)
        {
            return ((IArenaShopEntity)_sharedArenaShopEntity).GetShopItem(position);
        }
        public void UpdateShopItemState(byte slot, bool haveBeenSold)
        {
            ((IArenaShopEntity)_sharedArenaShopEntity).UpdateShopItemState(slot, haveBeenSold);
        }
    }
}
