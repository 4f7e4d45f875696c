using System.Linq;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class DestinyTowerTests
    {
        public DestinyTowerTests(GameFixture game)
        {
        }

        [Fact]
        public void TheTowerOpensFromTheMorePlayMenuAndBeatingTheBossClimbsALayer()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonTower"));
                player.Act(p => p.Click("UI_MorePlay/Btn1"));
                Assert.Contains("第1层", player.Lines("UI_Tower/TittleTowerLayer").Single());
                Assert.Contains("\"第5层\"", player.Lines("TowerLayers/Layer5/LayerLabel").Single());

                player.Act(p => p.Click("UI_Tower/Fight"));
                Assert.Contains("第2层", player.Lines("UI_Tower/TittleTowerLayer").Single());
                Assert.Contains("第1层奖励", player.Lines("UI_Tower/Scroll View/Label").Single());
                // the strip: the layer reached is open, the next still dark
                Assert.DoesNotContain("TowerLayers/Layer2/IconBlackBg", player.Show(true));
                Assert.Contains("TowerLayers/Layer3/IconBlackBg", player.Show(true));

                player.Act(p => p.Click("UI_Tower/AutoFight"));
                Assert.Contains("VIP等级达到1后开启自动挑战", player.Lines("MessageBox/Message").Single());
            }
        }
    }
}
