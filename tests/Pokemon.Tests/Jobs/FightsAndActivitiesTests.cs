/*
 * Plays the fight screen, the stage map, quick fights, offline fights, gifts, the first-blood
 * award and the activity and more-play screens as a player would. Every test checks the client's
 * state, and most also check the server's world through `_game.Server.WithWorld`, looking players
 * up by their unique name. The helpers close the entry gift screen, open the stage map and read
 * short-lived tips. Tests run through `_game.PlayTwice` play a first session, keep its snapshot
 * through `Kept` and compare it after a second login. Fights are driven by idling engine time and
 * stepping frames in bounded loops until the fight record shows the expected text.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>
    /// Shares the one `GameFixture` of the "game" collection, and its tests are not run in parallel
    /// with each other.
    /// </summary>
    [Collection("game")]
    public class FightsAndActivitiesTests
    {
        private readonly GameFixture _game;

        public FightsAndActivitiesTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>A new player on the main menu, the countdown gift screen it opens on entering closed.</summary>
        private static GamePlayer Enter()
        {
            // Each call makes a fresh player name, so server lookups by name find exactly this
            // player.
            var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName());
            player.Act(p => p.Click("UI_CountdwonGiftDetails/BtnExit"));
            return player;
        }


        /// <summary>A tap, and the tip it shows (read while it is up).</summary>
        private static string ClickForTip(GamePlayer player, string path)
        {
            // `Click` is used rather than `Act` so the short-lived tip can be polled while it is
            // up.
            player.Click(path);
            string tip = null;
            // Polls up to 30 times, 10 frames each, for at most 300 frames, and stops at the first
            // tip label seen.
            for (var i = 0; i < 30 && tip == null; i++)
            {
                player.Frames(10);
                tip = player.Lines("UIRoot/TipBox/Label").FirstOrDefault();
            }
            // The screen is settled after the tip is read, so the next step starts from a stable
            // state.
            player.RunUntilStable();
            // Returns an empty string when no tip appeared, so callers always get a string to
            // search.
            return tip ?? string.Empty;
        }

        /// <summary>The fight screen from the main menu's fight button, its introduction closed, and the stage map opened.</summary>
        private static void OpenStageMap(GamePlayer player)
        {
            // This is the same opening as in the tests that spell it out: the fight button,
            // closing its introduction, then the map button.
            player.Act(p => p.Click("ButtonCircle"));
            player.Act(p => p.Click("TutorialInfo/btnOK"));
            player.Act(p => p.Click("ChangeMapButton"));
        }

        [Fact]
        public void TheFightScreenPlaysTheStageFightsAndTheFirstStagesBossOpensTheSecondStage()
        {
            using (var player = Enter())
            {
                player.Act(p => p.Click("ButtonCircle"));
                player.Act(p => p.Click("TutorialInfo/btnOK"));
                Assert.Contains("常青森林", player.Lines("UI_Fight/EnemyName").Single());
                Assert.Contains("小火龙", player.Lines("Pokemons/MyPokemon/pokemon0/NameLevel").Single());
                Assert.Contains("鲤鱼王", player.Lines("Pokemons/EnemyPokemon/pokemon0/NameLevel").Single());
                // Ten seconds of engine idle time let the first rounds start before the record is
                // read.
                player.InvokeStatic("UnityEngine.Engine", "Idle", 10.0);
                // the rounds are played: the pokemons cast their skills and the struck one's hp bar drops
                var enemy = player.GetComponent("Pokemons/EnemyPokemon/pokemon0", "FightPokemonItem");
                var text = string.Empty;
                // At most 60 steps of one idle second and 5 frames, stopping once the record shows
                // a pokemon has fallen.
                for (var i = 0; i < 60 && !text.Contains("倒下"); i++)
                {
                    player.InvokeStatic("UnityEngine.Engine", "Idle", 1.0);
                    player.Frames(5);
                    text = player.Lines("FightRecordText/Table/Label").Single();
                }
                // The record line keeps its colour codes, so the attacker, the skill, the target
                // and the hit count are matched exactly.
                Assert.Contains("[00ca18]小火龙[-] 使用 [8400ff]撞击[-] 攻击 [ff0000]鲤鱼王[-] 1次,命中1次,", text);
                Assert.True((int)player.Get(enemy, "_currentHp") < (int)player.Get(enemy, "MaxHp"));
                // The same bounded loop continues until the record shows victory, and the text is
                // passed as the failure message.
                for (var i = 0; i < 60 && !text.Contains("战斗胜利"); i++)
                {
                    player.InvokeStatic("UnityEngine.Engine", "Idle", 1.0);
                    player.Frames(5);
                    text = player.Lines("FightRecordText/Table/Label").Single();
                }
                Assert.True(text.Contains("战斗胜利"), text);

                player.Act(p => p.Click("ChangeMapButton"));
                // `#1` is the first stage's map item, and beating its boss raises `MaxStageNum` to
                // 2.
                player.Act(p => p.Click("FightMapItemPrefab(Clone)#1/FightBossButton"));
                Assert.Equal((byte)2, player.Get(player.CurrentPlayer(), "MaxStageNum"));
                var shown = false;
                // 60 steps of one idle second and 30 frames give the boss fight time to appear in
                // the record.
                for (var i = 0; i < 60 && !shown; i++)
                {
                    player.InvokeStatic("UnityEngine.Engine", "Idle", 1.0);
                    player.Frames(30);
                    shown = player.Lines("FightRecordText/Table/Label").Single().Contains("正在准备挑战BOSS");
                }
                Assert.True(shown, "the boss fight is played after the fight being shown");

                // the second stage's boss wants level 5
                player.Act(p => p.Click("ChangeMapButton"));
                // Stage 2's boss button is gated at level 5, which a new player has not reached,
                // so it only shows a tip.
                Assert.Contains("5级开放", player.Lines("FightMapItemPrefab(Clone)#2/OpenStageLevel").Single());
                Assert.Contains("未达到等级", ClickForTip(player, "FightMapItemPrefab(Clone)#2/FightBossButton"));
                // Stage 3 stays locked until stage 2's boss is beaten, so tapping its map shows
                // that tip instead.
                Assert.Contains("战胜前一关BOSS后才可进入", ClickForTip(player, "FightMapItemPrefab(Clone)#3/MapBgTexture"));
                // Choosing stage 2's map sets the current stage on both the client and the server.
                player.Act(p => p.Click("FightMapItemPrefab(Clone)#2/MapBgTexture"));
                Assert.Equal((byte)2, player.Get(player.CurrentPlayer(), "CurrentStageNum"));
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // `Single` needs exactly one player with this name in the world, or the lookup
                // throws.
                Assert.Equal((byte)2, _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity.CurrentStageNum));
            }
        }

        [Fact]
        public void AWonStageFightLootsAnEquipmentIntoTheBag()
        {
            // The `Draws(false)` scope wraps the entering player and all of its fights.
            using (_game.Draws(false))
            using (var player = Enter())
            {
                player.Act(p => p.Click("ButtonCircle"));
                player.Act(p => p.Click("TutorialInfo/btnOK"));
                var text = string.Empty;
                for (var i = 0; i < 60 && !text.Contains("战斗胜利"); i++)
                {
                    player.InvokeStatic("UnityEngine.Engine", "Idle", 1.0);
                    player.Frames(5);
                    text = player.Lines("FightRecordText/Table/Label").Single();
                }
                // The victory record lists one trainer equipment gained.
                Assert.Contains("获得训练师装备：1件", text);
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // Equipment counts must be above 4 both in the server's inventory and in the
                // client's dictionary.
                Assert.True(_game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity.PlayerEquipmentInventory.Equipments.Count) > 4);
                Assert.True(((System.Collections.IDictionary)player.Get(player.CurrentPlayer(), "PlayerEquipmentInventory.Equipments")).Count > 4);
            }
        }

        [Fact]
        public void FightsAgainstMuchStrongerEnemiesAreLostAndGiveNothing()
        {
            using (var player = Enter())
            {
                // a level-1 小火龙 against the first stage's 暴鲤龙 LV.3 (and its fights against the minions)
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // The pokemon levels are set on the server before the map is opened, so the boss
                // fight uses level 1.
                _game.SetPokemonLevels(name, 1);
                OpenStageMap(player);
                player.Act(p => p.Click("FightMapItemPrefab(Clone)#1/FightBossButton"));
                // `[^！]*` cannot cross a full-width exclamation mark, so the match stays within
                // the one boss fight's record, from preparing to defeat.
                const string lost = "正在准备挑战BOSS[^！]*暴鲤龙[^！]*战斗失败！";
                var text = string.Empty;
                // At most 60 steps of one idle second and 20 frames each.
                for (var i = 0; i < 60 && !Regex.IsMatch(text, lost); i++)
                {
                    player.InvokeStatic("UnityEngine.Engine", "Idle", 1.0);
                    player.Frames(20);
                    text = player.Lines("FightRecordText/Table/Label").Single();
                }
                Assert.Matches(lost, text);
                // A lost boss fight leaves `MaxStageNum` at 1.
                Assert.Equal((byte)1, player.Get(player.CurrentPlayer(), "MaxStageNum"));
                player.Act(p => p.Click("QucikFightButton"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // The quick fight's 720 fights are all reported as lost.
                Assert.Contains("失败：720次", player.Lines("QuickFightResultPage/Scroll View/Table/Text").Single());
                var entity = _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity);
                Assert.Equal((byte)1, entity.MaxStageNum);
                // Gold stays at 100000, the amount a new player starts with, and no wins are
                // counted.
                Assert.Equal(100000ul, entity.GameMoney);
                Assert.Equal(0, entity.StageWinCount);
                Assert.True(entity.StageLossCount > 0);
            }
        }

        [Fact]
        public void ABeatenBossIsSweptFreeFiveTimesThenForDiamondsAndAQuickFightIsFreeOnceADay()
        {
            using (var player = Enter())
            {
                OpenStageMap(player);
                // The first win here opens stage 2 and uses no free count, since five free ones
                // follow.
                player.Act(p => p.Click("FightMapItemPrefab(Clone)#1/FightBossButton"));
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // A function rather than a value, so each call reads the server's current count.
                Func<int> essences = () => _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity.ItemInventory.GetItemCount("item0076"));
                // The count is taken after the first win, so only the five sweeps below are
                // measured.
                var before = essences();
                // no draw looting: a sweep's one item is the boss's enhance material
                using (_game.Draws(true))
                    for (var i = 0; i < 5; i++)
                    {
                        player.Act(p => p.Click("ChangeMapButton"));
                        player.Act(p => p.Click("FightMapItemPrefab(Clone)#1/FightBossButton"));
                        // Each sweep reports 500 gold and one enhance stone.
                        Assert.Contains("获得金币：500", player.Lines("TutorialInfo/Scroll View/Text").Single());
                        Assert.Contains("获得强化石：1件", player.Lines("TutorialInfo/Scroll View/Text").Single());
                    }
                // One stone per sweep: five sweeps give the count before plus 5, checked on the
                // server and then on the client.
                Assert.Equal(before + 5, essences());
                // `Convert` is used because the reflected call returns a boxed count.
                Assert.Equal(before + 5, Convert.ToInt32(player.Invoke(player.Get(player.CurrentPlayer(), "ItemInventory"), "GetItemCount", "item0076")));
                // After the five sweeps no free boss fights are left.
                Assert.Contains("免费挑战BOSS次数:0", player.Lines("ChangeMap/FightWithBossTimes").Single());

                player.Act(p => p.Click("ChangeMapButton"));
                player.Act(p => p.Click("FightMapItemPrefab(Clone)#1/FightBossButton"));
                // A sixth fight asks for 10 diamonds.
                Assert.Contains("是否花费10钻石进行BOSS挑战", player.Lines("MessageBox/Message").Single());
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // Confirming takes the 10, leaving 90 on both the client and the server.
                Assert.Equal(90u, player.Get(player.CurrentPlayer(), "RealMoney"));
                Assert.Equal(90u, _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity.RealMoney));

                player.Act(p => p.Click("QucikFightButton"));
                // The first quick fight of the day is free.
                Assert.Contains("本次免费", player.Lines("MessageBox/Message").Single());
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // fought at the stage the beaten boss opened
                Assert.Contains("在尼比道馆地图中战斗了720次", player.Lines("QuickFightResultPage/Scroll View/Table/Text").Single());
                // VIP 0 has one a day; the VIP 1's second one without the diamonds: the recharge screen
                player.Act(p => p.Click("QucikFightButton"));
                // A second quick fight at VIP 0 is refused for lack of counts.
                Assert.Contains("快速战斗次数不足", ClickForTip(player, "MessageBox/BtnOK"));
                // VIP level and diamonds are set only on the client's player object before the
                // next try.
                player.Set(player.CurrentPlayer(), "VipLevel", (byte)1);
                player.Set(player.CurrentPlayer(), "RealMoney", 0u);
                player.Act(p => p.Click("QucikFightButton"));
                // At VIP 1 with no diamonds the quick fight is refused, and the recharge screen
                // opens.
                Assert.Contains("钻石不足", ClickForTip(player, "MessageBox/BtnOK"));
                Assert.NotEmpty(player.Lines("UI_RechargeVip/BtnRecharge"));
                player.Act(p => p.Click("UI_RechargeVip/BtnClose"));

                // the fight settings: sell green equipment found in fights
                player.Act(p => p.Click("FightButton"));
                // Toggle 1, the green equipment toggle, is saved on the server as the value 2.
                player.Act(p => p.Click("UI_Fight/SetItemToggles1"));
                Assert.Contains("保存成功", ClickForTip(player, "SaveFightSettingButton"));
                Assert.Equal((byte)2, _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity.OnlineFightSellEquipmentSettings));
            }
        }

        [Fact]
        public void AQuickFightSellsTheWhiteLootTheFightSettingChoseAndTheGoldIsKeptAtTheNextLogin()
        {
            string kept = null;
            _game.PlayTwice(player =>
            {
                // This session starts without `Enter`, so the gift screen is closed here.
                player.Act(p => p.Click("UI_CountdwonGiftDetails/BtnExit"));
                player.Act(p => p.Click("ButtonCircle"));
                player.Act(p => p.Click("TutorialInfo/btnOK"));
                player.Act(p => p.Click("FightButton"));
                // Toggle 0 chooses the white equipment to sell.
                player.Act(p => p.Click("UI_Fight/SetItemToggles0"));
                player.Act(p => p.Click("SaveFightSettingButton"));
                player.Act(p => p.Click("QucikFightButton"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // the first stage loots white equipment only: each sold for its 100 gold
                var sold = Regex.Match(player.Lines("QuickFightResultPage/Scroll View/Table/Text").Single(), "自动售出装备(\\d+)件，获得金币：(\\d+)");
                Assert.True(sold.Success);
                // Each sold item is worth 100 gold, so the gold must equal the count times 100.
                Assert.Equal(int.Parse(sold.Groups[1].Value) * 100, int.Parse(sold.Groups[2].Value));
                // No kept-equipment line appears, because all of the loot was sold.
                Assert.DoesNotContain("获得装备：", player.Lines("QuickFightResultPage/Scroll View/Table/Text").Single());
                // The snapshot includes the gold, which must match exactly after the second login.
                kept = player.Kept();
            }, player => Assert.Equal(kept, player.Kept()));
        }

        [Fact]
        public void APlayerBackAfterAnHourSeesTheFightsOfTheTimeAway()
        {
            // The first session does nothing, and the third delegate sets the server's player as
            // finished with its award process and last active an hour ago.
            _game.PlayTwice(player => { }, player =>
            {
                // The announcement is closed first so the offline-fight screen can be read.
                player.Act(p => p.Click("AnnounceGameObject/BtnAnnounceClose"));
                var text = player.Lines("UI_OffLineFight/TextContent").Single();
                Assert.Contains("1小时", text);
                // 360 fights in an hour is one every 10 seconds.
                Assert.Contains("战斗了 [0cd5ed]360[-] 次", text);
                // 7200 gold over 360 fights is 20 per fight.
                Assert.Contains("获得金币： [0cd5ed]7200[-]", text);
                Assert.Contains("获得训练师装备：", text);
                // The main menu's gold is the starting 100000 plus the 7200 gained while away,
                // giving 107200.
                Assert.Contains("\"107200\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                player.Act(p => p.Click("UI_OffLineFight/EnterButton"));
                // The screen is gone after it is entered.
                Assert.Empty(player.Lines("UI_OffLineFight"));
            }, entity =>
            {
                entity.FinishAwardProcess = true;
                entity.LastActiveTime = DateTime.Now.AddHours(-1);
            });
        }

        [Fact]
        public void TheFightScreensIntroductionOnceClosedStaysClosedAfterANewLogin()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            // The player is made in a data folder, so both sessions below log in to the same saved
            // player.
            var dataDir = GenerateRoomAndWonderTradeTests.CreatePlayerInDataDir(name, false);
            using (var player = GenerateRoomAndWonderTradeTests.Enter(dataDir))
            {
                player.Act(p => p.Click("ButtonCircle"));
                // The introduction window opens the first time the fight button is used.
                Assert.Contains("挂机介绍", player.Lines("TutorialInfo/Window/TitleBg/lblTitle").Single());
                player.Act(p => p.Click("TutorialInfo/btnOK"));
                Assert.Empty(player.Lines("UI_Fight/TutorialInfo"));
            }
            // Closing the introduction sets tutorial flag 2 on the server.
            Assert.True(_game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Tutorial.HasFlag(2)));

            using (var player = GenerateRoomAndWonderTradeTests.Enter(dataDir))
            {
                // At the second login the fight screen opens straight to the map button with no
                // introduction.
                player.Act(p => p.Click("ButtonCircle"));
                Assert.NotEmpty(player.Lines("UI_Fight/ChangeMapButton"));
                Assert.Empty(player.Lines("UI_Fight/TutorialInfo"));
            }
        }

        [Fact]
        public void TheFirstBloodAwardOfABeatenStageIsTakenOnce()
        {
            using (var player = Enter())
            {
                player.Act(p => p.Click("UI_MainMenu/BossAwardBtn"));
                // Before the first stage is beaten, the award names the first stage and its button
                // offers to fight.
                Assert.Contains("通过常青森林，可获得以下奖励", player.Lines("UI_FirstBlood/LblStageAward").Single());
                Assert.Contains("战斗", player.Lines("BtnGetJump/Label").Single());
                // The button jumps to the fight screen, where the introduction is closed and the
                // first boss is beaten.
                player.Act(p => p.Click("UI_FirstBlood/BtnGetJump"));
                player.Act(p => p.Click("TutorialInfo/btnOK"));
                player.Act(p => p.Click("FightMapItemPrefab(Clone)#1/FightBossButton"));
                player.Act(p => p.Click("ButtonMainPage"));

                player.Act(p => p.Click("UI_MainMenu/BossAwardBtn"));
                // Once the boss is beaten, the award congratulates the player and its first item
                // shows ×1000.
                Assert.Contains("恭喜通过常青森林", player.Lines("UI_FirstBlood/LblStageAward").Single());
                Assert.Contains("×1000", player.Lines("GrdEntry/Item0/LblNum").Single());
                // Taking it gives a tip naming the 20 diamonds and the pokemon won.
                var tip = ClickForTip(player, "UI_FirstBlood/BtnGetJump");
                Assert.Contains("恭喜获得20钻石", tip);
                Assert.Contains("恭喜获得鲤鱼王", tip);
                // `AwardedStageNum` moves to 2, so the menu's tip now points at the next stage.
                Assert.Equal((byte)2, player.Get(player.CurrentPlayer(), "AwardedStageNum"));
                Assert.Contains("尼比道馆", player.Lines("UI_MainMenu/BossBtnTip").Single());
            }
        }

        [Fact]
        public void TheCountdownGiftIsTakenWhenItsTimeIsOutAndTheLoginGiftFromTheSecondDay()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                // The first countdown gift can be taken at once.
                Assert.Contains("金币袋 x1", player.Lines("UI_CountdwonGiftDetails/LblCountdownGift").Single());
                Assert.Contains("可领取", player.Lines("UI_CountdwonGiftDetails/LblCountdownTime").Single());
                // Taking it shows the next gift with a countdown.
                player.Act(p => p.Click("BtnGetCountdownGift"));
                Assert.Contains("初级经验药水 x5", player.Lines("UI_CountdwonGiftDetails/LblCountdownGift").Single());
                var left = player.Lines("UI_CountdwonGiftDetails/LblCountdownTime").Single();
                Assert.Contains("后可领取", left);
                // Two idle seconds and 5 frames let the shown countdown change.
                player.InvokeStatic("UnityEngine.Engine", "Idle", 2.0);
                player.Frames(5);
                Assert.NotEqual(left, player.Lines("UI_CountdwonGiftDetails/LblCountdownTime").Single()); // it counts down while shown
                var name = (string)player.Get(player.CurrentPlayer(), "Name");
                // The server must hold four `item0001`, written as one over three.
                Assert.Equal(1, _game.Server.WithWorld(world => world.Players.Single(p => p.Entity.Name == name).Entity.ItemInventory.GetItemCount("item0001")) - 3);

                // The next countdown gift is not yet due, and the login gift waits for the second
                // day.
                Assert.Contains("还没到领奖时间", ClickForTip(player, "BtnGetCountdownGift"));
                Assert.Contains("还没到领奖时间", ClickForTip(player, "BtnGetLoginGift"));
                Assert.Contains("皮卡丘 x1", player.Lines("UI_CountdwonGiftDetails/LblLoginGift").Single());
            }
        }

        [Fact]
        public void TheActivityScreenFetchesTheActivitiesDataAndRunsTheUpdatesScript()
        {
            // the update's main.lua in the game's Lua folder, there before the main menu loads it
            Action<GamePlayer> placeScript = p => System.IO.File.WriteAllText(p.Get(p.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Utilities.GamePath"), "GameLuaPath")
                + "/main.lua", "function Start() started = (started or 0) + 1 end");
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName(), placeScript))
            {
                player.Act(p => p.Click("UI_CountdwonGiftDetails/BtnExit"));
                var activity = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.GameManager"), "Instance.ActivityLogic");
                // The activity data is empty until the activity screen is opened, and is "{}"
                // afterwards.
                Assert.Equal(string.Empty, player.Get(activity, "StrJson"));
                player.Act(p => p.Click("ButtonActivity"));
                Assert.Equal("{}", player.Get(activity, "StrJson"));
                var manager = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.UIManager"), "Instance");
                Assert.Equal(true, player.Invoke(manager, "IsUIExistByName", "UIActivity"));
                // The script runs in the Lua activity component on the main menu's object.
                var lua = player.Invoke(player.InvokeStatic("UnityEngine.GameObject", "Find", "UIManager/UIRoot/UI_MainMenu"), "GetComponent", player.GameType("Assets.Scripts.UI.LuaActivity"));
                // `started` equals 1, so `Start` ran once when the screen was shown.
                Assert.Equal(1.0, player.Get(player.Invoke(player.Get(lua, "_script.Globals"), "Get", "started"), "Number")); // its Start ran on the showing
            }
        }

        [Fact]
        public void TheMorePlayMenuOpensTheGroupMatchAndCloses()
        {
            using (var player = Enter())
            {
                player.Act(p => p.Click("ButtonTower"));
                Assert.NotEmpty(player.Lines("UI_MorePlay/Btn1"));
                // `Btn2` closes the more-play menu and opens the group match.
                player.Act(p => p.Click("UI_MorePlay/Btn2"));
                Assert.Empty(player.Lines("UI_MorePlay"));
                Assert.NotEmpty(player.Lines("UI_MagnificentMatch/MeEntry"));

                player.Act(p => p.Click("ButtonTower"));
                // Reopening the menu and using `BtnClose` closes it.
                player.Act(p => p.Click("UI_MorePlay/BtnClose"));
                Assert.Empty(player.Lines("UI_MorePlay"));
            }
        }

        [Fact]
        public void TheLevelsLootAndStageOfFightsAreKeptAtTheNextLogin()
        {
            string kept = null;
            _game.PlayTwice(player =>
            {
                player.Act(p => p.Click("UI_CountdwonGiftDetails/BtnExit"));
                // a level-11 team beats the second stage's minions (杰尼龟 and 妙蛙种子 LV.5) even if each of their hits is critical
                _game.SetPokemonLevels((string)player.Get(player.CurrentPlayer(), "Name"), 11);
                OpenStageMap(player);
                // Beating the first boss moves the player to stage 2, where the quick fight is
                // played.
                player.Act(p => p.Click("FightMapItemPrefab(Clone)#1/FightBossButton"));
                player.Act(p => p.Click("QucikFightButton"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                // The quick fight raises the team from level 11 to 12 and keeps equipment.
                Assert.Contains("级升到了12级", player.Lines("QuickFightResultPage/Scroll View/Table/Text").Single());
                Assert.Contains("获得装备：", player.Lines("QuickFightResultPage/Scroll View/Table/Text").Single());
                kept = player.Kept();
                // The trailing spaces make these exact entries, and the snapshot records level 12,
                // stage 2 and `pm001` at level 12.
                Assert.Contains("Level=12 ", kept);
                Assert.Contains("CurrentStageNum=2 ", kept);
                Assert.Contains(" pm001:12 ", kept);
            }, player =>
            {
                // After the second login the menu shows level 12, and the snapshot matches.
                Assert.Contains("\"等级: 12\"", player.Lines("UI_MainMenu/LevelUILabel").Single());
                Assert.Equal(kept, player.Kept());
            });
        }
    }
}
