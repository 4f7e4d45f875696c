/*
 * Checks the backpack screens, selling, treasure boxes and egg hatching for a new player, against
 * the starting bag listed in the summary. Helpers locate a cell by its name label, catch a
 * short-lived tip right after a tap, and read item counts from the server's world. This lets each
 * test compare what the client shows with what the server holds. Most tests start from a fresh
 * player; one uses the fixture's PlayTwice with a server-side change to the player's equipment.
 */
using System;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>
    /// The backpack, treasure boxes and pokemon eggs. A new player's bag (World.xml NewPlayer): equip001..003, equip005 (white),
    /// item0001 金币袋 x3, item0010 初级经验药水 x5, item0053 精灵球 x10, item0057 铜宝箱 x2, item0054 铜钥匙 x1,
    /// item0058 银宝箱 x1, item0059 金宝箱 x1, item0030 精灵蛋 x2, item0060 红宝石(1级) x5 and eight more kinds
    /// (17 kinds); 100000 gold, 100 diamonds.
    /// </summary>
    [Collection("game")]
    public class BackpackTests
    {
        private readonly GameFixture _game;

        public BackpackTests(GameFixture game)
        {
            _game = game;
        }

        private static GamePlayer EnterBackpackGoods(string name)
        {
            // Opens the bag and switches from the equipment tab, shown first, to the goods tab.
            var player = AccountAndPlayerTests.EnterWithNewPlayer(name);
            player.Act(p => p.Click("ButtonBag"));
            player.Act(p => p.Click("TglGoods"));
            return player;
        }

        /// <summary>The backpack cell (UI_Backpack/ScrollView/WcieItemList/ItemN) whose name label shows NAME.</summary>
        private static string Cell(GamePlayer player, string name)
        {
            // Single fails if no cell, or more than one, shows the name. The path is cut at
            // WcieItemList/ and its next segment taken, so a line containing
            // WcieItemList/Item3/lblName gives Item3.
            var line = player.Lines("UI_Backpack/ScrollView/WcieItemList/").Single(l => l.Contains("/lblName") && l.Contains("\"" + name + "\""));
            return line.Substring(line.IndexOf("WcieItemList/", StringComparison.Ordinal)).Split('/')[1];
        }

        /// <summary>A tap, and the tip it shows (read before the tip's time is out).</summary>
        private static string ClickForTip(GamePlayer player, string path)
        {
            // Click is called outside Act and only 20 frames run, so the tip is read while it
            // shows. RunUntilStable then settles the screen, and an absent tip gives an empty
            // string.
            player.Click(path);
            player.Frames(20);
            var tip = player.Lines("UIRoot/TipBox/Label").SingleOrDefault() ?? string.Empty;
            player.RunUntilStable();
            return tip;
        }

        private int ServerItemCount(string playerName, string templateId)
        {
            // Counts by template id in the named player's server inventory.
            return _game.Server.WithWorld(world =>
                world.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, playerName).Entity.ItemInventory.GetItemCount(templateId));
        }

        [Fact]
        public void TheBackpackListsEquipmentsAndItemsByKind()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonBag"));
                // The equipment tab shows first, with the four level-1 seed equipments filling 4
                // of 50 places.
                Assert.Equal(4, player.Lines("UI_Backpack/ScrollView/WcieItemList/").Count(l => l.Contains("lblEquipmentLevel  label \"LV1\"")));
                Assert.Contains("\"4/50\"", player.Lines("UI_Backpack/LblCapacity").Single());

                player.Act(p => p.Click("TglGoods"));
                Assert.Contains("toggle off", player.Lines("UI_Backpack/TglEqu ").Single());
                var names = player.Lines("UI_Backpack/ScrollView/WcieItemList/").Where(l => l.Contains("/lblName")).ToArray();
                // Seventeen kinds of goods: the ball stack of 10 comes first and the eggs
                // sixteenth, at index 15.
                Assert.Equal(17, names.Length);
                Assert.Contains("\"精灵球\"", names[0]);
                Assert.Contains("×10", player.Lines("UI_Backpack/ScrollView/WcieItemList/" + Cell(player, "精灵球") + "/lblNum").Single());
                Assert.Contains("\"精灵蛋\"", names[15]);
            }
        }

        [Fact]
        public void ABagOfMoreEquipmentsThanItsCellsShowsTheLaterOnesWhenDragged()
        {
            // The first delegate does nothing; the third gets the player's server entity and adds
            // twenty equip013; the second delegate checks the resulting bag.
            _game.PlayTwice(player => { }, player =>
            {
                player.Act(p => p.Click("ButtonBag"));
                Func<string, int> shown = icon => player.Lines("UI_Backpack/ScrollView/WcieItemList/").Count(l => l.EndsWith("/texIcon  texture " + icon));
                Assert.Equal(20, shown("icon_equip013"));

                // Of the 24 equipments, 20 strong ones show before dragging. A drag of 400 leaves
                // 16 of them in view with one equip001, and dragging back restores the first view.
                player.Act(p => p.Drag("WcieItemList", 400));
                Assert.Equal(16, shown("icon_equip013"));
                Assert.Equal(1, shown("icon_equip001"));
                player.Act(p => p.Drag("WcieItemList", -400));
                Assert.Equal(20, shown("icon_equip013"));
            }, entity =>
            {
                // 20 strong swords ahead of the 4 weak seed equipments (the bag lists by fight points)
                entity.LastActiveTime = DateTime.Now.AddHours(1);
                // ToList runs the lazy Select, so all twenty AddNewEquipment calls happen inside
                // WithWorld.
                _game.Server.WithWorld(world => Enumerable.Range(0, 20).Select(i => world.AddNewEquipment(entity, "equip013")).ToList());
            });
        }

        [Fact]
        public void AnItemsDetailsShowAndUsingItGivesItsMoney()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterBackpackGoods(name))
            {
                var cell = Cell(player, "金币袋");
                player.Act(p => p.Click("WcieItemList/" + cell));
                Assert.Contains("\"使用后获得1000金币\"", player.Lines("UI_BackpackGoodsDetails/LblDescription").Single());
                Assert.Empty(player.Lines("UI_BackpackGoodsDetails/BtnSell"));

                // Using one bag adds 1000 gold (100000 to 101000), leaves 2 of 3 in the cell and
                // on the server, and closes the details.
                Assert.Contains("获得1000金币", ClickForTip(player, "UI_BackpackGoodsDetails/BtnUse"));
                Assert.Contains("\"101000\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.Contains("×2", player.Lines("WcieItemList/" + cell + "/lblNum").Single());
                Assert.Empty(player.Lines("UI_BackpackGoodsDetails"));
                Assert.Equal(2, ServerItemCount(name, "item0001"));
            }
        }

        [Fact]
        public void SellingFromTheDetailsOrSelectingItemsPaysTheirPriceAndRefusesWhatCannotBeSold()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterBackpackGoods(name))
            {
                player.Act(p => p.Click("WcieItemList/" + Cell(player, "精灵球")));
                // Selling from the details sells the whole stack of 10 for 200 gold, so the ball
                // cell disappears.
                player.Act(p => p.Click("UI_BackpackGoodsDetails/BtnSell"));
                Assert.Contains("\"100200\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.DoesNotContain(player.Lines("UI_Backpack/ScrollView/WcieItemList/"), l => l.Contains("\"精灵球\""));

                player.Act(p => p.Click("BtnPatchSellGoods"));
                var box = Cell(player, "铜宝箱");
                // In selection mode the copper box is refused with a tip, and its checkbox stays
                // off.
                Assert.Contains("无法出售该物品", ClickForTip(player, "WcieItemList/" + box + "/chkSelect"));
                Assert.Contains("toggle off", player.Lines("WcieItemList/" + box + "/chkSelect").Single());
                player.Act(p => p.Click("WcieItemList/" + Cell(player, "初级经验药水") + "/chkSelect"));
                // Selecting the five potions offers 250 gold, 50 each; selling them brings gold
                // from 100200 to 100450.
                Assert.Contains("已选择5件道具，出售后可获得250金币", player.Lines("UI_Backpack/LblSelectNum").Single());

                player.Act(p => p.Click("UI_Backpack/BtnSell"));
                Assert.Contains("\"100450\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.Equal(0, ServerItemCount(name, "item0010"));
                // The server's GameMoney is a ulong, so the expected value carries the ul suffix
                // for Assert.Equal's type to match.
                Assert.Equal(100450ul, _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.GameMoney));
            }
        }

        [Fact]
        public void BatchSellSellsTheEquipmentsOfAQuality()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonBag"));
                player.Act(p => p.Click("BtnPatchSellEqu"));
                // All four seed equipments are white.
                Assert.Contains("\"白色装备*4\"", player.Lines("BpBatchSell/lblWhiteNum").Single());

                Assert.Contains("无法出售，无该类型装备", ClickForTip(player, "BpBatchSell/btnGreenSell"));
                // No green equipment exists, so that button only gives a tip. The white button
                // sells four for 400 gold, 100 each, emptying the bag to 0/50 and the server's
                // equipment list.
                Assert.Contains("出售成功，获得400金币", ClickForTip(player, "BpBatchSell/btnWhiteSell"));
                Assert.Contains("\"白色装备*0\"", player.Lines("BpBatchSell/lblWhiteNum").Single());
                Assert.Contains("\"0/50\"", player.Lines("UI_Backpack/LblCapacity").Single());
                Assert.Contains("\"100400\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.Equal(0, _game.Server.WithWorld(w =>
                    w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.PlayerEquipmentInventory.Equipments.Count));
            }
        }

        [Fact]
        public void OpeningTreasureBoxesShowsTheDropsWhichLandInTheBackpack()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            // Draws(false) holds for the whole test, and Draws(true) only around the silver box's
            // confirmation; each is disposed when its using ends.
            using (_game.Draws(false))
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonBag"));
                player.Act(p => p.Click("UI_Backpack/BtnOpenTreasureBox"));
                Assert.Contains("\"1\"", player.Lines("UI_OpenTreasureBox/LblKeyNumCopper").Single());

                // a box tapped shows the boxes' details in place of the main panel, 关闭 brings it back
                player.Act(p => p.Click("GrdTreasureBox/Box2"));
                Assert.Empty(player.Lines("GrdTreasureBox/"));
                Assert.Contains("需要铜钥匙打开", player.Lines("GrdTreasureBoxIntro/Box2/LblBoxDescription").Single());
                player.Act(p => p.Click("UI_OpenTreasureBox/BtnClose"));
                Assert.Empty(player.Lines("GrdTreasureBoxIntro/"));

                // the copper box with its key
                Assert.Contains("金币袋、初级经验药水", ClickForTip(player, "GrdTreasureBox/Box2/BtnOpenOne"));
                // Opening the copper box uses its one key: the box count falls from 2 to 1, keys
                // from 1 to 0, and gold bags on the server from 3 to 4.
                Assert.Contains("数量：1个", player.Lines("GrdTreasureBox/Box2/LblBoxNum").Single());
                Assert.Contains("\"0\"", player.Lines("UI_OpenTreasureBox/LblKeyNumCopper").Single());
                Assert.Equal(4, ServerItemCount(name, "item0001"));

                // the silver box without key: 50 diamonds, once confirmed; its three drawn from the last of its four
                player.Act(p => p.Click("GrdTreasureBox/Box1/BtnOpenOne"));
                Assert.Contains("可消耗50钻石开启1个银宝箱", player.Lines("MessageBox/Message").Single());
                using (_game.Draws(true))
                    player.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.Contains("\"50\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                Assert.Contains("数量：0个", player.Lines("GrdTreasureBox/Box1/LblBoxNum").Single());

                // the gold box needs 100 diamonds
                player.Act(p => p.Click("GrdTreasureBox/Box0/BtnOpenOne"));
                Assert.Contains("无法打开宝箱", ClickForTip(player, "MessageBox/BtnOK"));
                Assert.Contains("数量：1个", player.Lines("GrdTreasureBox/Box0/LblBoxNum").Single());

                player.Act(p => p.Click("UI_OpenTreasureBox/BtnExit"));
                player.Act(p => p.Click("TglGoods"));
                Assert.Contains("×4", player.Lines("WcieItemList/" + Cell(player, "金币袋") + "/lblNum").Single());
                // Back in the goods tab, there are four gold bags (the starting 3 plus the copper
                // box's) and six rubies against five at the start.
                Assert.Contains("×6", player.Lines("WcieItemList/" + Cell(player, "红宝石(1级)") + "/lblNum").Single());
            }
        }

        [Fact]
        public void UsingAPokemonEggHatchesAPokemonWhoseDetailsShow()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterBackpackGoods(name))
            {
                // Reads the client's pokemon collection through reflection. The same object is
                // counted again after hatching, so its Count shows the new pokemon.
                var pokemons = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"),
                    "Instance.CurrentPlayer.PokemonInventory.Pokemons");
                var before = ((System.Collections.ICollection)pokemons).Count;
                player.Act(p => p.Click("WcieItemList/" + Cell(player, "精灵蛋")));
                player.Act(p => p.Click("UI_BackpackGoodsDetails/BtnUse"));

                var hatched = player.Lines("UI_PokemonEgg/NameUILabel").Single();
                Assert.DoesNotContain("\"\"", hatched);
                Assert.Equal(before + 1, ((System.Collections.ICollection)pokemons).Count);
                Assert.Equal(1, ServerItemCount(name, "item0030"));
                Assert.Empty(player.Lines("UI_PokemonEgg/DetailInfo"));

                player.Act(p => p.Click("UI_PokemonEgg/IconUITexture"));
                // The hatch screen's name and the details' name are compared from their first
                // quote on, since the paths before it differ.
                Assert.Equal(hatched.Substring(hatched.IndexOf('"')), player.Lines("DetailInfo/PkName").Single().Substring(player.Lines("DetailInfo/PkName").Single().IndexOf('"')));
                player.Act(p => p.Click("DetailInfo/BtnBackUILabel"));
                Assert.Empty(player.Lines("UI_PokemonEgg/DetailInfo"));
                player.Act(p => p.Click("UI_PokemonEgg/BtnBackUIButton"));
                Assert.Empty(player.Lines("UI_PokemonEgg"));
                // One of the two eggs is left, both on the server and in the cell.
                Assert.Contains("×1", player.Lines("WcieItemList/" + Cell(player, "精灵蛋") + "/lblNum").Single());
            }
        }
    }
}
