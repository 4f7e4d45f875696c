/*
 * Exercises the guild feature through real game clients and the shared stub server. Players come
 * from AccountAndPlayerTests.EnterWithNewPlayer and a guild from PlayerWithGuild. Several clients
 * stay open at once, so one player's action can be checked on another player's screen. Assertions
 * read client UI lines and, through Server.WithWorld, the server's guild and player entities. Some
 * setups write server values such as money, contribution or the join limit before the client acts.
 * RowOf finds list rows by the name they show, TipAfterClick captures transient tips, and one test
 * calls GuildChecker directly without a client.
 */
using System;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>The guild: from the main menu's 战团 button, with a second player where a job needs one.</summary>
    [Collection("game")]
    public class GuildTests
    {
        private readonly GameFixture _game;

        public GuildTests(GameFixture game)
        {
            _game = game;
        }

        private static string NewGuildName()
        {
            // Gd plus six digits makes an eight-character name, inside the four-to-twelve width
            // the name-check test accepts. Two tests drawing the same name would make later Single
            // lookups by name throw.
            return "Gd" + new Random().Next(100000, 999999);
        }

        /// <summary>A new player who opened the guild button and created a guild of that name.</summary>
        private static GamePlayer PlayerWithGuild(string guildName)
        {
            // The caller owns and disposes the returned client, which is left on the new guild's
            // screen.
            var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName());
            player.Act(p => p.Click("ButtonBattlegroups"));
            player.Act(p => p.Click("Footer/btnCreate"));
            player.Act(p => p.Type("txtName", guildName));
            player.Act(p => p.Click("Content/btnCreate"));
            return player;
        }

        /// <summary>Clicks and returns the tip the click shows (null if none shows within 200 frames).</summary>
        private static string TipAfterClick(GamePlayer player, string path)
        {
            player.Click(path);
            // 40 rounds of 5 frames give the 200-frame limit. A tip already on screen before the
            // click is returned at once.
            for (var i = 0; i < 40; i++)
            {
                player.Frames(5);
                var tip = player.Lines("TipBox/Label").FirstOrDefault();
                if (tip != null)
                {
                    // Once a tip is found, the client is left to settle before returning, so the
                    // caller's next action starts from a still screen.
                    player.RunUntilStable();
                    return tip;
                }
            }
            return null;
        }

        /// <summary>The path of the list row (under part) whose lblName shows the name.</summary>
        private static string RowOf(GamePlayer player, string part, string name)
        {
            // Single throws when no row or several rows show the name. The trailing space after
            // lblName keeps longer node names that start with lblName from matching.
            var line = player.Lines(part).Single(l => l.Contains("/lblName ") && l.Contains("\"" + name + "\""));
            // The row path is the text before /lblName, and callers append child names such as
            // /btnJoin or /lblPosition to it.
            return line.Substring(0, line.IndexOf("/lblName ", StringComparison.Ordinal));
        }

        private ulong GuildULongId(string guildName)
        {
            // Reads the guild's numeric id from the server. Players type this id into search, and
            // the recommended list shows it.
            return _game.Server.WithWorld(w => w.Guilds.Single(g => g.Entity.Name == guildName).Entity.GuildULongId);
        }

        [Fact]
        public void CreatingAGuildChecksItsNameAndOpensTheGuildScreen()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonBattlegroups"));
                player.Act(p => p.Click("Footer/btnCreate"));
                // The creation popup states its cost of 100 before any name is typed.
                Assert.Contains("创建战团需要消耗100", player.Lines("UI_GuildRecommend/Popups/CreateGuild/Content/lblHint").Single());
                player.Act(p => p.Type("txtName", "ab"));
                // A two-character name and a name with symbols are each refused with a tip, and no
                // guild screen opens.
                Assert.Contains("战团名太短了", TipAfterClick(player, "Content/btnCreate"));
                player.Act(p => p.Type("txtName", "ab_cd!"));
                Assert.Contains("战团名不可用", TipAfterClick(player, "Content/btnCreate"));
                Assert.Empty(player.Lines("UI_Guild/"));

                var name = NewGuildName();
                player.Act(p => p.Type("txtName", name));
                player.Act(p => p.Click("Content/btnCreate"));
                Assert.Contains("\"" + name + "\"", player.Lines("UI_Guild/MainPage/lblTitle").Single());
                // A new guild starts with its creator as the only member out of 20.
                Assert.Contains("人数:1/20", player.Lines("UI_Guild/MainPage/BasicInfo/lblMemberCount").Single());
                // Creating the guild closes the recommended-guilds screen.
                Assert.Empty(player.Lines("UI_GuildRecommend"));
            }
        }

        [Fact]
        public void TheRecommendedGuildsListNewGuildsAndJoinOne()
        {
            var name = NewGuildName();
            // The creator's client is held only so that it is disposed at the end. Its guild must
            // appear in the second player's list.
            using (PlayerWithGuild(name))
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonBattlegroups"));
                var row = RowOf(player, "UI_GuildRecommend/List/Container/Grid/", name);
                // The list row shows one member and the same numeric id the server holds.
                Assert.Contains("\"1/20\"", player.Lines(row + "/lblMemberCount").Single());
                Assert.Contains("\"" + GuildULongId(name) + "\"", player.Lines(row + "/lblId").Single());

                player.Act(p => p.Click(row + "/btnJoin"));
                // Joining from the row raises the member count to 2.
                Assert.Contains("人数:2/20", player.Lines("UI_Guild/MainPage/BasicInfo/lblMemberCount").Single());
            }
        }

        [Fact]
        public void SearchingAGuildByItsIdJoinsIt()
        {
            var name = NewGuildName();
            using (PlayerWithGuild(name))
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonBattlegroups"));
                player.Act(p => p.Click("Footer/btnSearch"));
                player.Act(p => p.Type("txtId", "abc"));
                // Non-digit input is refused on the client. A number that belongs to no guild is
                // refused as not found.
                Assert.Contains("请输入战团的数字ID", TipAfterClick(player, "SearchGuild/Content/btnSearch"));
                player.Act(p => p.Type("txtId", "99999999"));
                Assert.Contains("找不到该战团", TipAfterClick(player, "SearchGuild/Content/btnSearch"));

                player.Act(p => p.Type("txtId", GuildULongId(name).ToString()));
                player.Act(p => p.Click("SearchGuild/Content/btnSearch"));
                Assert.Contains("\"" + name + "\"", player.Lines("UI_Guild/MainPage/lblTitle").Single());
            }
        }

        [Fact]
        public void TheMemberListShowsEachMemberWithPosition()
        {
            var name = NewGuildName();
            using (var president = PlayerWithGuild(name))
            using (var member = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                member.Act(p => p.Click("ButtonBattlegroups"));
                member.Act(p => p.Click(RowOf(member, "UI_GuildRecommend/", name) + "/btnJoin"));
                member.Act(p => p.Click("btnMember"));

                // Names are read by reflection from each client's current player, because
                // EnterWithNewPlayer returns only the client.
                var presidentName = (string)president.Get(president.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer.Name");
                var memberName = (string)member.Get(member.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer.Name");
                Assert.Contains("团长", member.Lines(RowOf(member, "UI_Guild/MemberList/", presidentName) + "/lblPosition").Single());
                Assert.Contains("团员", member.Lines(RowOf(member, "UI_Guild/MemberList/", memberName) + "/lblPosition").Single());
                // A plain member gets a Quit button but no Kick button.
                Assert.Empty(member.Lines("MemberList/Content/Footer/btnKick"));
                Assert.NotEmpty(member.Lines("MemberList/Content/Footer/btnQuit"));
            }
        }

        [Fact]
        public void ThePresidentPromotesKicksAndHandsOverThePresidency()
        {
            var name = NewGuildName();
            using (var president = PlayerWithGuild(name))
            using (var member = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            using (var third = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                var memberName = (string)member.Get(member.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer.Name");
                var thirdName = (string)third.Get(third.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer.Name");
                // Both other players join through the recommended list, so the guild has three
                // members before the kick.
                foreach (var joining in new[] { member, third })
                {
                    joining.Act(p => p.Click("ButtonBattlegroups"));
                    joining.Act(p => p.Click(RowOf(joining, "UI_GuildRecommend/", name) + "/btnJoin"));
                }
                // A plain member asking for management is refused with a tip.
                Assert.Contains("你没有管理战团的权限", TipAfterClick(member, "btnManage"));

                president.Act(p => p.Click("btnMember"));
                president.Act(p => p.Click("btnPositionChange"));
                // One promote turns the member into vice president.
                president.Act(p => p.Click(RowOf(president, "UI_Guild/MemberList/", memberName) + "/PositionChange/btnPromote"));
                Assert.Contains("副团长", president.Lines(RowOf(president, "UI_Guild/MemberList/", memberName) + "/lblPosition").Single());
                president.Act(p => p.Click("Footer/btnCancel"));

                // The player to kick is chosen by the row's toggle, and the kick needs two
                // confirmations, btnConfirm and then the MessageBox. Afterwards no line shows the
                // kicked player's name.
                president.Act(p => p.Click("btnKick"));
                president.Act(p => p.Click(RowOf(president, "UI_Guild/MemberList/", thirdName) + "/Toggle"));
                president.Act(p => p.Click("btnConfirm"));
                president.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.Empty(president.Lines("\"" + thirdName + "\""));

                // Handing over the presidency uses the same toggle-and-confirm steps. The member
                // becomes president and the old president loses the Kick button.
                president.Act(p => p.Click("btnChangePresident"));
                president.Act(p => p.Click(RowOf(president, "UI_Guild/MemberList/", memberName) + "/Toggle"));
                president.Act(p => p.Click("btnConfirm"));
                president.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.Contains("团长", president.Lines(RowOf(president, "UI_Guild/MemberList/", memberName) + "/lblPosition").Single());
                Assert.Empty(president.Lines("MemberList/Content/Footer/btnKick"));

                var guild = _game.Server.WithWorld(w => w.Guilds.Single(g => g.Entity.Name == name));
                var memberId = _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, memberName).Id);
                // The server agrees: the member's id is PresidentId, and two members remain after
                // the kick.
                Assert.Equal(memberId, guild.Entity.PresidentId);
                Assert.Equal(2, guild.MemberIds.Count);
            }
        }

        [Fact]
        public void ThePresidentSetsTheJoinConditionAndTheAnnouncement()
        {
            var name = NewGuildName();
            using (var president = PlayerWithGuild(name))
            {
                president.Act(p => p.Click("btnManage"));
                president.Act(p => p.Click("btnJoinPrerequsite"));
                // A non-number join limit is refused. 5000 closes the popup and is stored on the
                // server as JoinInFightPointLimit.
                president.Act(p => p.Type("txtFightPoint", "many"));
                Assert.Contains("请输入数字", TipAfterClick(president, "JoinPrerequsitePopup/Content/btnConfirm"));
                president.Act(p => p.Type("txtFightPoint", "5000"));
                president.Act(p => p.Click("JoinPrerequsitePopup/Content/btnConfirm"));
                Assert.Empty(president.Lines("JoinPrerequsitePopup/"));
                Assert.Equal(5000u, _game.Server.WithWorld(w => w.Guilds.Single(g => g.Entity.Name == name).Entity.JoinInFightPointLimit));

                president.Act(p => p.Click("btnAnnouncement"));
                president.Act(p => p.Type("txtAnnouncement", "Welcome"));
                president.Act(p => p.Click("AnnouncementPopup/Content/btnConfirm"));
                // The announcement appears on the main page right after it is confirmed.
                Assert.Contains("\"Welcome\"", president.Lines("UI_Guild/MainPage/BasicInfo/lblAnnouncement").Single());
            }
        }

        [Fact]
        public void CheckingInGivesContributionOnceADay()
        {
            using (var player = PlayerWithGuild(NewGuildName()))
            {
                // Before checking in, exactly one sprite line sits under btnCheckIn. After
                // checking in it is gone, guild experience reads 10, and a second click the same
                // day is refused.
                Assert.Single(player.Lines("btnCheckIn/Sprite"));
                player.Act(p => p.Click("btnCheckIn"));
                Assert.Contains("经验10/", player.Lines("UI_Guild/MainPage/BasicInfo/lblExp").Single());
                Assert.Empty(player.Lines("btnCheckIn/Sprite"));
                Assert.Contains("今天已经签到了", TipAfterClick(player, "btnCheckIn"));
            }
        }

        [Fact]
        public void DonatingPaysDiamondsForContributionAsOftenAsTheVipLevelAllows()
        {
            using (var player = PlayerWithGuild(NewGuildName()))
            {
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // 20 diamonds are set on the server before the donate popup opens.
                _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.RealMoney = 20);
                player.Act(p => p.Click("btnDonate"));
                // This new player has one donation a day. Using it drops the count to 0, gives 20
                // contribution and raises guild experience to 20, and a further donation is
                // refused.
                Assert.Contains("今日剩余捐献次数:1", player.Lines("DonatePopup/Content/lblCountLeft").Single());
                player.Act(p => p.Click("Content/btnDonate"));
                Assert.Contains("今日剩余捐献次数:0", player.Lines("DonatePopup/Content/lblCountLeft").Single());
                Assert.Contains("我的贡献:20", player.Lines("DonatePopup/Content/lblMyContribution").Single());
                Assert.Contains("经验20/", player.Lines("UI_Guild/MainPage/BasicInfo/lblExp").Single());
                Assert.Contains("今日捐献次数已用完", TipAfterClick(player, "Content/btnDonate"));
            }
        }

        [Fact]
        public void TheGuildShopSellsForContributionAndOpensDonatingWhenShort()
        {
            using (var player = PlayerWithGuild(NewGuildName()))
            {
                player.Act(p => p.Click("btnShop"));
                // Finds the shop row by the pokemon name it shows, then removes /btnEntry so that
                // row names the row itself.
                var row = RowOf(player, "UI_Guild/Shop/", "妙蛙种子").Replace("/btnEntry", string.Empty);
                Assert.Contains("\"300\"", player.Lines(row + "/btnEntry/lblPrice").Single());
                // With no contribution the buy is refused and the donate popup opens instead.
                Assert.Contains("战团贡献不足", TipAfterClick(player, row + "/btnBuy"));
                Assert.NotEmpty(player.Lines("UI_Guild/DonatePopup/Content/btnDonate"));
                player.Act(p => p.Click("DonatePopup/Window/btnClose"));

                var app = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance");
                var name = (string)player.Get(app, "CurrentPlayer.Name");
                // Contribution is set to 500 both on the server and on the client's player object,
                // so both sides see it without a new login.
                _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.GuildContribution = 500);
                player.Set(player.Get(app, "CurrentPlayer"), "GuildContribution", 500UL);
                var pokemons = (int)player.Get(app, "CurrentPlayer.PokemonInventory.Pokemons.Count");

                player.Act(p => p.Click(row + "/btnBuy"));
                // 500 less the price of 300 leaves 200, and the client inventory grows by exactly
                // one pokemon.
                Assert.Contains("我的贡献:200", player.Lines("UI_Guild/Shop/Content/lblContribution").Single());
                Assert.Equal(pokemons + 1, (int)player.Get(app, "CurrentPlayer.PokemonInventory.Pokemons.Count"));
            }
        }

        [Fact]
        public void AMemberQuitsButThePresidentOfOthersCannot()
        {
            var name = NewGuildName();
            using (var president = PlayerWithGuild(name))
            using (var member = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                member.Act(p => p.Click("ButtonBattlegroups"));
                member.Act(p => p.Click(RowOf(member, "UI_GuildRecommend/", name) + "/btnJoin"));

                president.Act(p => p.Click("btnMember"));
                president.Act(p => p.Click("btnQuit"));
                // The president's quit is refused after confirmation while another member is in
                // the guild.
                Assert.Contains("团长不能退出战团", TipAfterClick(president, "MessageBox/BtnOK"));

                member.Act(p => p.Click("btnMember"));
                member.Act(p => p.Click("btnQuit"));
                member.Act(p => p.Click("MessageBox/BtnOK"));
                // The member's quit closes the guild screen and leaves the server guild with only
                // the president.
                Assert.Empty(member.Lines("UI_Guild/"));
                Assert.Equal(1, _game.Server.WithWorld(w => w.Guilds.Single(g => g.Entity.Name == name).MemberIds.Count));
            }
        }

        [Fact]
        public void GuildNamesAreFourToTwelveWidthsOfLettersDigitsOrHanzi()
        {
            // Empty is a general name error and abc is too short. Two hanzi pass, so each counts
            // as two widths for a total of 4. Twelve letters and digits pass, seven hanzi make 14
            // and are too long, and a space counts as a special symbol.
            Assert.Equal(GameErrorCode.GuildNameError, GuildChecker.CheckGuildNameArgs(""));
            Assert.Equal(GameErrorCode.GuildNameLengthTooShort, GuildChecker.CheckGuildNameArgs("abc"));
            Assert.Equal(GameErrorCode.Success, GuildChecker.CheckGuildNameArgs("皮卡"));
            Assert.Equal(GameErrorCode.Success, GuildChecker.CheckGuildNameArgs("abcdef123456"));
            Assert.Equal(GameErrorCode.GuildNameLengthTooLong, GuildChecker.CheckGuildNameArgs("皮卡丘皮卡丘皮"));
            Assert.Equal(GameErrorCode.GuildNameContainSpecialSymbols, GuildChecker.CheckGuildNameArgs("ab cd"));
        }

        [Fact]
        public void CreatingShortOfDiamondsAndJoiningBelowTheGuildsFightPointAreRefused()
        {
            var guildName = NewGuildName();
            using (PlayerWithGuild(guildName))
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // A single world call raises the guild's join limit to 100000 and sets the
                // player's diamonds to 10. The assignment is returned only because WithWorld takes
                // a function.
                _game.Server.WithWorld(w =>
                {
                    w.Guilds.Single(g => g.Entity.Name == guildName).Entity.JoinInFightPointLimit = 100000;
                    return w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.RealMoney = 10;
                });
                player.Act(p => p.Click("ButtonBattlegroups"));
                player.Act(p => p.Click("Footer/btnSearch"));
                player.Act(p => p.Type("txtId", GuildULongId(guildName).ToString()));
                // Searching the guild's id with too low a fight power refuses the join.
                Assert.Contains("战斗力不足，无法加入战团", TipAfterClick(player, "SearchGuild/Content/btnSearch"));

                player.Act(p => p.Click("Footer/btnCreate"));
                player.Act(p => p.Type("txtName", NewGuildName()));
                // 10 diamonds are short of the 100 creation cost. The tip shows, the money stays
                // at 10, and the only guild with members is still the first one.
                Assert.Contains("钻石不足", TipAfterClick(player, "Content/btnCreate"));
                Assert.Equal(10u, _game.Server.WithWorld(w => w.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.RealMoney));
                Assert.Single(_game.Server.WithWorld(w => w.Guilds.Where(g => g.MemberIds.Count > 0).Select(g => g.Entity.Name).ToList()), guildName);
            }
        }
    }
}
