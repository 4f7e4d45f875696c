/*
 * Drives the started game through its shop, gold-buying and recharge screens, and checks what the
 * client shows against what the stub server holds. Each test enters with a fresh player from
 * AccountAndPlayerTests, clicks through player.Act and reads screen lines by their path. Where
 * client and server must agree, money is set on both the server's world and the client's player.
 * _game.Draws fixes the random draws: false takes the first choice and true the last, as the
 * gold-buying test's comments show. The Logic and Code helpers reach the game's managers by
 * reflection and bring its error codes over as this assembly's GameErrorCode.
 */
using System;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class ShopAndRechargeTests
    {
        /// <summary>
        /// The shared fixture of the "game" collection, holding the stub server and the draw
        /// control.
        /// </summary>
        private readonly GameFixture _game;

        public ShopAndRechargeTests(GameFixture game)
        {
            _game = game;
        }


        /// <summary>
        /// Reads the static GameManager.Instance of the game's own assembly, then its member called
        /// name, so the tests can call logic objects such as ShopLogic and RechargeLogic that only
        /// the game's types reach.
        /// </summary>
        private static object Logic(GamePlayer player, string name)
        {
            return player.Get(player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.GameManager"), "Instance"), name);
        }

        /// <summary>The game's error code (of the boot's own load context) as the tests' one.</summary>
        private static GameErrorCode Code(object code)
        {
            // Convert.ToUInt32 reads the value as a number, so only the two enums' numbers have to
            // agree, not their types.
            return (GameErrorCode)Convert.ToUInt32(code);
        }

        /// <summary>Clicks and runs a few frames: the 2 s tip is still up.</summary>
        [Fact]
        public void ShopShowsTheServersItemsBuysOneChecksMoneyBuysAllAndRefreshes()
        {
            // Draws(false) holds for the whole test except the refresh near the end, so the shop
            // first opens with its first draws.
            using (_game.Draws(false))
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                // 10000 gold: the price of Item3 more than is left after Item0
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // Server and client both get 10000, so the two sides start from the same gold.
                _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.GameMoney = 10000);
                player.Set(player.CurrentPlayer(), "GameMoney", 10000UL);
                player.Act(p => p.Click("ButtonShop"));
                Assert.Contains("\"金币袋\"", player.Lines("UI_Shop/GrdEntry/Item0/LblName").Single());
                Assert.Contains("\"10000\"", player.Lines("UI_Shop/GrdEntry/Item3/LblPrice").Single());
                // Six entries fill the grid, each with its own buy button.
                Assert.Equal(6, player.Lines("/BtnBuy/Label").Count(l => l.Contains("GrdEntry")));

                // a diamond item without the diamonds: the recharge screen
                Assert.Contains("\"铜钥匙\"", player.Lines("UI_Shop/GrdEntry/Item2/LblName").Single());
                // With no diamonds, the diamond-priced Item2 opens the recharge screen instead of
                // buying; the diamonds are put back to 100 once it is closed.
                player.Set(player.CurrentPlayer(), "RealMoney", 0u);
                player.Act(p => p.Click("Item2/BtnBuy"));
                Assert.NotEmpty(player.Lines("UI_RechargeVip/BtnRecharge"));
                player.Act(p => p.Click("UI_RechargeVip/BtnClose"));
                player.Set(player.CurrentPlayer(), "RealMoney", 100u);

                // Item0 costs 2000 gold, so 10000 drops to 8000; the bought entry's button turns
                // disabled, and item0001 goes from 3 to 1 + 3.
                player.Act(p => p.Click("Item0/BtnBuy"));
                Assert.Contains("\"8000\"", player.Lines("UI_Shop/LblGameMoney").Single());
                Assert.Contains("(disabled)", player.Lines("Item0/BtnBuy ").Single());
                Assert.Equal(1 + 3, player.Invoke(player.Get(player.CurrentPlayer(), "ItemInventory"), "GetItemCount", "item0001"));

                // Item3's 10000 is more than the 8000 left, so a message box offers to buy gold,
                // and the gold stays at 8000.
                player.Act(p => p.Click("Item3/BtnBuy"));
                Assert.Contains("\"金币不足，是否前往购买金币？\"", player.Lines("MessageBox/Message").Single());
                Assert.Contains("\"8000\"", player.Lines("UI_Shop/LblGameMoney").Single());

                // OK leads to the gold-buying screen, where one buy of 15600 gives the 23600 seen
                // back in the shop.
                player.Act(p => p.Click("MessageBox/BtnOK"));
                player.Act(p => p.Click("UI_BuyGameMoney/BtnBuy"));
                player.Act(p => p.Click("UI_BuyGameMoney/BtnExit"));
                Assert.Contains("\"23600\"", player.Lines("UI_Shop/LblGameMoney").Single());

                // Buy-all spends 15500 of the 23600 gold, and together with the gold purchase
                // before it leaves 70 of the 100 diamonds; Item0's button is enabled again.
                player.Act(p => p.Click("UI_Shop/BtnBuyAll"));
                Assert.Contains("\"8100\"", player.Lines("UI_Shop/LblGameMoney").Single());
                Assert.Contains("\"70\"", player.Lines("UI_Shop/LblRealMoney").Single());
                Assert.DoesNotContain("(disabled)", player.Lines("Item0/BtnBuy ").Single());

                // At VIP 0 the refresh only shows a tip. At VIP 1 Item0 is bought first, so its
                // enabled button afterwards shows a new list; the diamonds fall from 70 to 60
                // across that buy and the refresh.
                Assert.Contains("无法刷新商店", player.TipAfterClick("UI_Shop/BtnRefresh"));
                player.Set(player.CurrentPlayer(), "VipLevel", (byte)1);
                player.Act(p => p.Click("Item0/BtnBuy"));
                // Draws(true) takes the level's last rows first, which fills the first grid cells
                // checked below.
                using (_game.Draws(true))
                    player.Act(p => p.Click("UI_Shop/BtnRefresh"));
                Assert.Contains("\"60\"", player.Lines("UI_Shop/LblRealMoney").Single());
                Assert.DoesNotContain("(disabled)", player.Lines("Item0/BtnBuy ").Single());
                // the six drawn from the eight rows of the level: the last ones first
                Assert.Contains("\"宝石碎片\"", player.Lines("UI_Shop/GrdEntry/Item0/LblName").Single());
                Assert.Contains("\"精灵球\"", player.Lines("UI_Shop/GrdEntry/Item1/LblName").Single());
            }
        }

        [Fact]
        public void BuyingGameMoneyTradesDiamondsForGoldAsOftenAsTheVipLevelAllows()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                // Clicking the gold on the main menu opens the gold-buying screen, with three buys
                // a day at VIP 0 for 15600 gold each.
                player.Act(p => p.Click("GoldUILabel"));
                Assert.Contains("今日剩余购买次数：3", player.Lines("UI_BuyGameMoney/LblLeftCount").Single());
                Assert.Contains("\"15600\"", player.Lines("UI_BuyGameMoney/LblAmount").Single());

                // the first critical info (weight 80, ×1), then the last (weight 5, ×5)
                using (_game.Draws(false))
                    Assert.Contains("获得15600金币", player.TipAfterClick("UI_BuyGameMoney/BtnBuy"));
                using (_game.Draws(true))
                    Assert.Contains("暴击×5！获得78000金币", player.TipAfterClick("UI_BuyGameMoney/BtnBuy"));
                using (_game.Draws(false))
                    player.Act(p => p.Click("UI_BuyGameMoney/BtnBuy"));
                // Three buys give 15600, then a ×5 critical of 78000, then 15600 again, ending at
                // 209200, so the new player began with 100000 gold; the three buys took 40 of the
                // 100 diamonds.
                Assert.Contains("\"209200\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.Contains("\"60\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                Assert.Contains("今日剩余购买次数：0", player.Lines("UI_BuyGameMoney/LblLeftCount").Single());

                // A fourth buy is refused with a tip and changes nothing; the server's world holds
                // the same 60 diamonds and 209200 gold as the client.
                Assert.Contains("今日购买金币次数已用完", player.TipAfterClick("UI_BuyGameMoney/BtnBuy"));
                Assert.Contains("\"209200\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                var onServer = _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == (string)player.Get(player.CurrentPlayer(), "Name")));
                Assert.Equal(60u, onServer.Entity.RealMoney);
                Assert.Equal(209200ul, onServer.Entity.GameMoney);
            }
        }

        [Fact]
        public void RechargeListsTheDataAndAnUnpaidPaymentAddsNoDiamondsAndTheVipBoxIsBought()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                // The diamond label opens the recharge list: cell 0 gives 60 diamonds, cell 4
                // shows 30 in its month-day label, and 60 more diamonds reach the next VIP level.
                player.Act(p => p.Click("DiamondUILabel"));
                Assert.Contains("\"60\"", player.Lines("UwciExt/Item0/FixDiamondUILabel").Single());
                Assert.Contains("\"30\"", player.Lines("UwciExt/Item4/MonthDayUILabel").Single());
                Assert.Contains("再充值 [ffe50f]60[-] 钻石", player.Lines("UI_RechargeVip/VipTipUILabel").Single());
                Assert.Empty(player.Lines("BtnBuyBoxUIButton")); // the VIP page is not open

                // The SDK stub answers unpaid by default, so the recharge fails and the diamonds
                // stay at 100.
                player.Act(p => p.Click("UwciExt/Item0"));
                Assert.Contains("充值失败", player.Lines("TipBox/Label").Single());
                Assert.Contains("\"100\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());

                player.Act(p => p.Click("BtnViewVip"));
                Assert.Contains("\"0\"", player.Lines("_uiVip/VipUILabel").Single());
                Assert.Empty(player.Lines("UwciExt")); // the recharge cells stay on the recharge page
                // an OK-only box (the VIP 0 box refused for want of diamonds) leaves later boxes whole
                player.Set(player.CurrentPlayer(), "RealMoney", 5u);
                // The VIP 0 box is refused at 5 diamonds with a box that has only OK. At 100
                // diamonds it costs 10, leaving 90, and its button turns disabled.
                player.Act(p => p.Click("BtnBuyBoxUIButton"));
                Assert.Contains("\"购买失败\"", player.Lines("MessageBox/Title").Single());
                Assert.Empty(player.Lines("MessageBox/BtnCancel"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                player.Set(player.CurrentPlayer(), "RealMoney", 100u);
                player.Act(p => p.Click("BtnBuyBoxUIButton"));
                Assert.Contains("\"90\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                Assert.Contains("(disabled)", player.Lines("BtnBuyBoxGameObject/BtnBuyBoxUIButton").Single());
                // a higher VIP's page hides its box's buy button
                player.Act(p => p.Click("BtnArrowRight"));
                Assert.Contains("\"1\"", player.Lines("_uiVip/VipUILabel").Single());
                Assert.Empty(player.Lines("BtnBuyBoxUIButton"));
                Assert.Empty(player.Lines("BtnBuyMoneyUILabel")); // nor its price
                // The VIP 0 box put 2 item0001 on top of the new player's 3, on the client and on
                // the server alike.
                Assert.Equal(2 + 3, player.Invoke(player.Get(player.CurrentPlayer(), "ItemInventory"), "GetItemCount", "item0001"));
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                Assert.Equal(2 + 3, _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.ItemInventory.GetItemCount("item0001")));

                // The pet screen's enlarge prompt is the later box: it must again show its
                // 50-diamond price with a Cancel button.
                player.Act(p => p.Click("UI_RechargeVip/BtnClose"));
                player.Act(p => p.Click("ButtonPet"));
                player.Act(p => p.Click("btnEnlarge"));
                Assert.Contains("50钻石", player.Lines("MessageBox/Message").Single());
                Assert.Contains("\"取消\"", player.Lines("MessageBox/BtnCancel/Label").Single());
            }
        }

        [Fact]
        public void APaidPaymentTakesTheCodesPaidPathAndWaitsForTheServersOrder()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                // PayAnswersPaid is a static on the SDK stub in the plugins assembly. True makes
                // the payment report paid, so the client shows a wait tip for the server's order,
                // and the diamonds stay at 100.
                player.Set(player.PluginsAssembly.GetType("UnityThirdPartySdk"), "PayAnswersPaid", true);
                player.Act(p => p.Click("DiamondUILabel"));
                player.Act(p => p.Click("UwciExt/Item1"));
                Assert.Contains("订单处理中，请稍候", player.Lines("TipBox/Label").Single());
                Assert.Contains("\"100\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
            }
        }

        [Fact]
        public void BuyGameMoneyAndVipBoxChecksFollowVipLevelAndBuyCount()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonShop"));
                var shop = Logic(player, "ShopLogic");
                // CostRealMoneyOfBuyGameMoney gives 40 for a count of 3; at VIP 0 a count of 3
                // passes and 4 is over the daily limit.
                Assert.Equal(40u, player.Invoke(shop, "CostRealMoneyOfBuyGameMoney", (byte)3));
                Assert.Equal(GameErrorCode.Success, Code(player.Invoke(shop, "CheckCanBuyGameMoney", (byte)3)));
                Assert.Equal(GameErrorCode.TodayBuyGameMoneyOverVipLevelLimit, Code(player.Invoke(shop, "CheckCanBuyGameMoney", (byte)4)));
                // yesterday's buys, up to the limit, count no more on a new day
                var shopInfo = player.Get(shop, "ShopInfo");
                // Three buys stamped a day earlier no longer count, so a count of 3 passes again.
                player.Set(shopInfo, "BuyGameMoneyCount", (byte)3);
                player.Set(shopInfo, "LastBuyGameMoneyTime", DateTime.Now.AddDays(-1));
                Assert.Equal(GameErrorCode.Success, Code(player.Invoke(shop, "CheckCanBuyGameMoney", (byte)3)));

                var recharge = Logic(player, "RechargeLogic");
                // At VIP 0 the VIP 0 box passes, while the VIP 1 box is refused with
                // VipCanNotRefreshShop.
                Assert.Equal(GameErrorCode.Success, Code(player.Invoke(recharge, "CheckBuyVipBox", "vipbox00")));
                Assert.Equal(GameErrorCode.VipCanNotRefreshShop, Code(player.Invoke(recharge, "CheckBuyVipBox", "vipbox01")));
                // At VIP 2 a count of 5 passes, 6 costs more than the 100 diamonds, 9 is over the
                // limit, and the VIP 2 box costs more than the player holds.
                player.Set(player.CurrentPlayer(), "VipLevel", (byte)2);
                Assert.Equal(GameErrorCode.Success, Code(player.Invoke(shop, "CheckCanBuyGameMoney", (byte)5)));
                Assert.Equal(GameErrorCode.NotEnoughRealMoneyConsume, Code(player.Invoke(shop, "CheckCanBuyGameMoney", (byte)6)));
                Assert.Equal(GameErrorCode.TodayBuyGameMoneyOverVipLevelLimit, Code(player.Invoke(shop, "CheckCanBuyGameMoney", (byte)9)));
                Assert.Equal(GameErrorCode.NotEnoughRealMoneyConsume, Code(player.Invoke(recharge, "CheckBuyVipBox", "vipbox02")));
            }
        }

        [Fact]
        public void WhatTheShopSoldIsKeptAtTheNextLogin()
        {
            string kept = null;
            // PlayTwice runs the first action, then the second after logging in again. The text
            // from Kept must be the same both times.
            _game.PlayTwice(player =>
            {
                // the shop drawn with the first draws: item0001 first
                using (_game.Draws(false))
                    player.Act(p => p.Click("ButtonShop"));
                // Buying it raises item0001 to 4 in the kept record.
                player.Act(p => p.Click("Item0/BtnBuy"));
                kept = player.Kept();
                Assert.Contains(" item0001:4 ", kept);
            }, player => Assert.Equal(kept, player.Kept()));
        }
    }
}
