using System;
using System.Linq;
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
        private const string Requests = "RequestPage/Scroll View/Grid/";
        private readonly GameFixture _game;

        public FriendTests(GameFixture game)
        {
            _game = game;
        }

        private PlayerState Find(string name)
        {
            return _game.Server.WithWorld(world => world.FindPlayerByName(GameServer.GamePath, name));
        }

        private void MakeFriends(string a, string b)
        {
            var one = Find(a);
            var other = Find(b);
            _game.Server.WithWorld(world =>
            {
                one.FriendList.Add(other.Id);
                other.FriendList.Add(one.Id);
                return 0;
            });
        }

        /// <summary>A tap whose answer is a tip (shown 2 s): the tip's text a few frames later.</summary>
        private static string TipAfter(GamePlayer player, string path)
        {
            player.Click(path);
            player.Frames(15);
            var tip = player.Lines("TipBox/Label").Single();
            player.RunUntilStable();
            return tip;
        }

        [Fact]
        public void RecommendedPlayersAndASearchByNameLeadToAnApplication()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            using (var a = AccountAndPlayerTests.EnterWithNewPlayer(nameA))
            using (AccountAndPlayerTests.EnterWithNewPlayer(nameB))
            {
                a.Act(p => p.Click("ButtonFriend"));
                a.Act(p => p.Click("AddFriendTog"));
                Assert.Contains(a.Lines("RecommendPage/Scroll View/Grid/"), l => l.EndsWith("/Name  label \"" + nameB + "\""));
                Assert.Contains(a.Lines("RecommendPage/Scroll View/Grid/"), l => l.EndsWith("/Name  label \"Misty\""));

                Assert.Contains("搜索内容不能为空", TipAfter(a, "SearchButton"));
                Assert.Empty(a.Lines("SearchResultPage/"));

                a.Act(p => p.Type("SearchInput", nameB));
                a.Act(p => p.Click("SearchButton"));
                Assert.Contains("\"" + nameB + "\"", a.Lines("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/Name").Single());
                a.Act(p => p.Click("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton"));

                Assert.Contains("已申请", a.Lines("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton/Label").Single());
                Assert.Contains(Find(nameB).Id, Find(nameA).AppliedFriendList);
            }
        }

        [Fact]
        public void AnApplicationAgreedMakesAFriendAndOneRejectedIsDropped()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            var nameC = AccountAndPlayerTests.NewPlayerName();
            using (var a = AccountAndPlayerTests.EnterWithNewPlayer(nameA))
            using (var b = AccountAndPlayerTests.EnterWithNewPlayer(nameB))
            using (var c = AccountAndPlayerTests.EnterWithNewPlayer(nameC))
            {
                foreach (var applicant in new[] { b, c })
                {
                    applicant.Act(p => p.Click("ButtonFriend"));
                    applicant.Act(p => p.Click("AddFriendTog"));
                    applicant.Act(p => p.Type("SearchInput", nameA));
                    applicant.Act(p => p.Click("SearchButton"));
                    applicant.Act(p => p.Click("SearchResultPage/ItemPos/AddFriendItemPrefab(Clone)/ApplyButton"));
                }

                a.Act(p => p.Click("ButtonFriend"));
                a.Act(p => p.Click("AddFriendTog"));
                a.Act(p => p.Click("RequestTog"));
                Assert.Equal(new[] { nameB, nameC }, a.Lines(Requests).Where(l => l.Contains("/Name  ")).Select(l => l.Split('"')[1]));
                a.Act(p => p.Click(Requests + "AddFriendItemPrefab(Clone)#1/AgreeButton"));
                a.Act(p => p.Click(Requests + "AddFriendItemPrefab(Clone)/DeleteButton"));
                Assert.Empty(a.Lines(Requests));

                Assert.Equal(new[] { Find(nameB).Id }, Find(nameA).FriendList);
                Assert.Equal(new[] { Find(nameA).Id }, Find(nameB).FriendList);
                Assert.Empty(Find(nameC).AppliedFriendList);
                a.Act(p => p.Click("MyFriendTog"));
                Assert.Contains("\"" + nameB + "\"", a.Lines("MyFriendContent/Scroll View/Grid/MyFriendItem1/Name").Single());
                Assert.Empty(a.Lines("MyFriendItem2/Name"));
            }
        }

        [Fact]
        public void AFriendsDetailsShowThePlayerAndDeletingAfterConfirmingEndsTheFriendship()
        {
            var nameA = AccountAndPlayerTests.NewPlayerName();
            var nameB = AccountAndPlayerTests.NewPlayerName();
            using (var a = AccountAndPlayerTests.EnterWithNewPlayer(nameA))
            using (AccountAndPlayerTests.EnterWithNewPlayer(nameB))
            {
                MakeFriends(nameA, nameB);
                a.Act(p => p.Click("ButtonFriend"));
                a.Act(p => p.Click("MyFriendTog"));
                a.Act(p => p.Click("MyFriendItem1/ViewButton"));
                Assert.Contains("\"" + nameB + "\"", a.Lines("UI_ViewPlayerDetails/Name").Single());
                Assert.Contains("\"1\"", a.Lines("UI_ViewPlayerDetails/LevelValue").Single());
                Assert.Single(a.Lines("UI_ViewPlayerDetails/DeleteFriendButton  "));
                Assert.Empty(a.Lines("UI_ViewPlayerDetails/AddFriendButton  "));

                a.Act(p => p.Click("UI_ViewPlayerDetails/DeleteFriendButton"));
                Assert.Contains("确认删除此好友", a.Lines("MessageBox/Message").Single());
                a.Act(p => p.Click("MessageBox/BtnOK"));

                Assert.Empty(a.Lines("UI_ViewPlayerDetails"));
                Assert.Empty(a.Lines("MyFriendItem1/Name"));
                Assert.Empty(Find(nameA).FriendList);
                Assert.Empty(Find(nameB).FriendList);
            }
        }

        [Fact]
        public void GatheringTheRipeOwnTreeGivesBerriesAndMoneyThenTheOwnerWatersItOnce()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonFriend"));
                Assert.Contains("\"3/3\"", player.Lines("TreeContent/ProgressBar/Label").Single());

                player.Act(p => p.Click("HarvestButton"));
                var gathered = player.Lines("HarvestFruitDetails/Scroll View/Content").Single();
                Assert.Contains("获得了2个樱桃果", gathered);
                Assert.Contains("获得了1个橙橙果", gathered);
                Assert.Contains("获得了金币： 500", gathered);
                Assert.Equal(10500ul, Find(name).Entity.GameMoney);
                Assert.Equal(2, Find(name).Entity.ItemInventory.GetItemCount("item0090"));

                player.Act(p => p.Click("HarvestFruitDetails/EnterButton"));
                Assert.Contains("\"0/5\"", player.Lines("TreeContent/ProgressBar/Label").Single());
                player.Act(p => p.Click("WaterButton"));
                Assert.Contains("\"1/5\"", player.Lines("TreeContent/ProgressBar/Label").Single());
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
            using (var a = AccountAndPlayerTests.EnterWithNewPlayer(nameA))
            using (var b = AccountAndPlayerTests.EnterWithNewPlayer(nameB))
            {
                MakeFriends(nameA, nameB);
                _game.Server.WithWorld(world => Find(nameA).Tree.TodayStealCount = 5);
                a.Act(p => p.Click("ButtonFriend"));
                Assert.Contains("\"" + nameB + "\"", a.Lines("TreeContent/FriendList/Scroll View/Grid/Item0/Label").Single());
                a.Act(p => p.Click("Grid/Item0"));
                Assert.Contains("剩余偷取次数0/5", a.Lines("TreeContent/SurplusStealTimes").Single());
                Assert.Contains("PlayerStealTreeOverMax", TipAfter(a, "StealButton"));
                Assert.Empty(Find(nameB).Tree.BeStolenHistory);

                _game.Server.WithWorld(world => Find(nameA).Tree.TodayStealCount = 0);
                a.Act(p => p.Click("MyTreeButton"));
                a.Act(p => p.Click("Grid/Item0"));
                a.Act(p => p.Click("StealButton"));
                Assert.Contains("成功偷取1个", a.Lines("HarvestFruitDetails/Scroll View/Content").Single());
                Assert.Contains("\"2/3\"", a.Lines("TreeContent/ProgressBar/Label").Single());
                Assert.Contains("button (disabled)", a.Lines("TreeContent/StealButton  ").Single());
                Assert.Equal(nameA, Find(nameB).Tree.BeStolenHistory.Single().PlayerName);

                b.Act(p => p.Click("ButtonFriend"));
                b.Act(p => p.Click("HarvestButton"));
                Assert.Contains("获得了1个樱桃果", b.Lines("HarvestFruitDetails/Scroll View/Content").Single());
                b.Act(p => p.Click("HarvestFruitDetails/EnterButton"));

                a.Act(p => p.Click("HarvestFruitDetails/EnterButton"));
                a.Act(p => p.Click("Grid/Item0"));
                a.Act(p => p.Click("WaterButton"));
                Assert.Contains("\"1/5\"", a.Lines("TreeContent/ProgressBar/Label").Single());

                b.Act(p => p.Click("GrowthRecordButton"));
                var record = b.Lines("GrowthRecordDetails/Scroll View/Table/").Single();
                Assert.Contains(nameA + "[-]:", record);
                Assert.Contains("浇水", record);
            }
        }

        [Fact]
        public void TreeRulesCountBerriesAndRefuseWateringAndStealingTwiceOrOutOfSeason()
        {
            OperatorBase.CoreSetting = new CoreSettingEntity { MaxStealTreeCount = 2, MaxBeStolenTreeCount = 5, MaxApplyFriendCount = 20, ActiveFriendSystemLevel = 5 };
            var template = new FriendTreeTemplate { WaterCount = 2, WaterIncreaseBerryCount = 2, BaseBerryCount = 3 };
            var selfId = Guid.NewGuid();
            var friendId = Guid.NewGuid();
            var self = Tree.FromServer(new TreeEntity { Id = selfId, UniqueTreeId = 1 });
            var friend = Tree.FromServer(new TreeEntity { Id = friendId, UniqueTreeId = 7, IsRipe = true });
            friend.BeWateredHistory.Add(new WaterTreeRecordEntity());
            friend.BeStolenHistory.Add(new StealBerryRecordEntity { Count = 1 });
            var onFriend = new TreeOperator(self, template, friend);

            Assert.Equal(5, onFriend.TargetTotalBerryCount);
            Assert.Equal(4, onFriend.TargetRemainBerryCount);
            Assert.Equal(GameErrorCode.CanNotWaterMatureTree, onFriend.CheckCanWaterTree());
            Assert.Equal(GameErrorCode.CanNotStealSelfTree, onFriend.CheckCanStealTree(selfId, selfId));
            Assert.Equal(GameErrorCode.Success, onFriend.CheckCanStealTree(selfId, friendId));
            self.AddStealHistory(friendId, 6, DateTime.Now, 1);
            Assert.Equal(GameErrorCode.Success, onFriend.CheckCanStealTree(selfId, friendId));
            onFriend.StealFruit(DateTime.Now, 1);
            Assert.Equal(GameErrorCode.IsStealIt, onFriend.CheckCanStealTree(selfId, friendId));
            self.StealHistory.Clear();
            self.TodayStealCount = 2;
            Assert.Equal(GameErrorCode.PlayerStealTreeOverMax, onFriend.CheckCanStealTree(selfId, friendId));

            friend.IsRipe = false;
            Assert.Equal(GameErrorCode.CanNotGatherImmaturePlant, onFriend.CheckCanStealTree(selfId, friendId));
            Assert.Equal(GameErrorCode.Success, onFriend.CheckCanWaterTree());
            onFriend.WaterTree(DateTime.Now);
            Assert.Equal(GameErrorCode.IsWateredIt, onFriend.CheckCanWaterTree());
            friend.BeWateredHistory.Add(new WaterTreeRecordEntity());
            Assert.Equal(GameErrorCode.CanNotWaterRipePlant, onFriend.CheckCanWaterTree());
            Assert.Equal(GameErrorCode.CanNotGatherImmaturePlant, new TreeOperator(self, template).CheckCanGatherBerry());

            var low = FriendEntity.FromIBasePlayerEntity(PlayerEntity.CreatePlayerEntityForNet(), DateTime.Now).PlayerEntity;
            low.Level = 4;
            Assert.Equal(GameErrorCode.FriendLevelLessThanLimit, FriendOperator.CheckCanApplyFriend(0, low));
            low.Level = 5;
            Assert.Equal(GameErrorCode.Success, FriendOperator.CheckCanApplyFriend(20, low));
            Assert.Equal(GameErrorCode.ApplyFriendExceedLimit, FriendOperator.CheckCanApplyFriend(21, low));
        }
    }
}
