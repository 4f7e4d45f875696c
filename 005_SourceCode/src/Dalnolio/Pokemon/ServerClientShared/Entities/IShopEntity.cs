using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 商店接口
    /// </summary>
    public interface IShopEntity : IEntity
    {
        /// <summary>
        /// 上次商店刷新时间
        /// </summary>
        DateTime LastRefreshTime { get; set; }

        /// <summary>
        /// 商店可售商品信息
        /// </summary>
        Dictionary<byte, ShopItemInfo> ShopItems { get; set; }

        /// <summary>
        /// 上次购买actionPoint时间
        /// </summary>
        DateTime LastBuyGameMoneyTime { get; set; }

        /// <summary>
        /// 当日购买actionPoint量
        /// </summary>
        byte BuyGameMoneyCount { get; set; }

        /// <summary>
        /// 根据槽位获取商品信息
        /// </summary>
        ShopItemInfo GetShopItem(byte slot);

        /// <summary>
        /// 更新物品是否售出
        /// </summary>
        void UpdateShopItemState(byte slot, bool haveBeenSold);
    }
}
