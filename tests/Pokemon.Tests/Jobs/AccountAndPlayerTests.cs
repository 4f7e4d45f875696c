/*
 * Runs the game client through its first screen, player creation and server choice, and checks two
 * things: the text the client renders, read as lines through player.Lines, and the server's world
 * held by the shared GameFixture. The static helpers NewPlayerName and EnterWithNewPlayer are also
 * used by the arena and backpack tests, so each of those tests starts with a fresh player. Every
 * GamePlayer is disposed by a using block.
 */
using System;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>
    /// Joins the xUnit collection named game, so these tests run one after another with the other
    /// classes of that collection, and the constructor receives that collection's GameFixture.
    /// </summary>
    [Collection("game")]
    public class AccountAndPlayerTests
    {
        private readonly GameFixture _game;

        public AccountAndPlayerTests(GameFixture game)
        {
            _game = game;
        }

        internal static string NewPlayerName()
        {
            // Gives names such as Ash123456: Next excludes its upper bound, so the suffix has six
            // digits from 100000 to 999999. Names are not checked for uniqueness, and a repeat
            // would meet the server's name-taken refusal.
            return "Ash" + new Random().Next(100000, 999999);
        }

        /// <summary>Boots, enters the game (the SDK logs in a new account) and creates a player (BEFORE runs on the first screen).</summary>
        internal static GamePlayer EnterWithNewPlayer(string name, Action<GamePlayer> before = null)
        {
            // Nothing here checks that creation succeeded, which lets the name-taken test call
            // this a second time with the same name and then read the error label.
            var player = GamePlayerExtensions.BootToFirstScreen();
            if (before != null) before(player);
            player.Act(p => p.Click("btnEnterGame"));
            player.Act(p => p.Type("PlayerNameInput", name));
            player.Act(p => p.Click("CreatePlayerButton"));
            return player;
        }

        [Fact]
        public void EnteringCreatesAPlayerWhoseNameLevelAndMoneyTheMainMenuShows()
        {
            var name = NewPlayerName();
            using (var player = EnterWithNewPlayer(name))
            {
                Assert.Contains("\"" + name + "\"", player.Lines("UI_MainMenu/NameUILabel").Single());
                Assert.Contains("\"等级: 1\"", player.Lines("UI_MainMenu/LevelUILabel").Single());
                Assert.Contains("\"100000\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.Contains("\"100\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());

                var created = _game.Server.WithWorld(world => world.FindPlayerByName(GameServer_GamePath, name));
                var before = created.Entity.LastActiveTime;
                // Idling the engine for 31 s passes the 30 s status update that the assertion
                // below expects to move LastActiveTime forward on the server.
                player.InvokeStatic("UnityEngine.Engine", "Idle", 31.0);
                player.Frames(30);
                Assert.True(created.Entity.LastActiveTime > before, "the 30 s status update reached the server");
            }
        }

        private const string GameServer_GamePath = Stubs.GameServer.GameServer.GamePath;

        [Fact]
        public void CreatePlayerChecksTheNameAndTheRoleGivesGenderAndRandomName()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                player.Act(p => p.Click("btnEnterGame"));

                player.Act(p => p.Type("PlayerNameInput", "ab"));
                player.Act(p => p.Click("CreatePlayerButton"));
                Assert.Contains("名字太短了", player.Lines("UI_CreatePlayer/ErrorMessageLabel").Single());
                // A single line for the name input means the create screen is still open after the
                // refusal.
                Assert.Single(player.Lines("UI_CreatePlayer/PlayerNameInput"));

                player.Act(p => p.Type("PlayerNameInput", "Ash Ketchum"));
                player.Act(p => p.Click("CreatePlayerButton"));
                Assert.Contains("名字含有非法字符", player.Lines("UI_CreatePlayer/ErrorMessageLabel").Single());
                Assert.Empty(player.Lines("UI_MainMenu"));

                player.Act(p => p.Click("Role02"));
                Assert.Contains("toggle on", player.Lines("UI_CreatePlayer/Role02").First());
                Assert.Contains("toggle off", player.Lines("UI_CreatePlayer/Role01").First());
                // Picking a role fills the name input, so its line must not show an empty input.
                var random = player.Lines("UI_CreatePlayer/PlayerNameInput").Single();
                Assert.DoesNotContain("input \"\"", random);

                player.Act(p => p.Click("RandomNameButton"));
                Assert.DoesNotContain("input \"\"", player.Lines("UI_CreatePlayer/PlayerNameInput").Single());
            }
        }

        [Fact]
        public void ANameTakenOnTheServerIsRefusedWithTheServersMessage()
        {
            var name = NewPlayerName();
            // The first entry claims the name on the server and is disposed at once; the second
            // entry, with the same name, must be refused.
            using (EnterWithNewPlayer(name))
            {
            }

            using (var player = EnterWithNewPlayer(name))
            {
                Assert.Contains("名字已被使用", player.Lines("UI_CreatePlayer/ErrorMessageLabel").Single());
                Assert.Empty(player.Lines("UI_MainMenu"));
            }
        }

        [Fact]
        public void ChangingServerEntersTheChosenServer()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                player.Act(p => p.Click("btnChangeServer"));
                player.Act(p => p.Click("RightPanel/SingleServerItem0"));

                Assert.Contains("新手村", player.Lines("FastLogin/lblCurrentServer").Single());
                Assert.Empty(player.Lines("UI_Login/ServerList/WindowZone"));
            }
        }
    }
}
