/*
 * Runs the shared arena shop rules directly, without the game. ShopRefreshedAt sets the operators'
 * static CoreSetting to the refresh hours 9, 12, 18 and 21 and builds an operator over an empty
 * shop last refreshed at the given time. One test checks the automatic refresh times; the other
 * checks the rising honor cost of manual refreshes.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Xunit;

namespace Pokemon.Tests.Shared
{
    // the operators' statics it sets are the game server's too: not beside the game's tests
    [Collection("game")]
    public class ArenaShopRuleTests
    {
        /// <summary>
        /// A bare arena entity flagged as client-side; only its Honor is read and spent here.
        /// </summary>
        private sealed class Arena : IArenaEntity
        {
            public bool IsClientEntity
            {
                get { return true; }
            }

            public uint Honor { get; set; }
            public int Rank { get; set; }
            public DateTime LastFightTime { get; set; }
            public byte FightCountOfToday { get; set; }
            public byte BuyFightCountOfToday { get; set; }
        }

        private static ArenaShopOperator ShopRefreshedAt(DateTime lastRefresh)
        {
            // CoreSetting is static, so each call replaces it for every operator in the process.
            OperatorBase.CoreSetting = new CoreSettingEntity { RefreshArenaShopHours = new List<byte> { 9, 12, 18, 21 } };
            var entity = ArenaShopEntity.CreateForNet();
            entity.LastRefreshTime = lastRefresh;
            entity.ShopItems = new Dictionary<byte, ArenaShopItemInfo>();
            return new ArenaShopOperator(ArenaShop.FromServer(entity));
        }

        [Fact]
        public void TheShopRefreshesByItselfAtTheNextOfTheFirstThreeRefreshHours()
        {
            var now = new DateTime(2026, 1, 5, 11, 0, 0);
            // At 11:00 after a 10:00 refresh, the next hour is 12:00 and an automatic refresh must
            // wait. After 19:00 the next is 9:00 the following day, with 21 skipped, and a refresh
            // two days back is due now.
            Assert.Equal(new DateTime(2026, 1, 5, 12, 0, 0), ShopRefreshedAt(new DateTime(2026, 1, 5, 10, 0, 0)).NextRefreshShopTime(now));
            Assert.Equal(GameErrorCode.NeedWaitToNextRefreshShopTime, ShopRefreshedAt(new DateTime(2026, 1, 5, 10, 0, 0)).CheckCanAutoRefreshShopItems(now));
            Assert.Equal(new DateTime(2026, 1, 6, 9, 0, 0), ShopRefreshedAt(new DateTime(2026, 1, 5, 19, 0, 0)).NextRefreshShopTime(now));
            Assert.Equal(new DateTime(2026, 1, 5, 9, 0, 0), ShopRefreshedAt(new DateTime(2026, 1, 4, 19, 0, 0)).NextRefreshShopTime(now));
            Assert.Equal(GameErrorCode.Success, ShopRefreshedAt(new DateTime(2026, 1, 3, 10, 0, 0)).CheckCanAutoRefreshShopItems(now));
        }

        [Fact]
        public void EachManualRefreshCostsMoreHonorUntilTheHonorIsShort()
        {
            var shop = ShopRefreshedAt(new DateTime(2026, 1, 5, 10, 0, 0));
            var arena = new Arena { Honor = 330 };
            uint paid;

            // Honor 330 pays 125, then 200, leaving 5; a third refresh would cost 325, more than
            // is left.
            Assert.Equal(125u, shop.ManualRefreshShopCost);
            Assert.Equal(GameErrorCode.Success, shop.CheckCanManualRefreshShopItems(arena));
            shop.ManualRefreshShopItems(arena, out paid);
            Assert.Equal(125u, paid);
            Assert.Equal(200u, shop.ManualRefreshShopCost);
            shop.ManualRefreshShopItems(arena, out paid);
            Assert.Equal(5u, arena.Honor);
            Assert.Equal(325u, shop.ManualRefreshShopCost);
            Assert.Equal(GameErrorCode.NotEnoughArenaHonorToRefreshShopItems, shop.CheckCanManualRefreshShopItems(arena));
        }
    }
}
