using System.Linq;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class StartTests
    {
        [Fact]
        public void BootShowsTheLoginScreenAndChangeServerListsTheServersOfTheData()
        {
            using (var player = GamePlayerExtensions.BootToFirstScreen())
            {
                Assert.DoesNotContain(player.Errors, line => line.Type == "Exception");
                Assert.Contains("label \"Ver ", player.Lines("UI_Login/lblVersion").Single());
                Assert.Contains("常青森林", player.Lines("FastLogin/lblCurrentServer").Single());
                Assert.Single(player.Lines("FastLogin/btnEnterGame  button"));

                player.Act(p => p.Click("btnChangeServer"));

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
                player.Act(p => p.Hold("UI_Login/Logo", 2f));
                Assert.Empty(player.Lines("DebugMenu/"));

                player.Act(p => p.Hold("UI_Login/Logo", 6f));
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
    }
}
