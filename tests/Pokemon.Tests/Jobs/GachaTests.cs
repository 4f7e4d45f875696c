/*
 * Plays one player across three logins from one temporary data folder. On the first login the new
 * player is below level 5 and is refused the park. The server then sets level 5 and funds, and the
 * second login makes one and ten normal and rare draws until gold and diamonds are both used up
 * and further draws are refused. The third login checks that the client's pokemon and potion
 * counts and its zero balances match the server's. The folder is deleted in finally even when an
 * assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>
    /// Shares the collection's server with the other game tests.
    /// </summary>
    [Collection("game")]
    public class GachaTests
    {
        private readonly GameFixture _game;

        public GachaTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void APlayerAtTheParkLevelDrawsOneAndTenOfEachKindAndKeepsThemAfterANewLogin()
        {
            // A new folder for each run, so the first boot starts with no saved login.
            var dataDir = Path.Combine(Path.GetTempPath(), "gacha-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            var name = AccountAndPlayerTests.NewPlayerName();
            try
            {
                using (var player = GamePlayerExtensions.BootToFirstScreen(dataDir))
                {
                    player.Act(p => p.Click("btnEnterGame"));
                    player.Act(p => p.Type("PlayerNameInput", name));
                    player.Act(p => p.Click("CreatePlayerButton"));
                    // Below level 5 the park is refused with a tip, and its window never opens.
                    Assert.Contains("需要达到5级才能进入精灵乐园", player.TipAfterClick("ButtonPark"));
                    Assert.Empty(player.Lines("UI_ExtractCard"));
                }
                // Keeps the server's player object; it is changed and read again inside WithWorld.
                var onServer = _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name));
                _game.Server.WithWorld(world =>
                {
                    onServer.Entity.Level = 5;
                    // The gold is 11 times the 10000 price shown, one single plus one ten-draw;
                    // both balances read 0 after the draws.
                    onServer.Entity.GameMoney = 11 * 10000;
                    // The lambda has to return a value for WithWorld, so it returns the last
                    // assignment.
                    return onServer.Entity.RealMoney = 10 * 280;
                });

                using (var player = GamePlayerExtensions.BootToFirstScreen(dataDir))
                {
                    player.Act(p => p.Click("btnEnterGame"));
                    player.Act(p => p.Click("ButtonPark"));
                    Assert.Contains("10000金币/次  普通扭蛋券：0", player.Lines("UI_ExtractCard/LblNormalPrice").Single());
                    Assert.Contains("本次免费", player.Lines("UI_ExtractCard/LblFreeTime").Single());
                    Assert.Contains("耿鬼 超梦 喷火龙", player.Lines("UI_ExtractCard/LblSpecialItems").Single());

                    player.Act(p => p.Click("BtnNormalOne"));
                    var one = player.Lines("UI_ExtractCard/LblResult").Single();
                    player.Act(p => p.Click("BtnNormalTen"));
                    // A ten-draw result is more than 20 characters longer than a single one.
                    Assert.True(player.Lines("UI_ExtractCard/LblResult").Single().Length > one.Length + 20);
                    Assert.Contains("\"0\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                    Assert.Contains("金币不足", player.TipAfterClick("BtnNormalOne"));

                    Assert.Contains("首次珍稀抽卡", player.Lines("UI_ExtractCard/LblFirstRare").Single());
                    player.Act(p => p.Click("BtnRareOne"));
                    // The first rare draw always gives this one named result.
                    Assert.Contains("\"火恐龙\"", player.Lines("UI_ExtractCard/LblResult").Single());
                    var free = player.Lines("UI_ExtractCard/LblFreeTime").Single();
                    Assert.Contains("后免费", free);
                    // Idles the engine 2 s and runs a few frames, so the free-time countdown label
                    // changes while it is shown.
                    player.InvokeStatic("UnityEngine.Engine", "Idle", 2.0);
                    player.Frames(5);
                    Assert.NotEqual(free, player.Lines("UI_ExtractCard/LblFreeTime").Single()); // it counts down while shown
                    Assert.Empty(player.Lines("UI_ExtractCard/LblFirstRare"));
                    player.Act(p => p.Click("BtnRareTen"));
                    // The result's lines are joined by a literal backslash and n in the shown
                    // text, so splitting on it gives 10 parts.
                    Assert.Equal(10, player.Lines("UI_ExtractCard/LblResult").Single().Split(new[] { "\\n" }, StringSplitOptions.None).Length);
                    Assert.Contains("\"0\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                    Assert.Contains("钻石不足", player.TipAfterClick("BtnRareOne"));
                }

                using (var player = GamePlayerExtensions.BootToFirstScreen(dataDir))
                {
                    player.Act(p => p.Click("btnEnterGame"));
                    var current = player.CurrentPlayer();
                    int pokemons = 0, potions = 0;
                    _game.Server.WithWorld(world =>
                    {
                        pokemons = onServer.Entity.PokemonInventoryEntity.Pokemons.Count;
                        return potions = onServer.Entity.ItemInventory.GetItemCount("item0010");
                    });
                    // Counts read from the server after the relogin, which the client's own counts
                    // below must match.
                    Assert.Equal(3 + 22, pokemons + potions - 5);
                    Assert.Equal(pokemons, player.Get(current, "PokemonInventory.Pokemons.Count"));
                    Assert.Equal(potions, player.Invoke(player.Get(current, "ItemInventory"), "GetItemCount", "item0010"));
                    Assert.Contains("\"0\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                    Assert.Contains("\"0\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                }
            }
            finally
            {
                // Removes the folder and its saved login.
                Directory.Delete(dataDir, true);
            }
        }
    }
}
