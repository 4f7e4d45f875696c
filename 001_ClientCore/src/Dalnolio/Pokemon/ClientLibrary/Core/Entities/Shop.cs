/*
 * Client view of the player's shop. Slot contents, refresh time and the daily gold-purchase
 * counters all read and write the wrapped ShopEntity. Slot lookups and sold-state updates are
 * forwarded to that entity through the IShopEntity interface.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class Shop : IShopEntity
    {
        private ShopEntity _sharedShopEntity;

        /// <summary>
        /// The constructor is protected rather than private, so subclasses may construct a Shop,
        /// though FromServer always builds a plain Shop.
        /// </summary>
        protected Shop()
        { }

        public static Shop FromServer(ShopEntity serverEntity)
        {
            return new Shop() { _sharedShopEntity = serverEntity };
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
            get { return _sharedShopEntity.LastRefreshTime; }
            set { _sharedShopEntity.LastRefreshTime = value; }
        }

        /// <summary>
        /// 商店中商品对应的信息 [key-position货架编号]
        /// </summary>
        public Dictionary<byte, ShopItemInfo> ShopItems
        {
            // Keyed by a byte shelf position, so at most 256 slots can be addressed.
            get { return _sharedShopEntity.ShopItems; }
            set { _sharedShopEntity.ShopItems = value; }
        }

        /// <summary>
        /// 上次购买金币的时间
        /// </summary>
        public DateTime LastBuyGameMoneyTime
        {
            get { return _sharedShopEntity.LastBuyGameMoneyTime; }
            set { _sharedShopEntity.LastBuyGameMoneyTime = value; }
        }

        /// <summary>
        /// 当日购买金币的次数
        /// </summary>
        public byte BuyGameMoneyCount
        {
            // A byte, so the count ranges from 0 to 255.
            get { return _sharedShopEntity.BuyGameMoneyCount; }
            set { _sharedShopEntity.BuyGameMoneyCount = value; }
        }

        public ShopItemInfo GetShopItem(byte slot)
        {
            // The cast calls ShopEntity through IShopEntity, which also reaches a member written
            // as an explicit interface implementation.
            return ((IShopEntity)_sharedShopEntity).GetShopItem(slot);
        }

        public void UpdateShopItemState(byte slot, bool haveBeenSold)
        {
            ((IShopEntity)_sharedShopEntity).UpdateShopItemState(slot, haveBeenSold);
        }
    }
}
