/*
 * Boots the game client to its login screen, or into a player's main menu, and checks the first
 * screens against the data and the stub server. The tests read screen lines and call the game's
 * statics by reflection. The assertion test swaps the server's error log for a capture and puts
 * the old writer back in finally, because the fixture is shared by the whole collection.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture _game;

        public StartTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void BootShowsTheLoginScreenAndChangeServerListsTheServersOfTheData()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                // No line of the player's error output may be an exception.
                Assert.DoesNotContain(player.Errors, line => line.Type == "Exception");
                Assert.Contains("label \"Ver ", player.Lines("UI_Login/lblVersion").Single());
                Assert.Contains("常青森林", player.Lines("FastLogin/lblCurrentServer").Single());
                Assert.Single(player.Lines("FastLogin/btnEnterGame  button"));

                player.Act(p => p.Click("btnChangeServer"));

                // Only the lines naming a server are kept: the data's two servers, in order.
                var servers = player.Lines("RightPanel/SingleServerItem").Where(line => line.Contains("lblName")).ToArray();
                Assert.Equal(2, servers.Length);
                Assert.Contains("新手村", servers[0]);
                Assert.Contains("常青森林", servers[1]);
            }
        }

        [Fact]
        public void HoldingTheLogoFiveSecondsOpensTheDebugMenuWhichClearsTheRecords()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                // Two seconds on the logo is too short to open the debug menu; six seconds opens
                // it.
                player.Act(p => p.Hold("UI_Login/Logo", 2f));
                Assert.Empty(player.Lines("DebugMenu/"));

                player.Act(p => p.Hold("UI_Login/Logo", 6f));
                // Both records are set first, so each clear button has something to remove.
                player.InvokeStatic("UnityEngine.PlayerPrefs", "SetString", "RecentServer#1", "x");
                player.InvokeStatic("UnityEngine.PlayerPrefs", "SetString", "UpdatedResourceKeys", "x");
                player.Act(p => p.Click("DebugMenu/btnClearUserRecord"));
                player.Act(p => p.Click("DebugMenu/btnClearUpdateRecord"));
                Assert.Equal(string.Empty, player.InvokeStatic("UnityEngine.PlayerPrefs", "GetString", "RecentServer#1"));
                Assert.Equal(string.Empty, player.InvokeStatic("UnityEngine.PlayerPrefs", "GetString", "UpdatedResourceKeys"));

                player.Act(p => p.Click("DebugMenu/btnClose"));
                Assert.Empty(player.Lines("DebugMenu/"));
            }
        }

        [Fact]
        public void TheServersAnnouncementShowsOnTheMainMenuOfAPlayerPastTheWelcomeUntilClosed()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            // The player is written to a data directory and marked on the server as past the award
            // process, so entering skips the welcome and shows the announcement.
            var dataDir = GenerateRoomAndWonderTradeTests.CreatePlayerInDataDir(name, false);
            _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity.FinishAwardProcess = true);
            using (var player = GenerateRoomAndWonderTradeTests.Enter(dataDir))
            {
                Assert.Contains("\"游戏公告\"", player.Lines("AnnounceGameObject/AnnounceTitleUILabel").Single());
                Assert.Contains("\"欢迎来到精灵世界\"", player.Lines("AnnounceTable/s0").Single());
                Assert.Contains("每日21点竞技场结算", player.Lines("AnnounceTable/s1").Single());

                player.Act(p => p.Click("AnnounceGameObject/BtnAnnounceClose"));
                Assert.Empty(player.Lines("AnnounceGameObject"));
            }
        }

        [Fact]
        public void AFailedAssertionOfTheGameLogicIsShownAndWrittenToTheServersLog()
        {
            var log = new StringWriter();
            var before = _game.Server.ErrorLog;
            // TextWriter.Synchronized locks around each write to the capture; the old log is
            // restored in finally for the tests that follow.
            _game.Server.ErrorLog = TextWriter.Synchronized(log);
            try
            {
                using (var player = GamePlayerExtensions.BootToFirstScreen())
                {
                    var logger = player.Get(player.GameType("Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase"), "Logger");
                    // Calling the shared logger's Assert with false shows a message box in the
                    // client and sends the text to the server's error log.
                    player.Act(p => p.Invoke(logger, "Assert", false, "pokemon count below zero"));
                    Assert.Contains("pokemon count below zero", player.Lines("MessageBox/Message").Single());
                }
                // The log is read after the player is disposed, and the word group in the pattern
                // matches whatever name the server writes there.
                Assert.Matches(@"client assertion failed \(\w+\): pokemon count below zero", log.ToString());
            }
            finally
            {
                _game.Server.ErrorLog = before;
            }
        }
    }
}
