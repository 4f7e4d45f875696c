/*
 * Exercises the arena, the rank lists and the red envelopes through the client's UI. It mixes this
 * with direct reads and writes of the server's world through _game.Server.WithWorld, which is how
 * the tests set fight counts, money, times and pokemon values before tapping. Each test enters
 * with a fresh player from AccountAndPlayerTests, so it starts from a new player's values as the
 * asserts show them (600 honor, five fights left today). Where a value is needed, it is taken from
 * a line by reading the part between its first pair of double quotes.
 */
using System;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Stubs.GameServer;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    [Collection("game")]
    public class ArenaRankListRedEnvelopeTests
    {
        /// <summary>
        /// Path prefix of the opponent list. Item5 is the entry the tests treat as the player just
        /// above, shown with a rank one less than the player's own.
        /// </summary>
        private const string Challenge = "ChallengeContent/ChallengeScrollView/Grid/";
        private readonly GameFixture _game;

        public ArenaRankListRedEnvelopeTests(GameFixture game)
        {
            _game = game;
        }

        private PlayerState ServerPlayer(string name)
        {
            return _game.Server.WithWorld(world => world.FindPlayerByName(GameServer.GamePath, name));
        }

        private int ArenaRank(PlayerState player)
        {
            // Maps the player's arena place to its rank on the server. A smaller number is a
            // better rank, since a won fight lowers it by one.
            return _game.Server.WithWorld(world => world.ArenaRankOf(world.ArenaPlaceOf(player)));
        }

        /// <summary>
        /// Returns a new player already on the arena screen and hands back the generated name for
        /// server lookups.
        /// </summary>
        private static GamePlayer EnterArena(out string name)
        {
            name = AccountAndPlayerTests.NewPlayerName();
            var player = AccountAndPlayerTests.EnterWithNewPlayer(name);
            player.Act(p => p.Click("ButtonArena"));
            return player;
        }

        [Fact]
        public void EnteringTheArenaShowsTheOpponentsAboveAndTheOwnRankHonorAndDailyAward()
        {
            string name;
            using (var player = EnterArena(out name))
            {
                var rank = ArenaRank(ServerPlayer(name));
                Assert.Contains("\"排名 " + rank + "\"", player.Lines("PersonalInformation/Rank").Single());
                Assert.Contains("\"当前荣誉 600\"", player.Lines("PersonalInformation/Honor").Single());
                // For example, a player at rank 40 sees 排名 39 on Item5, whose fight button must
                // give exactly one Fighting line.
                Assert.Contains("\"排名 " + (rank - 1) + "\"", player.Lines(Challenge + "Item5/lblRank").Single());
                Assert.Single(player.Lines(Challenge + "Item5/FightWithPlayer/Fighting"));
                Assert.Contains("今日剩余挑战次数：[f70200]5[-]次", player.Lines("BGLabel/ResidueTimes").Single());
                Assert.DoesNotContain("\"\"", player.Lines("PersonalInformation/diamonCount").Single());
            }
        }

        [Fact]
        public void TheOpponentAboveShowsTheFightPointOfItsMainMenuInTheListAndItsDetails()
        {
            string above;
            string fightPoint;
            // The first player only serves as an opponent. Its main-menu fight point is read from
            // between the first quotes of the label line, and it is disposed before the second
            // player enters, who must find it as Item5.
            using (var player = EnterArena(out above))
                fightPoint = player.Lines("UI_MainMenu/LblFightPoint").Single().Split('"')[1];
            string name;
            using (var player = EnterArena(out name))
            {
                Assert.Contains("\"" + above + "\"", player.Lines(Challenge + "Item5/lblName").Single());
                Assert.Contains("\"战斗力：" + fightPoint + "\"", player.Lines(Challenge + "Item5/lblFightPoint").Single());
                player.Act(p => p.Click(Challenge + "Item5"));
                Assert.Contains("\"" + fightPoint + "\"", player.Lines("UI_ViewPlayerDetails/FightPointValue").Single());
            }
        }

        [Fact]
        public void WinningAFightTakesTheOpponentsRankAndHonorForTheTimeSinceTheLastAndTheRecordShowsIt()
        {
            string name;
            using (var player = EnterArena(out name))
            {
                var state = ServerPlayer(name);
                var before = ArenaRank(state);
                var enemy = player.Lines(Challenge + "Item5/lblName").Single().Split('"')[1];
                // Putting the last fight 60 minutes back sets the time the honor is earned for.
                // The player's pokemons are then set to level 100, for the win the asserts expect.
                _game.Server.WithWorld(world => world.ArenaPlaceOf(state).Arena.LastFightTime = DateTime.Now.AddMinutes(-60));
                _game.SetPokemonLevels(name, 100);

                player.Act(p => p.Click(Challenge + "Item5/FightWithPlayer/Fighting"));
                Assert.NotEmpty(player.Lines("UI_Fight"));
                Assert.Equal(before - 1, ArenaRank(state));
                // The bounds use 60 and 61 minutes because some time passes between setting
                // LastFightTime and the fight. For a rank of 40 before, the honor must lie from
                // 600 plus CalculateHonor(39, 60) to 600 plus CalculateHonor(39, 61).
                Assert.InRange(_game.Server.WithWorld(world => world.ArenaPlaceOf(state).Arena.Honor),
                    600 + ArenaOperator.CalculateHonor(before - 1, 60), 600 + ArenaOperator.CalculateHonor(before - 1, 61));

                player.Act(p => p.Click("ButtonArena"));
                // After the fight the arena is reopened, and its challenge tab must be the one
                // switched on.
                Assert.Contains("toggle on", player.Lines("ChallengeTog  toggle").Single());
                player.Act(p => p.Click("RecordTog"));
                Assert.Empty(player.Lines("ChallengeScrollView/Grid/Item0"));
                Assert.Contains("你挑战了" + enemy + "，胜利", player.Lines("RecordScrollView/Grid/Item0/lblRecord").Single());
                Assert.Contains("排名 " + before + " → " + (before - 1), player.Lines("RecordScrollView/Grid/Item0/lblRank").Single());
                // Act returns the player, so the lines can be read in the same expression; one
                // fight used leaves 4 of the 5.
                Assert.Contains("今日剩余挑战次数：[f70200]4[-]次", player.Act(p => p.Click("ChallengeTog")).Lines("BGLabel/ResidueTimes").Single());
                // the tabs are one group: one content shows, and tapping the open tab keeps it open
                Assert.Empty(player.Lines("RecordScrollView/Grid/Item0"));
                Assert.Contains("toggle on", player.Act(p => p.Click("ChallengeTog")).Lines("ChallengeTog  toggle").Single());
            }
        }

        [Fact]
        public void TheDailyRankAwardComesOnceByMailWithTheRanksDiamondsAndHonor()
        {
            string name;
            using (var player = EnterArena(out name))
            {
                var diamonds = player.Lines("PersonalInformation/diamonCount").Single().Split('"')[1];
                var honor = player.Lines("PersonalInformation/honorCount").Single().Split('"')[1];
                player.Act(p => p.Click("CloseArena"));
                // Finds the UIMainMenu component through the game's own types and calls its
                // RequestRankRewards twice. The Single below then proves the second request adds
                // no second mail.
                var menu = player.Invoke(player.InvokeStatic("UnityEngine.GameObject", "Find", "UI_MainMenu"), "GetComponent", player.GameType("Assets.Scripts.UI.UIMainMenu"));
                player.Act(p => p.Invoke(menu, "RequestRankRewards"));
                player.Act(p => p.Invoke(menu, "RequestRankRewards"));

                var state = ServerPlayer(name);
                var award = state.Mails.Single(m => m.Title == "竞技场排名奖励");
                // Comparing one joined string, such as 200/50/1 for made-up values, reports all
                // three values in one failure: diamonds and honor must match what the arena
                // showed, and the mail must hold one item.
                Assert.Equal(diamonds + "/" + honor + "/1", award.RealMoney + "/" + award.Honor + "/" + award.Items.Count);
                player.Act(p => p.Click("ButtonMail"));
                player.Act(p => p.Click("BtnGetAllMail"));
                // Collecting all mail adds the award's honor to the starting 600 on the server.
                Assert.Equal(600 + award.Honor, _game.Server.WithWorld(world => world.ArenaPlaceOf(state).Arena.Honor));
            }
        }

        [Fact]
        public void APaidFightWithoutTheDiamondsAndAFightBeyondTheDaysFreeAndBoughtOnesAreRefused()
        {
            string name;
            using (var player = EnterArena(out name))
            {
                var state = ServerPlayer(name);
                var before = ArenaRank(state);
                var arena = _game.Server.WithWorld(world => world.ArenaPlaceOf(state).Arena);
                // the free fights made; the server holds fewer diamonds than the client's 100 (as a guild donation leaves them)
                _game.Server.WithWorld(world => arena.FightCountOfToday = 5);
                // With the free fights used and 5 diamonds on the server, the next fight costs 10
                // diamonds that the server cannot take, while the client still shows its 100.
                _game.Server.WithWorld(world => state.Entity.RealMoney = 5);
                player.Act(p => p.Click("CloseArena"));
                player.Act(p => p.Click("ButtonArena"));
                player.Act(p => p.Click(Challenge + "Item5/FightWithPlayer/Fighting"));
                Assert.Contains("是否消耗10钻石继续挑战？", player.Lines("MessageBox/Message").Single());
                Assert.Contains("钻石不足", player.TipAfterClick("MessageBox/BtnOK"));
                Assert.Empty(player.Lines("UI_Fight"));
                // The refusal leaves both the server's diamonds and its count of bought fights
                // unchanged.
                Assert.Equal(5u, state.Entity.RealMoney);
                Assert.Equal(0, arena.BuyFightCountOfToday);

                // Two bought fights are treated as past the day's limit here, so the tap is
                // refused and the rank stays where it was.
                _game.Server.WithWorld(world => arena.BuyFightCountOfToday = 2);
                player.Act(p => p.Click("CloseArena"));
                player.Act(p => p.Click("ButtonArena"));

                player.Act(p => p.Click(Challenge + "Item5/FightWithPlayer/Fighting"));
                Assert.Contains("无法挑战该玩家", player.Lines("MessageBox/Message").Single());
                Assert.Empty(player.Lines("UI_Fight"));
                Assert.Equal(before, ArenaRank(state));
            }
        }

        [Fact]
        public void TheArenaShopSellsForHonorRefusesWhatCostsMoreAndRefreshes()
        {
            string name;
            using (var player = EnterArena(out name))
            {
                const string Shop = "ExchangeScrollView/Grid/";
                player.Act(p => p.Click("ExchangeTog"));
                Assert.Contains("\"银钥匙\"", player.Lines(Shop + "Item1/lblName").Single());
                // Item5 costs 1500 honor against the 600 a new player has, so tapping it must not
                // buy it and its button stays enabled.
                Assert.Contains("\"1500\"", player.Lines(Shop + "Item5/lblPrice").Single());

                player.Act(p => p.Click(Shop + "Item5/exchangeBtn"));
                Assert.DoesNotContain("disabled", player.Lines(Shop + "Item5/exchangeBtn").Single());

                player.Act(p => p.Click(Shop + "Item1/exchangeBtn"));
                // Buying Item1 disables its button, lowers honor from 600 to 400 and puts one
                // item0055 into the server inventory.
                Assert.Contains("disabled", player.Lines(Shop + "Item1/exchangeBtn").Single());
                var state = ServerPlayer(name);
                Assert.Equal(400u, _game.Server.WithWorld(world => world.ArenaPlaceOf(state).Arena.Honor));
                Assert.Equal(1, _game.Server.WithWorld(world => state.Entity.ItemInventory.Items["item0055"].Count));

                player.Act(p => p.Click("RefreshNotice/RefreshBtn"));
                Assert.Contains("是否花费125荣誉刷新商店？", player.Lines("MessageBox/Message").Single());
                // The refresh takes 125 of the remaining 400 honor, leaving 275, and re-enables
                // Item1's button.
                player.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.DoesNotContain("disabled", player.Lines(Shop + "Item1/exchangeBtn").Single());
                Assert.Equal(275u, _game.Server.WithWorld(world => world.ArenaPlaceOf(state).Arena.Honor));
            }
        }

        [Fact]
        public void TheRankAwardTabListsTheDailyAwardsByRank()
        {
            string name;
            using (var player = EnterArena(out name))
            {
                player.Act(p => p.Click("RankTog"));
                // The lines under the grid are filtered to rank labels: five award bands, the
                // first for rank 1 and the second for ranks 2 to 10.
                var ranks = player.Lines("RankContent/Scroll View/Grid/").Where(l => l.Contains("/lblRank")).ToArray();
                Assert.Equal(5, ranks.Length);
                Assert.Contains("\"第1名\"", ranks[0]);
                Assert.Contains("\"第2-10名\"", ranks[1]);
                Assert.Contains("\"200\"", player.Lines("Grid/ArenaAwardDescPrefab(Clone)#1/lblDiamondCount").Single());
            }
        }

        [Fact]
        public void TheRankListsShowTheArenaThePokemonsTheGalleryAndTheRedEnvelopes()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                var state = ServerPlayer(name);
                // Gives the new player a pokemon fight point of 100000, 14 gallery entries and
                // 100000 envelope diamonds. The last statement returns the assigned value, so this
                // block lambda has a result like the expression lambdas passed to WithWorld
                // elsewhere.
                _game.Server.WithWorld(world =>
                {
                    state.Entity.PokemonInventoryEntity.Pokemons.Values.First().PokemonFightPoint = 100000;
                    state.Entity.GalleryPokemonCount = 14;
                    return world.RedEnvelopeDiamonds[state.Id] = 100000;
                });

                player.Act(p => p.Click("ButtonRank"));
                Assert.Contains("\"小茂\"", player.Lines("WciePlayerList/Item0/lblPlayerName").Single());
                // The arena tab, which shows first, lists another player at the top and reports
                // rank 0 for this one.
                Assert.Contains("您的排名：0", player.Lines("UI_RankList/LblMyRanking").Single());

                player.Act(p => p.Click("TglPetForce"));
                Assert.Contains("\"" + name + "\"", player.Lines("WciePlayerList/Item0/lblContent").Single());
                Assert.Contains("宠物战斗力：100000", player.Lines("WciePlayerList/Item0/lblPower").Single());

                player.Act(p => p.Click("TglMapCollection"));
                Assert.Contains("\"" + name + "\"", player.Lines("WciePlayerList/Item0/lblPlayerName").Single());
                Assert.Contains("图鉴完成度：14/", player.Lines("WciePlayerList/Item0/lblPower").Single());

                player.Act(p => p.Click("TglRedEnvelope"));
                // The rank tabs form one group: choosing red envelopes switches the arena tab off.
                Assert.Contains("toggle off", player.Lines("TglArena  toggle").Single());
                Assert.Contains("\"" + name + "\"", player.Lines("WciePlayerList/Item0/lblPlayerName").Single());
                Assert.Contains("获得钻石：100000", player.Lines("WciePlayerList/Item0/lblPower").Single());
            }
        }

        [Fact]
        public void ARedEnvelopeComesWithTheStatusPollAndGrabbingItOnceGivesItsMoney()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                Assert.Empty(player.Lines("TexGrabRedEnvelope"));
                // Idling 31 s lets the status poll run, which brings a red envelope for the new
                // player.
                player.InvokeStatic("UnityEngine.Engine", "Idle", 31.0);
                player.RunUntilStable();
                Assert.Contains("发红包啦！", player.Lines("UI_GrabRedEnvelope/Root/LblCongratulations").Single());

                player.Act(p => p.Click("TexGrabRedEnvelope"));
                // Grabbing gives 500 gold and 20 diamonds: gold goes from 100000 to 100500 and
                // diamonds from 100 to 120.
                Assert.Contains("\"100500\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                Assert.Contains("\"120\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                Assert.Empty(player.Lines("TexGrabRedEnvelope"));

                // A second poll must not bring the envelope back once it has been grabbed.
                player.InvokeStatic("UnityEngine.Engine", "Idle", 31.0);
                player.RunUntilStable();
                Assert.Empty(player.Lines("TexGrabRedEnvelope"));
            }
        }
    }
}
