/*
 * Each test boots one or more game clients against the one server that the "game" collection
 * shares, drives them by clicking and typing at shown UI paths, and then checks both the shown
 * lines and the server's player state. Find reads that state inside WithWorld, and MakeFriends
 * writes a friendship straight into it without going through the application flow. Enter and Do
 * keep re-running a client until a wanted line appears, and TipAfter catches a tip while it is
 * still up. The server's random and OperatorBase.CoreSetting are shared by every test in the
 * collection, so draws are fixed only within a Draws scope. The last test calls TreeOperator and
 * FriendOperator directly, with no client.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Stubs.GameServer;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>Friends (UI_Friend, UI_ViewPlayerDetails) and the friend tree, played by two or three players on one server.</summary>
    [Collection("game")]
    public class FriendTests
    {
        /// <summary>
        /// Prefix of the request rows' paths; the tests append a row name, optionally with an index
        /// suffix such as "#2", and a child.
        /// </summary>
        private const string Requests = "RequestPage/Scroll View/Grid/";
        /// <summary>
        /// Supplied by the "game" collection, so the same server and world serve every test in it.
        /// </summary>
        private readonly GameFixture _game;

        public FriendTests(GameFixture game)
        {
            _game = game;
        }

        private PlayerState Find(string name)
        {
            // Looks the player up again on each call, inside WithWorld, so an assertion made after
            // an action reads the state the server holds at that moment.
            return _game.Server.WithWorld(world => world.FindPlayerByName(GameServer.GamePath, name));
        }

        /// <summary>
        /// Sets FriendCount to 1 on both sides rather than adding to it, so it assumes neither
        /// player has a friend yet.
        /// </summary>
        private void MakeFriends(string a, string b)
        {
            var one = Find(a);
            var other = Find(b);
            // The lambda returns a value because WithWorld is always given a function with a
            // result here; the 0 is not used.
            _game.Server.WithWorld(world =>
            {
                one.FriendList.Add(other.Id);
                other.FriendList.Add(one.Id);
                one.Entity.FriendCount = other.Entity.FriendCount = 1;
                return 0;
            });
        }

        /// <summary>
        /// AccountAndPlayerTests.EnterWithNewPlayer, waiting at each step for the screen it needs (a loaded machine
        /// can hold a network answer past the 90 still frames).
        /// </summary>
        private static GamePlayer Enter(string name)
        {
            var player = GamePlayer.Boot();
            // The empty action only waits: the client keeps running until the enter button is
            // shown.
            Do(player, p => { }, "btnEnterGame");
            Do(player, p => p.Click("btnEnterGame"), "PlayerNameInput");
            // Typing needs no answer from the server, so one settle is enough and there is no wait
            // loop.
            player.Act(p => p.Type("PlayerNameInput", name));
            // The main menu's friend button appears only once the server has answered the player
            // creation.
            Do(player, p => p.Click("CreatePlayerButton"), "UI_MainMenu/ButtonFriend");
            return player;
        }

        /// <summary>Acts, then runs until a shown line contains <paramref name="shows"/>.</summary>
        private static void Do(GamePlayer player, Action<GamePlayer> action, string shows)
        {
            // Act runs once until stable; the loop then gives up to 20 more settles while no line
            // contains the text. It does not fail when the text never shows; the caller's next
            // assertion does.
            player.Act(action);
            for (var i = 0; i < 20 && player.Lines(shows).Length == 0; i++)
                player.RunUntilStable();
        }

        /// <summary>A tap whose answer is a tip (shown 2 s): the tip's text a few frames later.</summary>
        private static string TipAfter(GamePlayer player, string path)
        {
            // Clicks without settling and runs 15 frames, so the 2 s tip is still on screen.
            // Single throws if there is no tip line or more than one.
            player.Click(path);
            player.Frames(15);
            var tip = player.Lines("TipBox/Label").Single();
            // Lets the client settle before the caller's next step.
            player.RunUntilStable();
            return tip;
        }

        [Fact]
        public void RecommendedPlayersAndASearchByNameLeadToAnApplicationWhichIsNotSentTwice()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            // With first draws, the recommendation draw puts B first, as the assertion on the
            // first name row checks. The scope ends only with the players.
            using (_game.Draws(false))
            using (var a = Enter(nameA))
            using (Enter(nameB))
            {
                Do(a, p => p.Click("ButtonFriend"), "我的果树");
                // Waiting for a second recommended row means the list has been filled, not just
                // opened.
                Do(a, p => p.Click("AddFriendTog"), "RecommendPage/Scroll View/Grid/AddFriendItemPrefab(Clone)#2/Name");
                // A shown line is the path, two spaces, then the kind and the quoted text, so
                // "/Name  " picks the name rows. This first row is also used to build a button
                // path further on.
                var first = a.Lines("RecommendPage/Scroll View/Grid/").First(l => l.Contains("/Name  "));
                Assert.Contains("\"" + nameB + "\"", first);

                // An empty search is refused with a tip and fills no search result.
                Assert.Contains("搜索内容不能为空", TipAfter(a, "SearchButton"));
                Assert.Empty(a.Lines("SearchResultPage/"));

                a.Act(p => p.Type("SearchInput", nameB));
                Do(a, p => p.Click("SearchButton"), "SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/Name");
                Assert.Contains("\"" + nameB + "\"", a.Lines("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/Name").Single());
                Do(a, p => p.Click("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton"), "已申请");

                Assert.Contains("已申请", a.Lines("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton/Label").Single());
                // The application is recorded on the server as B's id in A's applied list.
                Assert.Contains(Find(nameB).Id, Find(nameA).AppliedFriendList);

                a.Act(p => p.Click("SearchBackButton"));
                // Turns the first name row's line into B's apply button path: the line is cut at
                // "RecommendPage/", and the trailing "/Name  label \"B\"" becomes "/ApplyButton".
                // Tapping that button again only brings up the already-sent tip.
                Assert.Contains("已向此人发送申请", TipAfter(a, first.Substring(first.IndexOf("RecommendPage/", StringComparison.Ordinal)).Replace("/Name  label \"" + nameB + "\"", "/ApplyButton")));
                // The server's ApplyFriendCount for A is 19 after the one sent application and the
                // refused repeat.
                Assert.Equal(19, Find(nameA).ApplyFriendCount);
                // 换一批: drawn anew, here the last active first
                using (_game.Draws(true))
                    a.Act(p => p.Click("RecommendOtherButton"));
                // With last draws the first recommended row is no longer B.
                Assert.DoesNotContain("\"" + nameB + "\"", a.Lines("RecommendPage/Scroll View/Grid/").First(l => l.Contains("/Name  ")));
            }
        }

        [Fact]
        public void AnApplicationAgreedMakesAFriendAndOneRejectedIsDropped()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            var nameC = AccountAndPlayerTests.NewPlayerName();
            using (var a = Enter(nameA))
            using (var b = Enter(nameB))
            using (var c = Enter(nameC))
            {
                // B applies first, then C, and this order is the order A's request rows are
                // expected in.
                foreach (var applicant in new[] { b, c })
                {
                    Do(applicant, p => p.Click("ButtonFriend"), "我的果树");
                    applicant.Act(p => p.Click("AddFriendTog"));
                    applicant.Act(p => p.Type("SearchInput", nameA));
                    Do(applicant, p => p.Click("SearchButton"), "SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton");
                    Do(applicant, p => p.Click("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton"), "已申请");
                }

                // the status poll counts the two requests: the friend page opens on them
                a.Act(p => p.Invoke(p.Get(p.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.GameManager"), "Instance.PlayerLogic"), "UpdatePlayerStatus"));
                Do(a, p => p.Click("ButtonFriend"), "我的果树");
                // Waits until both request rows are shown.
                Do(a, p => p.Click("AddFriendTog"), Requests + "AddFriendItemPrefab(Clone)#2/Name");
                // Takes each name as the text between the first pair of quotes, as in `..."nameB"`
                // giving nameB.
                Assert.Equal(new[] { nameB, nameC }, a.Lines(Requests).Where(l => l.Contains("/Name  ")).Select(l => l.Split('"')[1]));
                // Agrees with the row that turns out to be B's, as the friend lists checked below
                // show. The wait is for the one row left, whose path then carries no index suffix.
                Do(a, p => p.Click(Requests + "AddFriendItemPrefab(Clone)#1/AgreeButton"), Requests + "AddFriendItemPrefab(Clone)/Name");
                // Rejects the remaining row (C's); the loop then re-settles until no request row
                // is shown.
                a.Act(p => p.Click(Requests + "AddFriendItemPrefab(Clone)/DeleteButton"));
                for (var i = 0; i < 20 && a.Lines(Requests).Length > 0; i++)
                    a.RunUntilStable();
                Assert.Empty(a.Lines(Requests));

                Assert.Equal(new[] { Find(nameB).Id }, Find(nameA).FriendList);
                Assert.Equal(new[] { Find(nameA).Id }, Find(nameB).FriendList);
                // The rejection also clears C's own record of having applied.
                Assert.Empty(Find(nameC).AppliedFriendList);
                Do(a, p => p.Click("MyFriendTog"), "MyFriendItem1/Name");
                Assert.Contains("\"" + nameB + "\"", a.Lines("MyFriendContent/Scroll View/Grid/MyFriendItem1/Name").Single());
                // Only one friend row exists, so no second one is shown.
                Assert.Empty(a.Lines("MyFriendItem2/Name"));
            }
        }

        [Fact]
        public void AFriendsDetailsShowThePlayerAndDeletingAfterConfirmingEndsTheFriendship()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            using (var a = Enter(nameA))
            using (Enter(nameB))
            {
                // The friendship is set on the server only; the client learns of it when the
                // friend page is opened.
                MakeFriends(nameA, nameB);
                Do(a, p => p.Click("ButtonFriend"), "我的果树");
                Do(a, p => p.Click("MyFriendTog"), "MyFriendItem1/Name");
                a.Act(p => p.Click("MyFriendItem1/ViewButton"));
                Assert.Contains("\"" + nameB + "\"", a.Lines("UI_ViewPlayerDetails/Name").Single());
                // A new player's level shows as 1.
                Assert.Contains("\"1\"", a.Lines("UI_ViewPlayerDetails/LevelValue").Single());
                // The two trailing spaces match the button's own line and not the lines of its
                // children. For a friend, the delete button is shown and the add button is not.
                Assert.Single(a.Lines("UI_ViewPlayerDetails/DeleteFriendButton  "));
                Assert.Empty(a.Lines("UI_ViewPlayerDetails/AddFriendButton  "));

                a.Act(p => p.Click("UI_ViewPlayerDetails/DeleteFriendButton"));
                // Deleting asks for confirmation first; nothing changes until OK is clicked.
                Assert.Contains("确认删除此好友", a.Lines("MessageBox/Message").Single());
                Do(a, p => p.Click("MessageBox/BtnOK"), "UI_Friend/MyFriendTog");
                // The details window can close a few settles after the friend page is back, so
                // this loop waits for it.
                for (var i = 0; i < 20 && a.Lines("UI_ViewPlayerDetails").Length > 0; i++)
                    a.RunUntilStable();

                Assert.Empty(a.Lines("UI_ViewPlayerDetails"));
                Assert.Empty(a.Lines("MessageBox/"));
                Assert.Empty(a.Lines("MyFriendItem1/Name"));
                // The friendship ends on both sides on the server.
                Assert.Empty(Find(nameA).FriendList);
                Assert.Empty(Find(nameB).FriendList);
            }
        }

        [Fact]
        public void BlacklistingAFriendEndsTheFriendshipOfBothRefusesApplicationsAndOnceLiftedAnApplicationReachesTheOther()
        {
            // Path of the single search result's apply button, used both to wait for the result
            // and to click it.
            const string found = "SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton";
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            using (var a = Enter(nameA))
            using (var b = Enter(nameB))
            {
                MakeFriends(nameA, nameB);
                Do(a, p => p.Click("ButtonFriend"), "我的果树");
                Do(a, p => p.Click("MyFriendTog"), "MyFriendItem1/Name");
                a.Act(p => p.Click("MyFriendItem1/ViewButton"));
                a.Act(p => p.Click("MoveBlackButton"));
                // Confirming the blacklist clears both friend lists, and B's FriendCount goes back
                // to 0 on the server as well.
                a.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.Empty(a.Lines("MyFriendItem1/Name"));
                Assert.Empty(Find(nameA).FriendList);
                Assert.Empty(Find(nameB).FriendList);
                Assert.Equal(0, Find(nameB).Entity.FriendCount);

                Do(b, p => p.Click("ButtonFriend"), "我的果树");
                b.Act(p => p.Click("MyFriendTog"));
                Assert.Empty(b.Lines("MyFriendItem1/Name"));
                b.Act(p => p.Click("AddFriendTog"));
                b.Act(p => p.Type("SearchInput", nameA));
                Do(b, p => p.Click("SearchButton"), found);
                // While blacklisted, B's application to A is refused with a tip, and no
                // application is recorded for B.
                Assert.Contains("此人已在黑名单中", TipAfter(b, found));
                Assert.Empty(Find(nameB).AppliedFriendList);

                // Lifting the block from A's blacklist lets A's new application through to B's
                // request page.
                Do(a, p => p.Click("BlacklistTog"), "BlacklistContent/Scroll View/Grid/AddFriendItemPrefab(Clone)/CancelButton");
                a.Act(p => p.Click("BlacklistContent/Scroll View/Grid/AddFriendItemPrefab(Clone)/CancelButton"));
                a.Act(p => p.Click("AddFriendTog"));
                a.Act(p => p.Type("SearchInput", nameB));
                Do(a, p => p.Click("SearchButton"), found);
                Do(a, p => p.Click(found), "已申请");
                Do(b, p => p.Click("RequestTog"), Requests + "AddFriendItemPrefab(Clone)/Name");
                Assert.Contains("\"" + nameA + "\"", b.Lines(Requests + "AddFriendItemPrefab(Clone)/Name").Single());
            }
        }

        [Fact]
        public void ASignatureIsKeptForANewLoginAndShownOnAnotherPlayersViewOfTheDetails()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            // Creates the player in a data folder of its own, so a later Enter on that folder logs
            // in as the same player.
            var dataDir = GenerateRoomAndWonderTradeTests.CreatePlayerInDataDir(nameA, false);
            using (var a = GenerateRoomAndWonderTradeTests.Enter(dataDir))
            {
                a.Act(p => p.Click("AvatorUITexture"));
                a.Act(p => p.Click("EditSignatureButton"));
                // 31 characters are refused as too long by the client's first check.
                a.Act(p => p.Type("SignitureContent/Input", new string('长', 31)));
                Assert.Contains("签名信息过长", TipAfter(a, "SignitureContent/EnterButton"));
                // Raises the client's PlayerTitleMaxLength to 31 through reflection, so the same
                // text now gets past that check and is refused by a different one with a different
                // tip. The title on the server stays empty.
                a.Set(a.Get(a.GameType("Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase"), "CoreSetting"), "PlayerTitleMaxLength", (byte)31);
                Assert.Contains("称号太长了", TipAfter(a, "SignitureContent/EnterButton"));
                Assert.Equal(string.Empty, Find(nameA).Entity.Title);

                a.Act(p => p.Type("SignitureContent/Input", "皮卡丘最棒"));
                a.Act(p => p.Click("SignitureContent/EnterButton"));
                // The shown title is the signature behind a leading full-width space and two
                // spaces.
                Assert.Contains("\"　  皮卡丘最棒\"", a.Lines("UI_ViewPlayerDetails/Title").Single());
            }
            // A second login from the same folder still shows the saved signature.
            using (var again = GenerateRoomAndWonderTradeTests.Enter(dataDir))
            {
                again.Act(p => p.Click("AvatorUITexture"));
                Assert.Contains("皮卡丘最棒", again.Lines("UI_ViewPlayerDetails/Title").Single());
            }
            var nameB = AccountAndPlayerTests.NewPlayerName();
            using (var b = Enter(nameB))
            {
                // A is not running a client here; the friendship is written on the server so that
                // B can open A's details.
                MakeFriends(nameA, nameB);
                Do(b, p => p.Click("ButtonFriend"), "我的果树");
                Do(b, p => p.Click("MyFriendTog"), "MyFriendItem1/Name");
                b.Act(p => p.Click("MyFriendItem1/ViewButton"));
                Assert.Contains("皮卡丘最棒", b.Lines("UI_ViewPlayerDetails/Title").Single());
            }
        }

        [Fact]
        public void AnotherPlayersAttackOrDefensePokemonsAreItsTeamAndAnUnknownPlayerIsNotFound()
        {
            using (var player = Enter(AccountAndPlayerTests.NewPlayerName()))
            {
                // Misty is a player the server already has, found by name like any other.
                var misty = Find("Misty");
                var logic = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.GameManager"), "Instance.FriendLogic");
                // The error code is reached through player.GameType, so the callback is built at
                // run time as an Action of that type. It boxes the code into error and so records
                // the last answer.
                object error = null;
                Action<object> answered = e => error = e;
                var code = Expression.Parameter(player.GameType("Dalnolio.Pokemon.ServerClientShared.Definations.GameErrorCode"));
                var callback = Expression.Lambda(typeof(Action<>).MakeGenericType(code.Type),
                    Expression.Invoke(Expression.Constant(answered), Expression.Convert(code, typeof(object))), code).Compile();
                // Starts ViewPokemons(id, false, callback) as a coroutine on the client's friend
                // logic, then runs until stable, so the answer has arrived before the next line.
                Action<Guid> view = id => player.Act(p => p.Invoke(logic, "StartCoroutine", p.Invoke(logic, "ViewPokemons", id, false, callback)));

                view(misty.Id);
                var shown = ((System.Collections.IList)player.Get(logic, "AttackOrDefensePokemonsInfo")).Cast<object>().ToList();
                // The boxed code is converted through uint so that it can be compared with the
                // test's own GameErrorCode.
                Assert.Equal(GameErrorCode.Success, (GameErrorCode)Convert.ToUInt32(error));
                // The shown pokemons are Misty's fight team, in the same order as on the server.
                Assert.Equal(misty.Entity.FightPokemons, shown.Select(p => (Guid)player.Get(p, "Id")));
                Assert.Equal("pm004", player.Get(shown[0], "TemplateId"));

                // A random id matches no player.
                view(Guid.NewGuid());
                Assert.Equal(GameErrorCode.PlayerNotFound, (GameErrorCode)Convert.ToUInt32(error));
            }
        }

        [Fact]
        public void GatheringTheRipeOwnTreeGivesBerriesAndMoneyThenTheOwnerWatersItOnce()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = Enter(name))
            {
                Do(player, p => p.Click("ButtonFriend"), "我的果树");
                // A new player's own tree starts ripe at 3 of 3.
                Assert.Contains("\"3/3\"", player.Lines("TreeContent/ProgressBar/Label").Single());

                // With last draws the harvest gives the berries and money asserted below. The
                // scope covers only the harvest click.
                using (_game.Draws(true))
                    Do(player, p => p.Click("HarvestButton"), "HarvestFruitDetails/Scroll View/Content");
                var gathered = player.Lines("HarvestFruitDetails/Scroll View/Content").Single();
                Assert.Contains("获得了2个樱桃果", gathered);
                Assert.Contains("获得了1个橙橙果", gathered);
                Assert.Contains("获得了金币： 1000", gathered);
                // With 1000 gathered, the balance on the server is 101000.
                Assert.Equal(101000ul, Find(name).Entity.GameMoney);
                Assert.Equal(2, Find(name).Entity.ItemInventory.GetItemCount("item0090"));

                // After the result is closed, the progress bar counts waterings, 0 of 5.
                Do(player, p => p.Click("HarvestFruitDetails/EnterButton"), "0/5");
                Assert.Contains("\"0/5\"", player.Lines("TreeContent/ProgressBar/Label").Single());
                Do(player, p => p.Click("WaterButton"), "WaterTip");
                Assert.Contains("\"1/5\"", player.Lines("TreeContent/ProgressBar/Label").Single());
                // A single watering, recorded under the owner's own name; the watering button is
                // then gone.
                Assert.Equal(name, Find(name).Tree.BeWateredHistory.Single().PlayerName);
                Assert.Contains("快去呼唤好友们帮忙浇水", player.Lines("TreeContent/WaterTip").Single());
                Assert.Empty(player.Lines("TreeContent/WaterButton"));
            }
        }

        [Fact]
        public void AFriendStealsFromARipeTreeOnceADayAndWatersItAfterTheGatheringAsItsRecordShows()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            using (var a = Enter(nameA))
            using (var b = Enter(nameB))
            {
                MakeFriends(nameA, nameB);
                // Sets A's daily steal count to 5 on the server, so the steal page shows none left
                // and the steal is refused.
                _game.Server.WithWorld(world => Find(nameA).Tree.TodayStealCount = 5);
                Do(a, p => p.Click("ButtonFriend"), "我的果树");
                // B is the first and only row of A's friend tree list.
                Assert.Contains("\"" + nameB + "\"", a.Lines("TreeContent/FriendList/Scroll View/Grid/Item0/Label").Single());
                Do(a, p => p.Click("Grid/Item0"), "StealButton");
                Assert.Contains("剩余偷取次数0/5", a.Lines("TreeContent/SurplusStealTimes").Single());
                Assert.Contains("摘果次数已达上限", TipAfter(a, "StealButton"));
                // The refused steal leaves no record on B's tree.
                Assert.Empty(Find(nameB).Tree.BeStolenHistory);

                // Resets the count; going back to A's own tree and then to B's makes the page load
                // again.
                _game.Server.WithWorld(world => Find(nameA).Tree.TodayStealCount = 0);
                Do(a, p => p.Click("MyTreeButton"), "我的果树");
                Do(a, p => p.Click("Grid/Item0"), "StealButton");
                // One berry is stolen, B's tree drops to 2 of 3, and the steal button stays
                // disabled afterwards.
                Do(a, p => p.Click("StealButton"), "HarvestFruitDetails/Scroll View/Content");
                Assert.Contains("成功偷取1个", a.Lines("HarvestFruitDetails/Scroll View/Content").Single());
                Assert.Contains("\"2/3\"", a.Lines("TreeContent/ProgressBar/Label").Single());
                Assert.Contains("button (disabled)", a.Lines("TreeContent/StealButton  ").Single());
                Assert.Equal(nameA, Find(nameB).Tree.BeStolenHistory.Single().PlayerName);

                Do(b, p => p.Click("ButtonFriend"), "我的果树");
                // B gathers its tree after the steal; this runs without a Draws scope, so its draw
                // is the server's usual random.
                Do(b, p => p.Click("HarvestButton"), "HarvestFruitDetails/Scroll View/Content");
                Assert.Contains("获得了1个樱桃果", b.Lines("HarvestFruitDetails/Scroll View/Content").Single());
                b.Act(p => p.Click("HarvestFruitDetails/EnterButton"));

                a.Act(p => p.Click("HarvestFruitDetails/EnterButton"));
                // Once B has gathered, A's view of B's tree offers watering instead of stealing.
                Do(a, p => p.Click("Grid/Item0"), "WaterButton");
                Do(a, p => p.Click("WaterButton"), "已浇灌");
                Assert.Contains("\"1/5\"", a.Lines("TreeContent/ProgressBar/Label").Single());

                Do(b, p => p.Click("GrowthRecordButton"), "GrowthRecordDetails/Scroll View/Table/");
                // B's growth record has a single row: A watering it.
                var record = b.Lines("GrowthRecordDetails/Scroll View/Table/").Single();
                Assert.Contains(nameA + "[-]:", record);
                Assert.Contains("浇水", record);
            }
        }

        [Fact]
        public void TreeRulesCountBerriesAndRefuseWateringAndStealingTwiceOrOutOfSeason()
        {
            // Replaces the shared static CoreSetting; the limits set here are the ones the checks
            // below reach.
            OperatorBase.CoreSetting = new CoreSettingEntity { MaxStealTreeCount = 2, MaxBeStolenTreeCount = 5, MaxApplyFriendCount = 20, ActiveFriendSystemLevel = 5 };
            // These are the counts the berry totals below are checked against.
            var template = new FriendTreeTemplate { WaterCount = 2, WaterIncreaseBerryCount = 2, BaseBerryCount = 3 };
            var selfId = Guid.NewGuid();
            var friendId = Guid.NewGuid();
            // Trees are built from entities with no server; the friend tree starts ripe, with one
            // watering and one theft of 1 berry.
            var self = Tree.FromServer(new TreeEntity { Id = selfId, UniqueTreeId = 1 });
            var friend = Tree.FromServer(new TreeEntity { Id = friendId, UniqueTreeId = 7, IsRipe = true });
            friend.BeWateredHistory.Add(new WaterTreeRecordEntity());
            friend.BeStolenHistory.Add(new StealBerryRecordEntity { Count = 1 });
            var onFriend = new TreeOperator(self, template, friend);

            // The test expects a total of 5 and 4 remaining, that is 5 less the 1 berry stolen.
            Assert.Equal(5, onFriend.TargetTotalBerryCount);
            Assert.Equal(4, onFriend.TargetRemainBerryCount);
            Assert.Equal(GameErrorCode.CanNotWaterMatureTree, onFriend.CheckCanWaterTree());
            // Steal checks take the stealer's id and the tree owner's id; equal ids are refused.
            Assert.Equal(GameErrorCode.CanNotStealSelfTree, onFriend.CheckCanStealTree(selfId, selfId));
            Assert.Equal(GameErrorCode.Success, onFriend.CheckCanStealTree(selfId, friendId));
            // A steal record for a tree numbered 6 does not block the tree numbered 7.
            self.AddStealHistory(friendId, 6, DateTime.Now, 1);
            Assert.Equal(GameErrorCode.Success, onFriend.CheckCanStealTree(selfId, friendId));
            // The steal just made on the friend tree blocks a second one.
            onFriend.StealFruit(DateTime.Now, 1);
            Assert.Equal(GameErrorCode.IsStealIt, onFriend.CheckCanStealTree(selfId, friendId));
            self.StealHistory.Clear();
            // Two steals today equals MaxStealTreeCount 2, so a further steal is over the limit.
            self.TodayStealCount = 2;
            Assert.Equal(GameErrorCode.PlayerStealTreeOverMax, onFriend.CheckCanStealTree(selfId, friendId));

            // Unripe, the tree can no longer be stolen from, but it can be watered once.
            friend.IsRipe = false;
            Assert.Equal(GameErrorCode.CanNotGatherImmaturePlant, onFriend.CheckCanStealTree(selfId, friendId));
            Assert.Equal(GameErrorCode.Success, onFriend.CheckCanWaterTree());
            onFriend.WaterTree(DateTime.Now);
            Assert.Equal(GameErrorCode.IsWateredIt, onFriend.CheckCanWaterTree());
            // With one more watering record added, watering is refused as ripe.
            friend.BeWateredHistory.Add(new WaterTreeRecordEntity());
            Assert.Equal(GameErrorCode.CanNotWaterRipePlant, onFriend.CheckCanWaterTree());
            // The own tree, built unripe, cannot be gathered.
            Assert.Equal(GameErrorCode.CanNotGatherImmaturePlant, new TreeOperator(self, template).CheckCanGatherBerry());

            // Level 4 is below ActiveFriendSystemLevel 5, so applying is refused whatever the
            // count.
            var low = FriendEntity.FromIBasePlayerEntity(PlayerEntity.CreatePlayerEntityForNet(), DateTime.Now).PlayerEntity;
            low.Level = 4;
            Assert.Equal(GameErrorCode.FriendLevelLessThanLimit, FriendOperator.CheckCanApplyFriend(0, low));
            low.Level = 5;
            // A count of 20 equals MaxApplyFriendCount and passes; 21 is refused.
            Assert.Equal(GameErrorCode.Success, FriendOperator.CheckCanApplyFriend(20, low));
            Assert.Equal(GameErrorCode.ApplyFriendExceedLimit, FriendOperator.CheckCanApplyFriend(21, low));
        }
    }
}
