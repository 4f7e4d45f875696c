/*
 * Drives a client through the group medal match against a shared game server and checks both the
 * screen and the server's world. Every test starts with EnterMatch, which makes a new player with
 * level-100 Pokemon and opens the match. Some tests then change the server's match record through
 * WithWorld before they click. The match's first member, Members[0], is the player itself.
 * Members[1] is the robot listed as Player0 in the medal grid. A new player starts with 100
 * diamonds: the revenge test spends exactly that and is left with 0.
 */
using System.Linq;
using Stubs.GameServer;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class MagnificentMatchTests
    {
        /// <summary>
        /// UI path prefix of the grid that lists the other members and their medal counts. Each
        /// member is under "Player" followed by its row index.
        /// </summary>
        private const string Medals = "UI_MagnificentMatch/GrdOthersMedal/";
        private readonly GameFixture _game;

        public MagnificentMatchTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>A new player, its team at level 100 (beating the arena robots), in the group match.</summary>
        private GamePlayer EnterMatch(out string name)
        {
            // The name is returned through the out parameter so that a test can find the same
            // player on the server later with ServerPlayer.
            name = AccountAndPlayerTests.NewPlayerName();
            var player = AccountAndPlayerTests.EnterWithNewPlayer(name);
            // The levels are raised on the server before the match opens, so that PvP fights
            // against the robots are won.
            _game.SetPokemonLevels(name, 100);
            player.Act(p => p.Click("ButtonTower"));
            player.Act(p => p.Click("UI_MorePlay/Btn2"));
            return player;
        }

        private PlayerState ServerPlayer(string name)
        {
            // Reads the player's server-side state through WithWorld, using the same name the
            // client entered with.
            return _game.Server.WithWorld(world => world.FindPlayerByName(GameServer.GamePath, name));
        }

        [Fact]
        public void TheMatchShowsTheGroupTheMonsterAndTheSummary()
        {
            string name;
            using (var player = EnterMatch(out name))
            {
                Assert.Contains("\"野生鲤鱼王\"", player.Lines("MonsterEntry/LblName").Single());
                // The player's own name must appear in quotes in the "MeEntry" row.
                Assert.Contains("\"" + name + "\"", player.Lines("UI_MagnificentMatch/MeEntry/LblName").Single());
                Assert.Contains("\"小茂\"", player.Lines(Medals + "Player0/LblName").Single());
                Assert.Contains("\"20\"", player.Lines(Medals + "Player0/LblMedalCount").Single());
                Assert.Contains("本次大赛剩余时间：1天23小时", player.Lines("UI_MagnificentMatch/LblLeftTime").Single());

                player.Act(p => p.Click("BtnBattleLog"));
                Assert.Contains("\"0\"", player.Lines("Statistics/Score/CurrentPointCountLabel").Single());
                Assert.Contains("\"小茂\"", player.Lines("Record/recordItems/Item0/PlayerName").Single());
                // The two trailing spaces end the path just before the element's kind in the
                // screen dump, so that only the button's own line matches and none of its
                // children. With nothing to take back yet, the button is disabled.
                Assert.Contains("disabled", player.Lines("Record/recordItems/Item0/RevengeButton  ").Single());
            }
        }

        [Fact]
        public void PvpTakesMedalsOnceInTheIntervalUnlessTheTimeIsReset()
        {
            string name;
            using (var player = EnterMatch(out name))
            {
                // The first fight takes 2 of the robot's 20 medals (20 to 18), and the player's
                // own count becomes 2.
                player.Act(p => p.Click(Medals + "Player0/BtnFightFor"));
                Assert.Contains("\"18\"", player.Lines(Medals + "Player0/LblMedalCount").Single());
                Assert.Contains("我的       :2 ", player.Lines("UI_MagnificentMatch/LblMyMedal").Single());

                player.Act(p => p.Click(Medals + "Player1/BtnFightFor"));
                // A second robot can still be fought in the same interval.
                Assert.Contains("\"15\"", player.Lines(Medals + "Player1/LblMedalCount").Single());

                Assert.DoesNotContain("disabled", player.Lines("UI_MagnificentMatch/BtnResetTime  ").Single());
                // Resetting the time costs 10 diamonds (100 to 90). This allows Player1 to be
                // fought again, and that fight takes 1 more medal (15 to 14; the player's own
                // count goes from 2 to 3).
                player.Act(p => p.Click("UI_MagnificentMatch/BtnResetTime  "));
                Assert.Contains("\"90\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                player.Act(p => p.Click(Medals + "Player1/BtnFightFor"));
                Assert.Contains("\"14\"", player.Lines(Medals + "Player1/LblMedalCount").Single());
                Assert.Contains("我的       :3 ", player.Lines("UI_MagnificentMatch/LblMyMedal").Single());
            }
        }

        [Fact]
        public void RevengeTakesBackTheMedalsForDiamondsAndProtectionNeedsDiamondsLeft()
        {
            string name;
            using (var player = EnterMatch(out name))
            {
                var state = ServerPlayer(name);
                _game.Server.WithWorld(world =>
                {
                    var match = world.GroupMatchOf(state);
                    // Writing -4 into the revenge table records that Members[1] took 4 medals from
                    // the player, without a fight being needed. The lambda returns the assigned
                    // value only because WithWorld expects a result.
                    return match.Revenge[state.Id][match.Members[1].MemberId] = -4;
                });
                player.Act(p => p.Click("BtnBattleLog"));
                Assert.Contains("\"4\"", player.Lines("Record/recordItems/Item0/CanGrabCountNum").Single());

                player.Act(p => p.Click("Record/recordItems/Item0/RevengeButton  "));
                Assert.Contains("是否花费100钻石夺回奖章", player.Lines("MessageBox/Message").Single());
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // The revenge costs all 100 diamonds. It clears the 4 that could be taken back and
                // takes them from Player0, which goes from 20 to 16. This shows that Members[1] is
                // the robot shown as Player0.
                Assert.Contains("\"0\"", player.Lines("Record/recordItems/Item0/CanGrabCountNum").Single());
                Assert.Contains("\"16\"", player.Lines(Medals + "Player0/LblMedalCount").Single());
                Assert.Equal(0u, _game.Server.WithWorld(world => state.Entity.RealMoney));

                // With 0 diamonds left, buying protection leaves the protection count at 0.
                player.Act(p => p.Click("UI_MagnificentMatch/BtnResurgence"));
                Assert.Contains("保护次数 0次", player.Lines("UI_MagnificentMatch/LblProtectCount").Single());
            }
        }

        [Fact]
        public void ARobotTakesMedalsFromThePlayerEachPvpIntervalAndTheyCanBeTakenBack()
        {
            string name;
            // Draws(false) is set for the whole test, before the player enters the match.
            using (_game.Draws(false))
            using (var player = EnterMatch(out name))
            {
                var state = ServerPlayer(name);
                _game.Server.WithWorld(world =>
                {
                    var match = world.GroupMatchOf(state);
                    // Moving the match start 5 minutes earlier makes the server count a PvP
                    // interval as passed. Setting the player's own points to 10 gives the robot a
                    // medal to take.
                    match.StartTime = match.StartTime.AddMinutes(-5);
                    return match.Members[0].Point = 10;
                });
                player.Act(p => p.Click("BtnBattleLog"));
                // The robot took 1 medal (10 to 9), and the record lists it with 1 medal that can
                // be taken back, with the revenge button enabled.
                Assert.Contains("\"9\"", player.Lines("Statistics/Score/CurrentPointCountLabel").Single());
                Assert.Contains("\"小茂\"", player.Lines("Record/recordItems/Item0/PlayerName").Single());
                Assert.Contains("\"1\"", player.Lines("Record/recordItems/Item0/CanGrabCountNum").Single());
                Assert.DoesNotContain("disabled", player.Lines("Record/recordItems/Item0/RevengeButton  ").Single());
            }
        }

        [Fact]
        public void BuyingProtectionCountsItAndCostsDiamonds()
        {
            string name;
            using (var player = EnterMatch(out name))
            {
                player.Act(p => p.Click("UI_MagnificentMatch/BtnResurgence"));
                // One protection costs 10 diamonds (100 to 90).
                Assert.Contains("保护次数 1次", player.Lines("UI_MagnificentMatch/LblProtectCount").Single());
                Assert.Contains("\"90\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                // The server marks the player's own member as protected until turn 8.
                Assert.Equal(8, _game.Server.WithWorld(world => world.GroupMatchOf(ServerPlayer(name)).Members[0].InvicibleEndTurn));
            }
        }
    }
}
