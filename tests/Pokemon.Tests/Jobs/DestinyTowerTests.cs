/*
 * Drives the game client by clicking named UI objects and checks what it shows, then reads the
 * server's player through _game.Server.WithWorld to confirm the same state there. The first test
 * climbs one layer by a fight and tries auto fight below and at VIP 1. The second sweeps in one
 * session and checks the result again after the next login.
 */
using System;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class DestinyTowerTests
    {
        private readonly GameFixture _game;

        public DestinyTowerTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheTowerOpensFromTheMorePlayMenuAndBeatingTheBossClimbsALayer()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonTower"));
                Assert.Contains("\"命运之塔\"", player.Lines("UI_MorePlay/Item1TitleUILabel").Single());
                player.Act(p => p.Click("UI_MorePlay/Btn1"));
                Assert.Contains("第1层", player.Lines("UI_Tower/TittleTowerLayer").Single());
                Assert.Contains("\"第5层\"", player.Lines("TowerLayers/Layer5/LayerLabel").Single());

                // A new player stands at layer 1, because Tower turns a stored 0 into 1, so this
                // fight is against the layer-1 boss. The title moving to layer 2 shows that the
                // fight was won.
                player.Act(p => p.Click("UI_Tower/Fight"));
                Assert.Contains("第2层", player.Lines("UI_Tower/TittleTowerLayer").Single());
                Assert.Contains("第1层奖励", player.Lines("UI_Tower/Scroll View/Label").Single());
                // the strip: the layer reached is open, the next still dark
                Assert.DoesNotContain("TowerLayers/Layer2/IconBlackBg", player.Show(true));
                Assert.Contains("TowerLayers/Layer3/IconBlackBg", player.Show(true));
                // These are the client's own fight results, read by reflection. The newest entry
                // is the fight just fought, and its first enemy is the single boss the server
                // builds from the layer's row.
                var fights = (System.Collections.IList)player.Get(player.CurrentPlayer(), "FightResultInfos");
                var enemies = (System.Collections.IList)player.Get(fights[fights.Count - 1], "FightRecord.EnemyFightPokemonsInfos");
                Assert.Equal("icon_pm018", player.Get(enemies[0], "AvatarId"));
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // The count is read from the server's bag rather than the client's, so it proves
                // that the won fight's drops were stored there.
                Assert.Equal(5 + 1, _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.ItemInventory.GetItemCount("item0010")));

                player.Act(p => p.Click("UI_Tower/AutoFight"));
                Assert.Contains("VIP等级达到1后开启自动挑战", player.Lines("MessageBox/Message").Single());

                // at VIP 1 it climbs until a lost fight, whose layer stays the one to fight
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // Only the client's copy of the VIP level is raised. The server's AutoFight does
                // no VIP check, so the refusal above came from the client alone.
                player.Set(player.CurrentPlayer(), "VipLevel", (byte)1);
                player.Act(p => p.Click("UI_Tower/AutoFight"));
                // AutoFight never climbs past a lost fight. Above 2 means that at least the
                // layer-2 boss was beaten, and the client's layer must match the server's.
                var climbed = _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).DestinyTowerLayer);
                Assert.True(climbed > 2);
                Assert.Equal(climbed, player.Get(player.CurrentPlayer(), "DestinyTowerLayer"));
                fights = (System.Collections.IList)player.Get(player.CurrentPlayer(), "FightResultInfos");
                Assert.False((bool)player.Get(fights[fights.Count - 1], "FightRecord.Win"));
            }
        }

        [Fact]
        public void TheTowersDropsAndTheDaysFreeSweepAreKeptAtTheNextLogin()
        {
            string kept = null;
            // The second action runs at a later login of the same player, and kept carries the
            // first session's snapshot across to it.
            _game.PlayTwice(player =>
            {
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // The layer is set on the server before the tower screen opens. The sweep then
                // covers layers 1 to 10, since its loop runs while layer < 11.
                _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).DestinyTowerLayer = 11);
                player.Act(p => p.Click("ButtonTower"));
                player.Act(p => p.Click("UI_MorePlay/Btn1"));
                player.Act(p => p.Click("UI_Tower/Sweep"));
                // No message box means no payment was asked, because the day's first sweep is
                // free.
                Assert.Empty(player.Lines("MessageBox/Message"));
                kept = player.Kept();
                Assert.Contains(" item0010:13 ", kept);
            }, player =>
            {
                Assert.Equal(kept, player.Kept());
                // the day's free sweep is used: the next costs 150 diamonds, more than a new player has
                player.Act(p => p.Click("ButtonTower"));
                player.Act(p => p.Click("UI_MorePlay/Btn1"));
                player.Act(p => p.Click("UI_Tower/Sweep"));
                Assert.Contains("是否话费150钻石", player.Lines("MessageBox/Message").Single());
            });
        }
    }
}
