/*
 * End-to-end xUnit tests that drive the game client by clicking named UI paths, then check three
 * things: the UI text, the client's player (read and written by reflection through GamePlayer.Get,
 * Set and Invoke), and the stub server's player entity (read through the fixture's
 * Server.WithWorld). Most tests create a fresh player with AccountAndPlayerTests, open an
 * equipment, skill, smelting, relic, jewel or bag screen, perform one action and assert that
 * client and server agree. A refused action is checked by a bare Click, five frames, and a search
 * of Show or TipAfterClick for the tip. The fixture's Draws(true/false) scopes steer random
 * outcomes. PlayTwice compares a Kept snapshot across two logins to prove that the state was
 * stored. The private helpers hold the shared navigation steps and the changes made to the points
 * and the bag.
 */
using System;
using System.Collections;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>
    /// Every test class in the "game" xUnit collection shares one GameFixture, and xUnit never runs
    /// tests of the same collection in parallel, so these tests never touch the shared client and
    /// server at the same time.
    /// </summary>
    [Collection("game")]
    public class PlayerEquipmentTests
    {
        /// <summary>
        /// The game path that world.FindPlayerByName needs to locate a player on the stub server,
        /// taken from the stub's own constant.
        /// </summary>
        private const string GamePath = Stubs.GameServer.GameServer.GamePath;
        /// <summary>
        /// The collection fixture xUnit injects. It owns the stub server and the Draws and
        /// PlayTwice helpers used below.
        /// </summary>
        private readonly GameFixture _game;

        public PlayerEquipmentTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>The client's current player (ClientApplication.Instance.CurrentPlayer).</summary>
        private static object ClientPlayer(GamePlayer player)
        {
            // Resolves the client's ClientApplication type by name and reads its Instance member
            // through the player's reflection helper. CurrentPlayer is then read from that
            // instance.
            var application = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance");
            return player.Get(application, "CurrentPlayer");
        }

        /// <summary>The template id of the equipment the client's player wears at the part, or null.</summary>
        private static string ClientWorn(GamePlayer player, PlayerEquipmentPart part)
        {
            // The client keeps its worn equipment in a dictionary keyed by part. It is read as a
            // plain IDictionary so that no client type is needed at compile time.
            var worn = (IDictionary)player.Get(ClientPlayer(player), "PlayerEquipments");
            // Keys are compared by their names, not by equality, so the client's key matches the
            // shared PlayerEquipmentPart member of the same name whatever enum type the client
            // uses. If no key matches, the loop ends and the method returns null, which the unload
            // test relies on.
            foreach (DictionaryEntry entry in worn)
                if (entry.Key.ToString() == part.ToString())
                    return (string)player.Get(entry.Value, "TemplateId");
            return null;
        }

        private Stubs.GameServer.PlayerState ServerPlayer(string name)
        {
            // Looks the player up inside WithWorld, so the lookup runs through the fixture's
            // access to the stub server's world. The entity it returns is the live server object,
            // so later reads see later changes.
            return _game.Server.WithWorld(world => world.FindPlayerByName(GamePath, name));
        }

        /// <summary>
        /// Enters with a new player, opens the team screen and taps the equipment slot's
        /// background. The tests use slot 1 for the head and slot 9 for the weapon. A filled slot
        /// opens the detail page and an empty one opens the chooser of bag pieces.
        /// </summary>
        private static GamePlayer EnterAndOpenSlot(string name, int slot)
        {
            // The new player comes with a starting kit that the tests rely on. It includes a worn
            // equip001 weapon, a spare equip001 in the bag and the pieces that auto dress and
            // smelting use.
            var player = AccountAndPlayerTests.EnterWithNewPlayer(name);
            player.Act(p => p.Click("ButtonTeam"));
            player.Act(p => p.Click("Equipments/Item" + slot + "/ItemBg"));
            return player;
        }

        /// <summary>
        /// Slot 1 starts empty, so the tap lists the bag's head pieces. Choosing one equips it on
        /// both sides, and a second tap now opens its detail page instead of the chooser.
        /// </summary>
        [Fact]
        public void TappingAnEmptySlotListsTheBagsEquipmentOfThatPartAndEquipsTheOneChosen()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndOpenSlot(name, 1))
            {
                // Exactly one head piece is listed: Item0 has a name and Item1 renders nothing.
                Assert.Contains("\"LV1 布帽 +0\"", player.Lines("SelectForEquipExtPage(Clone)/uiwc/Item0/Name").First());
                Assert.Empty(player.Lines("SelectForEquipExtPage(Clone)/uiwc/Item1/Name"));

                player.Act(p => p.Click("SelectForEquipExtPage(Clone)/uiwc/Item0"));

                // The same template id must appear on the client and on the server, which proves
                // the equip request made the round trip.
                Assert.Equal("equip003", ClientWorn(player, PlayerEquipmentPart.Head));
                Assert.Equal("equip003", ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Head].TemplateId);
                player.Act(p => p.Click("Equipments/Item1/ItemBg"));
                Assert.Contains("\"LV1 布帽 +0\"", player.Lines("DetailPage(Clone)/TipName").Single());
            }
        }

        /// <summary>
        /// Slot 9 holds the starting weapon, so the tap opens its detail page directly.
        /// </summary>
        [Fact]
        public void RemovingTheWornWeaponPutsItBackInTheBag()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndOpenSlot(name, 9))
            {
                Assert.Contains("\"LV1 木剑 +0\"", player.Lines("DetailPage(Clone)/TipName").Single());

                player.Act(p => p.Click("DetailPage(Clone)/BtnUnloadGameObject"));

                // ClientWorn returns null because the Weapon key is gone from the client's
                // dictionary.
                Assert.Null(ClientWorn(player, PlayerEquipmentPart.Weapon));
                var entity = ServerPlayer(name).Entity;
                Assert.False(entity.PlayerEquipments.ContainsKey(PlayerEquipmentPart.Weapon));
                // The bag already held one equip001 (the replace test finds it there), so the
                // unloaded weapon makes the count two.
                Assert.Equal(2, entity.PlayerEquipmentInventory.Equipments.Values.Count(e => e.TemplateId == "equip001"));
            }
        }

        [Fact]
        public void ReplacingTheWornWeaponWearsTheOneChosenFromTheBag()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndOpenSlot(name, 9))
            {
                var entity = ServerPlayer(name).Entity;
                // Single fails unless the bag holds exactly one equip001. Its Id identifies the
                // piece that should end up worn.
                var bagWeapon = entity.PlayerEquipmentInventory.Equipments.Values.Single(e => e.TemplateId == "equip001").Id;

                player.Act(p => p.Click("DetailPage(Clone)/BtnReplaceGameObject"));
                player.Act(p => p.Click("SelectForEquipPage(Clone)/BtnClose")); // back to the properties page
                // No line under the chooser's path remains, so the close button destroyed the
                // chooser instead of hiding it behind the detail page.
                Assert.Empty(player.Lines("SelectForEquipPage(Clone)/"));
                Assert.Contains("\"LV1 木剑 +0\"", player.Lines("DetailPage(Clone)/TipName").Single());

                player.Act(p => p.Click("DetailPage(Clone)/BtnReplaceGameObject"));
                Assert.Contains("\"LV1 木剑 +0\"", player.Lines("SelectForEquipPage(Clone)/uiwc/Item0/Name").Single());
                player.Act(p => p.Click("SelectForEquipPage(Clone)/uiwc/Item0"));

                // The entity was fetched before the swap and is the live server object, so this
                // read sees the swap without a new lookup.
                Assert.Equal(bagWeapon, entity.PlayerEquipments[PlayerEquipmentPart.Weapon].Id);
                // Collects the Id of every piece the client shows as worn, reading each one by
                // reflection, so the client side can be checked by Id as well.
                var clientWorn = ((IDictionary)player.Get(ClientPlayer(player), "PlayerEquipments")).Values.Cast<object>()
                    .Select(e => (Guid)player.Get(e, "Id"));
                Assert.Contains(bagWeapon, clientWorn);
            }
        }

        [Fact]
        public void ReplacingWithAPieceTheServerNoLongerHoldsIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndOpenSlot(name, 9))
            {
                var worn = ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].Id;
                // WithWorld returns a value, so the lambda returns 0 only to satisfy it. The Clear
                // is the only change this call makes.
                _game.Server.WithWorld(world => { world.FindPlayerByName(GamePath, name).Entity.PlayerEquipmentInventory.Equipments.Clear(); return 0; });

                player.Act(p => p.Click("DetailPage(Clone)/BtnReplaceGameObject"));
                // The chooser still shows the stale piece. Tapping it brings back the server's
                // "not found" tip.
                Assert.Contains("找不到该装备", player.TipAfterClick("SelectForEquipPage(Clone)/uiwc/Item0"));
                // The refusal leaves the worn weapon's Id unchanged on the server.
                Assert.Equal(worn, ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].Id);
            }
        }

        [Fact]
        public void LevellingUpTheWornWeaponRaisesItsEnhanceLevelAndPower()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndOpenSlot(name, 9))
            {
                player.Act(p => p.Click("DetailPage(Clone)/BtnEnhanceGameObject"));
                Assert.Contains("\"LV1 木剑+0\"", player.Lines("EnhancePage(Clone)/EquipName").Single());

                player.Act(p => p.Click("EnhancePage(Clone)/IntensifyButton"));

                Assert.Contains("\"LV1 木剑+1\"", player.Lines("EnhancePage(Clone)/EquipName").Single());
                Assert.Contains("强化战斗力 4", player.Lines("EnhancePage(Clone)/AttributeTable/FightPoint").Single());
                Assert.Contains("\"+1\"", player.Lines("UI_EquipTeam/Equipments/Item9/EnhanceLevel").Single());
                // Only the client's gold is zeroed, so the refusal tip comes from the client's own
                // check.
                player.Set(ClientPlayer(player), "GameMoney", 0UL);
                // A refused action is checked with a bare Click and five frames, after which Show
                // is searched for the tip. The same steps recur for every refusal in this file.
                player.Click("EnhancePage(Clone)/IntensifyButton");
                player.Frames(5);
                Assert.Contains("金币不足！", player.Show());
                // Every worn piece's EnhanceLevel is raised to 10 on the client only. The next tap
                // then meets the level cap check instead of the gold check.
                foreach (DictionaryEntry entry in (IDictionary)player.Get(ClientPlayer(player), "PlayerEquipments"))
                    player.Set(entry.Value, "EnhanceLevel", (byte)10);
                Assert.Contains("强化已达上限！", player.TipAfterClick("EnhancePage(Clone)/IntensifyButton"));
            }
        }

        [Fact]
        public void AutoDressWearsTheBagsEquipmentForTheEmptyParts()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            // no online fight's loot (a 布鞋 would be a fourth piece) reaches the bag meanwhile
            using (_game.Draws(true))
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("AutoDressButton"));
                // The preview names how many pieces will be changed. It is checked before
                // confirming, while the dialog is still open.
                Assert.Contains("本次换装3件", player.Lines("UI_AutoDress/DressTip1").Single());
                Assert.Contains("icon_equip002", player.Lines("UI_AutoDress/ScrollView/Grid/Item0/DesIcon").Single());

                player.Act(p => p.Click("UI_AutoDress/BtnDress"));

                Assert.Empty(player.Lines("UI_AutoDress"));
                Assert.Equal("equip002", ClientWorn(player, PlayerEquipmentPart.Armor));
                Assert.Equal("equip005", ClientWorn(player, PlayerEquipmentPart.Neck));
                var worn = ServerPlayer(name).Entity.PlayerEquipments;
                // The server now wears four templates, sorted for the comparison: the starting
                // equip001 weapon plus the three pieces dressed from the bag.
                Assert.Equal(new[] { "equip001", "equip002", "equip003", "equip005" }, worn.Values.Select(e => e.TemplateId).OrderBy(id => id));
            }
        }

        [Fact]
        public void LearningAPlayerSkillPaysItsCostAndShowsItAtLevelOne()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("PlayerSkillButton"));
                Assert.Contains("\"1000\"", player.Lines("PlayerSkillEntry(Clone)#1/LblCost").Single());
                // The second skill entry is locked until level 5, and its lock label says so.
                Assert.Contains("\"5级解锁\"", player.Lines("PlayerSkillEntry(Clone)#2/LblLock").Single());
                player.Set(ClientPlayer(player), "GameMoney", 0UL);
                player.Act(p => p.Click("PlayerSkillEntry(Clone)#1/BtnLearn"));
                // With zero gold the client offers to buy gold in a message box. Cancelling it
                // leaves the skill unlearned.
                Assert.Contains("\"金币不足，是否前往购买金币？\"", player.Lines("MessageBox/Message").Single());
                player.Act(p => p.Click("MessageBox/BtnCancel"));
                // Restores gold on the client only. The server's 99000 at the end shows that the
                // server kept its own balance and charged 1000 from it.
                player.Set(ClientPlayer(player), "GameMoney", 100000UL);

                player.Act(p => p.Click("PlayerSkillEntry(Clone)#1/BtnLearn"));

                Assert.Contains("\"训练师之怒 LV.1\"", player.Lines("PlayerSkillEntry(Clone)#1/LblName").Single());
                // Worked numbers: 100000 less the 1000 learning cost leaves 99000 on the client,
                // and the server reports the same.
                Assert.Equal(99000UL, (ulong)player.Get(ClientPlayer(player), "GameMoney"));
                Assert.Equal(1, ServerPlayer(name).Entity.PlayerSkills["skill101"]);
                Assert.Equal(99000UL, ServerPlayer(name).Entity.GameMoney);
            }
        }

        [Fact]
        public void APlayerSkillLevelsUpByOneOnATapAndByHalfSecondsWhileHeldButNotBeyondThePlayersLevel()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                // The assignment lambda yields the int it assigns, which serves as WithWorld's
                // return value.
                _game.Server.WithWorld(world => world.FindPlayerByName(GamePath, name).Entity.Level = 5);
                // The client's Level field is a byte, so the value is set as one to match the
                // field's type.
                player.Set(ClientPlayer(player), "Level", (byte)5);
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("PlayerSkillButton"));
                player.Act(p => p.Click("PlayerSkillEntry(Clone)#1/BtnLearn"));
                const string entry = "PlayerSkillEntry(Clone)#1/";

                // A single tap adds exactly one level, taking the skill from 1 to 2.
                player.Act(p => p.Click(entry + "BtnLevelup"));
                Assert.Contains("\"训练师之怒 LV.2\"", player.Lines(entry + "LblName").Single());
                // Held for 1.2 seconds, the button adds one level per half second, so LV.2 becomes
                // LV.4.
                player.Act(p => p.Hold(entry + "BtnLevelup", 1.2f));
                Assert.Contains("\"训练师之怒 LV.4\"", player.Lines(entry + "LblName").Single());
                // held on, it stops at the player's level
                player.Act(p => p.Hold(entry + "BtnLevelup", 3f));
                // After three more seconds held, the skill stops at LV.5, the player's level.
                Assert.Contains("\"训练师之怒 LV.5\"", player.Lines(entry + "LblName").Single());
                // The lock label now names level 6 as the next requirement.
                Assert.Contains("\"6级解锁\"", player.Lines(entry + "LblLock").Single());
                // Worked numbers: 99000 after learning, less 100, 200, 300 and 400 for the
                // level-ups 1→2, 2→3, 3→4 and 4→5, leaves 98000. The cost rises by 100 per level.
                Assert.Equal(99000UL - 100 - 200 - 300 - 400, (ulong)player.Get(ClientPlayer(player), "GameMoney"));
                // The server stores the skill's level under its id, skill101, and agrees with the
                // client's LV.5.
                Assert.Equal(5, ServerPlayer(name).Entity.PlayerSkills["skill101"]);
            }
        }

        [Fact]
        public void SmeltingFusesTheBagsEquipmentIntoFusionPointsAndAnEmptyChoiceIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonSmelt"));
                // A new player opens the smelting page with no fusion points.
                Assert.Contains("\"当前熔炼值：0\"", player.Lines("FusionPage(Clone)/EquipFusion/CurrentFusionValueLabel").Single());
                // tapping a chosen cell takes out its own item
                player.Act(p => p.Click("ChooseItemList/Item3"));
                // The emptied cell renders an empty label, while the untouched first cell still
                // shows its LV1 piece.
                Assert.Contains("label \"\"", player.Lines("ChooseItemList/Item3/LVLabel").Single());
                Assert.Contains("\"LV1\"", player.Lines("ChooseItemList/Item0/LVLabel").Single());
                // Closing and reopening the page refills the cells from the bag, undoing the cell
                // emptied above.
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/CloseButton"));
                player.Act(p => p.Click("ButtonSmelt"));

                // the first cell emptied, then filled again from the chooser
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/ChooseItemList/Item0"));
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/ChooseItemList/Item0"));
                // Only one LV1 name line appears in the chooser, because the piece taken out of
                // the cell is the only one offered again.
                Assert.Single(player.Lines("SelectForEquipExtPage(Clone)/uiwc/Item").Where(l => l.Contains("/Name ") && l.Contains("LV1")));
                player.Act(p => p.Click("SelectForEquipExtPage(Clone)/uiwc/Item0"));

                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/FusionButton"));

                Assert.Contains("\"当前熔炼值：40\"", player.Lines("FusionPage(Clone)/EquipFusion/CurrentFusionValueLabel").Single());
                var entity = ServerPlayer(name).Entity;
                // Every piece in the bag was consumed, so the server's bag is empty and its
                // FusionPoint holds 40.
                Assert.Empty(entity.PlayerEquipmentInventory.Equipments);
                Assert.Equal(40u, entity.PlayerEquipmentInventory.FusionPoint);

                // The bag is now empty, so no cell is filled and the press is refused with a tip.
                player.Click("FusionPage(Clone)/EquipFusion/FusionButton");
                player.Frames(5);
                Assert.Contains("请添加物品后熔炼！", player.Show());
            }
        }

        [Fact]
        public void RefreshingThePlateRerollsTheUnlockedAttributeAndLockingEveryOneIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            // the new weapon's one attribute drawn from its template's rows: the last (速度, not the first, 生命) at its upper limit
            using (_game.Draws(true))
            using (var player = EnterAndOpenSlot(name, 9))
            {
                player.Act(p => p.Click("DetailPage(Clone)/BtnRefreshGameObject"));
                // The weapon carries exactly one random attribute, and its key is Speed.
                Assert.Equal(new[] { FightAttributeTypes.Speed }, ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].RandomAttributes.Keys);
                Assert.Contains("速度加成 +4", player.Lines("RefreshPage(Clone)/grdPlayerEquipmentAttribute/Entry0/lblProperty").Single());

                // The false draws cover only the refresh click. The rerolled value, 1, is asserted
                // on both the plate and the server.
                using (_game.Draws(false))
                    player.Act(p => p.Click("RefreshPage(Clone)/btnRefresh"));

                Assert.Contains("速度加成 +1", player.Lines("RefreshPage(Clone)/grdPlayerEquipmentAttribute/Entry0/lblProperty").Single());
                // The refresh costs gold. The client and the server both show 99995 after it.
                Assert.Equal(99995UL, (ulong)player.Get(ClientPlayer(player), "GameMoney"));
                Assert.Equal(99995UL, ServerPlayer(name).Entity.GameMoney);
                Assert.Equal(1, ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].RandomAttributes[FightAttributeTypes.Speed].BaseAttributeValue);

                // Ticking the only attribute's lock box locks every attribute, so a further
                // refresh is refused.
                player.Act(p => p.Click("RefreshPage(Clone)/grdPlayerEquipmentAttribute/Entry0/chkSelect"));
                player.Click("RefreshPage(Clone)/btnRefresh");
                player.Frames(5);
                Assert.Contains("不能锁定全部属性", player.Show());
            }
        }

        [Fact]
        public void ForgeShowsTheEquipmentToForgeRefreshesItAndForgesItForFusionPoints()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (_game.Draws(false))
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonShop"));
                // Buys shop item 5 and then fuses at once. Per the NeedFusionPoint label, this
                // gives the player the 50 fusion points the first forge needs.
                player.Act(p => p.Click("Item5/BtnBuy"));
                player.Act(p => p.Click("UI_Shop/BtnExit"));
                player.Act(p => p.Click("ButtonSmelt"));
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/FusionButton"));
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/ForgeButton"));
                Assert.Contains("\"LV1 木剑\"", player.Lines("FusionPage(Clone)/Forge/EquipName").Single());
                // The forge label shows the 50 fusion points now held. The forge button below
                // spends them all.
                Assert.Contains("(当前拥有：50)", player.Lines("FusionPage(Clone)/Forge/NeedFusionPoint").Single());
                Assert.Contains("物攻 +10", player.Lines("FusionPage(Clone)/Forge/AttributeTable/FixedAttribute").Single());
                // drawn first: its first row (a 木剑 drawn last carries 速度: the plate refresh's test)
                Assert.Contains("生命 +10", player.Lines("FusionPage(Clone)/Forge/AttributeTable/ChangeAttribute").Single());

                // the next one's random attribute drawn: its last row at its upper limit
                using (_game.Draws(true))
                    player.Act(p => p.Click("FusionPage(Clone)/Forge/RefreshButton"));
                Assert.Contains("\"LV1 布衣\"", player.Lines("FusionPage(Clone)/Forge/EquipName").Single());
                Assert.Contains("速度 +4", player.Lines("FusionPage(Clone)/Forge/AttributeTable/ChangeAttribute").Single());
                // One of the free refreshes is used, so the counter reads 4.
                Assert.Contains("今日免费刷新次数：4", player.Lines("FusionPage(Clone)/Forge/FreeRefreshCount").Single());
                // The preview's fight point line is kept so that it can be compared with the
                // forged piece's BaseFightPoint on the server.
                var preview = player.Lines("FusionPage(Clone)/Forge/AttributeTable/FightPoint").Single();

                player.Act(p => p.Click("FusionPage(Clone)/Forge/ForgeButton"));
                Assert.Contains("\"LV1 布帽\"", player.Lines("FusionPage(Clone)/Forge/EquipName").Single());
                // Forging spent all 50 points. The page moves on to the next offered piece, a
                // cloth hat.
                Assert.Contains("(当前拥有：0)", player.Lines("FusionPage(Clone)/Forge/NeedFusionPoint").Single());
                var bag = ServerPlayer(name).Entity.PlayerEquipmentInventory;
                // The earlier fusion emptied the bag, so the forged armour piece, equip002, is the
                // only piece in it.
                Assert.Equal(new[] { "equip002" }, bag.Equipments.Values.Select(e => e.TemplateId));
                Assert.Equal(0u, bag.FusionPoint);
                // the forged one's base fight point is the one its preview showed (the shared rules' own)
                Assert.Contains("基础战斗力 " + bag.Equipments.Values.Single().BaseFightPoint + "[", preview);
                // The forged piece keeps the Speed value of 4 that the refresh drew, so the server
                // built what the preview showed.
                Assert.Equal(4, bag.Equipments.Values.Single().RandomAttributes[FightAttributeTypes.Speed].BaseAttributeValue);

                player.Click("FusionPage(Clone)/Forge/ForgeButton");
                player.Frames(5);
                // The points are now 0, so a second forge is refused.
                Assert.Contains("熔炼值不足！", player.Show());

                // the free refreshes used, without the diamonds: the recharge screen
                for (var i = 0; i < 4; i++)
                    player.Act(p => p.Click("FusionPage(Clone)/Forge/RefreshButton"));
                player.Set(ClientPlayer(player), "RealMoney", 0u);
                player.Act(p => p.Click("FusionPage(Clone)/Forge/RefreshButton"));
                Assert.Contains("免费刷新次数用尽", player.Lines("MessageBox/Message").Single());
                // Confirming the paid refresh without diamonds shows a tip and opens the recharge
                // screen, whose button is then found.
                Assert.Contains("钻石不足", player.TipAfterClick("MessageBox/BtnOK"));
                Assert.NotEmpty(player.Lines("UI_RechargeVip/BtnRecharge"));
            }
        }

        [Fact]
        public void HonorForgeMakesTheChosenRelicForFusionAndHonorPointsAndRefusesTooFewFusionPoints()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonSmelt"));
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/HonorForgeButton"));
                Assert.Contains("\"LV10 精钢剑\"", player.Lines("HonorForgeItem(Clone)#1/EquipName").Single());
                player.Act(p => p.Click("HonorForgeItem(Clone)#1/ForgeButton"));
                // The forge asks for confirmation first. The refusal tip appears only after OK.
                player.Click("MessageBox/BtnOK");
                player.Frames(5);
                Assert.Contains("熔炼值不足！", player.Show());

                // 100 fusion points, as smelting ten equipments would give
                _game.Server.WithWorld(world => world.FindPlayerByName(GamePath, name).Entity.PlayerEquipmentInventory.FusionPoint = 100);
                // The client's copy lives on its PlayerEquipmentInventory object, so the field is
                // set there to match the server's 100.
                player.Set(player.Get(ClientPlayer(player), "PlayerEquipmentInventory"), "FusionPoint", 100u);
                player.Act(p => p.Click("HonorForgeItem(Clone)#1/ForgeButton"));
                player.Act(p => p.Click("MessageBox/BtnOK"));

                Assert.Contains("\"LV10 精钢剑\"", player.Lines("FusionPage(Clone)/HonorForgeDetail/DetailEquipName").Single());
                var entity = ServerPlayer(name).Entity;
                // Worked numbers: forging took all 100 fusion points and put equip011 into the
                // bag.
                Assert.Equal(0u, entity.PlayerEquipmentInventory.FusionPoint);
                Assert.Contains(entity.PlayerEquipmentInventory.Equipments.Values, e => e.TemplateId == "equip011");
                // The server records 100 honor at the player's arena place.
                Assert.Equal(100u, _game.Server.WithWorld(world => world.ArenaPlaceOf(world.FindPlayerByName(GamePath, name)).Arena.Honor));

                // from level 31 the list holds 传说之剑 (relic001,relic002): two relics at its row's double rate (met), else one
                player.Act(p => p.Click("FusionPage(Clone)/HonorForgeDetail/DetailCloseButton"));
                player.Act(p => p.Click("FusionPage(Clone)/HonorForge/CloseHonorForgeButton"));
                player.Set(ClientPlayer(player), "Level", (byte)31);
                // The live server entity fetched above is changed directly, matching the client's
                // level 31, so the third honor item becomes available.
                entity.Level = 31;
                // 800 fusion and 4000 honor are enough for the two forges of item 3 that the loop
                // below makes.
                GivePoints(player, name, 800, 4000);
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/HonorForgeButton"));
                // Each pass forges one equip013. The false draw gives the double relic result,
                // with two RelicAttributes and the skill critical line. The true draw gives only
                // one.
                foreach (var last in new[] { false, true })
                    using (_game.Draws(last))
                    {
                        player.Act(p => p.Click("HonorForgeItem(Clone)#3/ForgeButton"));
                        player.Act(p => p.Click("MessageBox/BtnOK"));
                        var relics = player.Lines("HonorForgeDetail/DetailAttributeTable/DetailArtifactAttribute").Single();
                        Assert.Equal(!last, relics.Contains("技能暴击率提升"));
                        Assert.Contains("战斗经验提升", relics);
                        // Last picks the piece this pass just forged, because each pass adds
                        // another equip013 to the bag.
                        Assert.Equal(last ? 1 : 2, entity.PlayerEquipmentInventory.Equipments.Values.Last(e => e.TemplateId == "equip013").RelicAttributes.Count);
                        player.Act(p => p.Click("FusionPage(Clone)/HonorForgeDetail/DetailCloseButton"));
                    }
            }
        }

        /// <summary>Gives the new player FUSION fusion points and HONOR arena honor (client and server), as smelting and the arena would.</summary>
        private void GivePoints(GamePlayer player, string name, uint fusion, uint honor)
        {
            _game.Server.WithWorld(world =>
            {
                var state = world.FindPlayerByName(GamePath, name);
                state.Entity.PlayerEquipmentInventory.FusionPoint = fusion;
                world.ArenaPlaceOf(state).Arena.Honor = honor;
                return state;
            });
            player.Set(player.Get(ClientPlayer(player), "PlayerEquipmentInventory"), "FusionPoint", fusion);
        }

        /// <summary>Honor forges FORGES relics (for the points it gives first), then opens the bag's first equipment's detail.</summary>
        private void ForgeRelicsAndOpenTheFirst(GamePlayer player, string name, int forges)
        {
            GivePoints(player, name, (uint)(100 * forges), 1000);
            player.Act(p => p.Click("ButtonSmelt"));
            player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/HonorForgeButton"));
            // Each forge confirms in the message box and closes the detail page, which leaves the
            // honor forge list open for the next forge.
            for (var i = 0; i < forges; i++)
            {
                player.Act(p => p.Click("HonorForgeItem(Clone)#1/ForgeButton"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                player.Act(p => p.Click("FusionPage(Clone)/HonorForgeDetail/DetailCloseButton"));
            }
            player.Act(p => p.Click("FusionPage(Clone)/HonorForge/CloseHonorForgeButton"));
            player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/CloseButton"));
            player.Act(p => p.Click("ButtonBag"));
            // With the starting pieces fused away, the first cell of the bag list is taken to be a
            // forged relic, so its detail page opens.
            player.Act(p => p.Click("WcieItemList/Item0"));
        }

        [Fact]
        public void ARelicEatsAnotherRelicOfTheBagForRelicExpAndAnEmptyChoiceIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                ForgeRelicsAndOpenTheFirst(player, name, 2);
                player.Act(p => p.Click("DetailPage(Clone)/BtnEatGameObject"));
                // No relic is chosen yet, so the eat is refused with a tip.
                player.Click("DivineLevelUpPage(Clone)/BtnEat");
                player.Frames(5);
                Assert.Contains("请选择被吞噬神器!", player.Show());

                // an empty cell opens the chooser of the other relics: its close comes back, a relic chosen fills the cell, a tap empties it
                player.Act(p => p.Click("DivineLevelUpPage(Clone)/Item1"));
                // The chooser lists the other relic as a 1-star relic. Its close button returns to
                // the eat page without choosing.
                Assert.Contains("\"1星神器\\n", player.Lines("SelectForEquipExtPage(Clone)/uiwc/Item0/RelicInfo").Single());
                player.Act(p => p.Click("SelectForEquipExtPage(Clone)/BtnClose"));
                player.Act(p => p.Click("DivineLevelUpPage(Clone)/Item1"));
                player.Act(p => p.Click("SelectForEquipExtPage(Clone)/uiwc/Item0"));
                Assert.Contains("texture icon_equip011", player.Lines("DivineLevelUpPage(Clone)/Item1/Icon  ").Single());
                // Choosing a relic sets the cost to 1000 gold. Tapping the filled cell empties it
                // again, and the cost drops back to 0.
                Assert.Contains("\"金币1000 ", player.Lines("DivineLevelUpPage(Clone)/CostUILabel").Single());
                player.Act(p => p.Click("DivineLevelUpPage(Clone)/Item1"));
                Assert.Contains("\"金币0 ", player.Lines("DivineLevelUpPage(Clone)/CostUILabel").Single());

                // The filter button fills the cell again before the eat that is checked.
                player.Act(p => p.Click("DivineLevelUpPage(Clone)/BtnFilter"));
                player.Act(p => p.Click("DivineLevelUpPage(Clone)/BtnEat"));

                // One relic eaten gives 1 of the 4 exp the level needs, and gold falls from 100000
                // by the 1000 shown.
                Assert.Contains("\"经验： 1/4\"", player.Lines("DivineLevelUpPage(Clone)/ExpUILabel").Single());
                Assert.Equal(99000UL, (ulong)player.Get(ClientPlayer(player), "GameMoney"));
                var entity = ServerPlayer(name).Entity;
                // Only one equip011 remains on the server, because the eaten relic is gone.
                var relic = Assert.Single(entity.PlayerEquipmentInventory.Equipments.Values, e => e.TemplateId == "equip011");
                Assert.Equal(new[] { 1u, 1u }, new uint[] { relic.RelicExp, relic.RelicAttributes.Values.Single().Level });
                Assert.Equal(99000UL, entity.GameMoney);
            }
        }

        [Fact]
        public void ARelicInheritsItsAttributeToTheChosenEquipmentOfItsPartForGold()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                ForgeRelicsAndOpenTheFirst(player, name, 1);
                player.Act(p => p.Click("DetailPage(Clone)/BtnInheritGameObject"));
                // Opening the inherit page must not log an exception on the client. The detail
                // page must also be closed, as checked below.
                Assert.DoesNotContain(player.Errors, line => line.Type == "Exception");
                Assert.Contains("\"LV10\"", player.Lines("DivineInheritPage(Clone)/ItemSrcLevelUILabel").Single());
                Assert.Empty(player.Lines("DetailPage(Clone)"));
                player.Click("DivineInheritPage(Clone)/BtnInherit");
                player.Frames(5);
                // No target is chosen, so the inherit is refused with a tip.
                Assert.Contains("请选择神器传承对象!", player.Show());

                player.Act(p => p.Click("DivineInheritPage(Clone)/ItemDes"));
                Assert.Contains("\"LV1 木剑 +0\"", player.Lines("SelectForEquipExtPage(Clone)/uiwc/Item0/Name").Single());
                player.Act(p => p.Click("SelectForEquipExtPage(Clone)/uiwc/Item0"));
                player.Act(p => p.Click("DivineInheritPage(Clone)/BtnInherit"));

                var entity = ServerPlayer(name).Entity;
                // Worn and bag pieces are searched together, because the target weapon is worn
                // while the relic sits in the bag.
                var all = entity.PlayerEquipmentInventory.Equipments.Values.Concat(entity.PlayerEquipments.Values).ToList();
                Assert.Single(all, e => e.TemplateId == "equip001" && e.RelicAttributes.Count == 1);
                // The relic gives up its attribute: its RelicAttributes are empty after the
                // inherit.
                Assert.Empty(all.Single(e => e.TemplateId == "equip011").RelicAttributes);
                Assert.Equal(99000UL, (ulong)player.Get(ClientPlayer(player), "GameMoney"));
                Assert.Equal(99000UL, entity.GameMoney);
            }
        }

        private static int ClientItemCount(GamePlayer player, string itemId)
        {
            // The client's GetItemCount result comes back as a boxed object, so it is converted
            // rather than cast.
            return Convert.ToInt32(player.Invoke(player.Get(ClientPlayer(player), "ItemInventory"), "GetItemCount", itemId));
        }

        /// <summary>The worn weapon's jewel page, its first hole drilled (confirming the 20 gold).</summary>
        private static GamePlayer EnterAndDrillTheWeapon(string name)
        {
            var player = EnterAndOpenSlot(name, 9);
            player.Act(p => p.Click("DetailPage(Clone)/BtnJewelInlayGameObject"));
            player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
            player.Act(p => p.Click("MessageBox/BtnOK"));
            return player;
        }

        [Fact]
        public void DrillingOpensTheWeaponsHolesForGoldAndThenForAHammer()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndDrillTheWeapon(name))
            {
                // Worked numbers: 99980 is 100000 less the 20 gold of the first hole. The second
                // hole below spends no gold.
                Assert.Equal(99980UL, (ulong)player.Get(ClientPlayer(player), "GameMoney"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel1"));
                Assert.Contains("确认使用[ff0000]铜钻头[-]打孔？", player.Lines("MessageBox/Message").Single());
                player.Act(p => p.Click("MessageBox/BtnOK"));

                Assert.Contains("\"\"", player.Lines("JewelInlayPage(Clone)/grdJewels/Jewel1/lblName").Single());
                Assert.Contains("\"点击钻孔\"", player.Lines("JewelInlayPage(Clone)/grdJewels/Jewel2/lblName").Single());
                // The team screen's slot 9 now shows the second hole as an open, empty socket.
                Assert.Contains("sprite Icon_DMBlackBg", player.Lines("UI_EquipTeam/Equipments/Item9/Diamond/Diamond1").Single());
                Assert.Equal(4, ClientItemCount(player, "item0157"));
                Assert.Equal(4, ServerPlayer(name).Entity.ItemInventory.GetItemCount("item0157"));
                Assert.Equal(99980UL, ServerPlayer(name).Entity.GameMoney);
                var jewels = ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].JewelList;
                // Holes are sorted by Position: the first two are open and the last two are still
                // closed.
                Assert.Equal(new[] { true, true, false, false }, jewels.Values.OrderBy(j => j.Position).Select(j => j.IsOpened));
            }
        }

        [Fact]
        public void ReplacingTheWeaponWithItsJewelDrillsTheNewOneForGoldAndMovesTheJewel()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndDrillTheWeapon(name))
            {
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/wcieContent/Item1"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/btnExit"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnReplaceGameObject"));
                player.Act(p => p.Click("SelectForEquipPage(Clone)/uiwc/Item0"));
                // Choosing the new weapon raises the jewel transfer prompt before the swap goes
                // through.
                Assert.Contains("宝石传承", player.Show());
                player.Act(p => p.Click("MessageBox/BtnOK"));

                // Worked numbers: 99980 less 20 for the new weapon's first hole leaves 99960, and
                // the server agrees.
                Assert.Equal(99960UL, (ulong)player.Get(ClientPlayer(player), "GameMoney"));
                var entity = ServerPlayer(name).Entity;
                Assert.Equal(99960UL, entity.GameMoney);
                var worn = entity.PlayerEquipments[PlayerEquipmentPart.Weapon].JewelList;
                // Only the first hole of the new weapon was drilled, and only for the moved jewel.
                Assert.Equal(new[] { true, false, false, false }, worn.Values.OrderBy(j => j.Position).Select(j => j.IsOpened));
                Assert.Equal("item0060", worn[0].JewelItemId);
                Assert.Contains("sprite Icon_DMRed", player.Lines("UI_EquipTeam/Equipments/Item9/Diamond/Diamond0").Single());
                // The old weapon, now in the bag, keeps its hole but no longer holds the jewel.
                Assert.Empty(entity.PlayerEquipmentInventory.Equipments.Values.Single(e => e.TemplateId == "equip001").JewelList[0].JewelItemId);
            }
        }

        [Fact]
        public void InlayingSetsTheJewelInTheHoleAndASecondOfItsTypeIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndDrillTheWeapon(name))
            {
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
                // The jewel list's second entry is the level-1 ruby that the test inlays.
                Assert.Contains("\"红宝石(1级)\"", player.Lines("JewelInlayPage(Clone)/wcieContent/Item1/lblName").Single());
                player.Act(p => p.Click("JewelInlayPage(Clone)/wcieContent/Item1"));

                Assert.Contains("红宝石(1级)\\n[ff0000]物攻 +20", player.Lines("JewelInlayPage(Clone)/grdJewels/Jewel0/lblName").Single());
                // Inlaying takes one item0060 from the client's items, leaving 4.
                Assert.Equal(4, ClientItemCount(player, "item0060"));
                Assert.Equal("item0060", ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].JewelList[0].JewelItemId);

                // Drills the second hole, then offers the first list entry for it. That entry is
                // refused as a second jewel of a type already inlaid.
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel1"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel1"));
                player.Click("JewelInlayPage(Clone)/wcieContent/Item0");
                player.Frames(5);
                Assert.Contains("已镶嵌同类宝石", player.Show());
            }
        }

        [Fact]
        public void TheInlaidJewelLeavesTheBagAndTheFightPointItGivesIsKeptAtTheNextLogin()
        {
            string kept = null;
            // The first session inlays a ruby and records the Kept snapshot. The second login must
            // produce the identical snapshot.
            _game.PlayTwice(player =>
            {
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("Equipments/Item9/ItemBg"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnJewelInlayGameObject"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/wcieContent/Item1"));
                kept = player.Kept();
                // The snapshot's item count shows the inlaid ruby left the bag: 4 remain.
                Assert.Contains(" item0060:4 ", kept);
            }, player => Assert.Equal(kept, player.Kept()));
        }

        [Fact]
        public void DiggingOutPutsTheInlaidJewelsBackInTheBagAndNothingToDigOutIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndDrillTheWeapon(name))
            {
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/wcieContent/Item1"));

                // The unload button digs out the jewel of the chosen hole and returns it to the
                // bag, making the count 5 again on both sides.
                player.Act(p => p.Click("JewelInlayPage(Clone)/btnUnload"));

                Assert.Contains("\"\"", player.Lines("JewelInlayPage(Clone)/grdJewels/Jewel0/lblName").Single());
                Assert.Equal(5, ClientItemCount(player, "item0060"));
                Assert.Equal(5, ServerPlayer(name).Entity.ItemInventory.GetItemCount("item0060"));
                // The emptied hole stores an empty string as its jewel id, not null.
                Assert.Equal(string.Empty, ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].JewelList[0].JewelItemId);
                player.Click("JewelInlayPage(Clone)/btnUnload");
                player.Frames(5);
                // No hole with a jewel is chosen, so the second unload is refused.
                Assert.Contains("JewelNotSelect", player.Show());
            }
        }

        [Fact]
        public void LevellingUpAnInlaidJewelTurnsItIntoTheNextLevelUntilTheTopLevelIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            // The outer false draws make level-ups succeed. Only the first level-up click is
            // overridden with true draws.
            using (_game.Draws(false))
            using (var player = EnterAndDrillTheWeapon(name))
            {
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/wcieContent/Item1"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/btnExit"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnJewelUpGameObject"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0/BtnLevelup"));
                // The level-up costs 1000 gold and shows the 99980 held after drilling.
                Assert.Contains("金币：1000（当前拥有：99980）", player.Lines("JewelLevelUpPage(Clone)/lblCost").Single());

                // a draw above the 50% rate fails and adds the luck point; one below it succeeds
                using (_game.Draws(true))
                    player.Act(p => p.Click("JewelLevelUpPage(Clone)/btnLevelup"));
                Assert.Contains("\"红宝石(1级)\"", player.Lines("JewelLevelUpPage(Clone)/PlayerEquJewelData/lblName").Single());
                // The failed attempt leaves the jewel at level 1 and stores 10 luck points on the
                // server.
                Assert.Equal(10u, ServerPlayer(name).Entity.ItemInventory.LevelUpJewelLuckPoint);
                player.Act(p => p.Click("JewelLevelUpPage(Clone)/btnLevelup"));
                // the tip shows what the level added (attack 20 -> 50), not the new level's whole value
                Assert.Contains("物攻+30", string.Join("\n", player.ShownMeanwhile));

                Assert.Contains("\"红宝石(2级)\"", player.Lines("JewelLevelUpPage(Clone)/PlayerEquJewelData/lblName").Single());
                Assert.Equal(14, ClientItemCount(player, "item0063"));
                Assert.Equal(14, ServerPlayer(name).Entity.ItemInventory.GetItemCount("item0063"));
                // The success consumed the luck points, so they are back to 0, and the hole now
                // holds item0061.
                Assert.Equal(0u, ServerPlayer(name).Entity.ItemInventory.LevelUpJewelLuckPoint);
                Assert.Equal("item0061", ServerPlayer(name).Entity.PlayerEquipments[PlayerEquipmentPart.Weapon].JewelList[0].JewelItemId);
                // One more level-up succeeds. After it, a further one is refused as the top level.
                player.Act(p => p.Click("JewelLevelUpPage(Clone)/btnLevelup"));
                player.Click("JewelLevelUpPage(Clone)/btnLevelup");
                player.Frames(5);
                Assert.Contains("宝石已达最高等级", player.Show());
            }
        }

        private static GamePlayer EnterAndOpenTheBagsJewel(string name, string jewelName)
        {
            var player = AccountAndPlayerTests.EnterWithNewPlayer(name);
            player.Act(p => p.Click("ButtonBag"));
            player.Act(p => p.Click("TglGoods"));
            var line = player.Lines("WcieItemList/").Single(l => l.Contains("/lblName") && l.Contains("\"" + jewelName + "\""));
            // The cell name is the path part after WcieItemList/. For example, a line containing
            // "WcieItemList/Item3/lblName ..." splits to Item3.
            var cell = line.Substring(line.IndexOf("WcieItemList/", StringComparison.Ordinal)).Split('/')[1];
            player.Act(p => p.Click("WcieItemList/" + cell));
            return player;
        }

        [Fact]
        public void LevellingUpAJewelOfTheBagMakesOneOfTheNextLevelUntilNoneIsLeft()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (_game.Draws(false))
            using (var player = EnterAndOpenTheBagsJewel(name, "红宝石(2级)"))
            {
                player.Act(p => p.Click("UI_BackpackGoodsDetails/BtnLevelup"));
                Assert.Contains("\"红宝石(2级)\"", player.Lines("JewelLevelUpPage(Clone)/PlayerEquJewelData/lblName").Single());

                // the luck point at its top: sure, whatever the draw
                var inventory = ServerPlayer(name).Entity.ItemInventory;
                // The change runs inside WithWorld because it writes the server's inventory while
                // the server is running.
                _game.Server.WithWorld(world => inventory.LevelUpJewelLuckPoint = 100);
                using (_game.Draws(true))
                    player.Act(p => p.Click("JewelLevelUpPage(Clone)/btnLevelup"));

                // Worked numbers: one item0061 became an item0062, leaving 1 of each. The item0063
                // count stays at 14 on both sides.
                Assert.Equal(1, ClientItemCount(player, "item0061"));
                Assert.Equal(1, ClientItemCount(player, "item0062"));
                Assert.Equal(14, ClientItemCount(player, "item0063"));
                // The method group GetItemCount is applied to each id in turn on the server's
                // inventory.
                Assert.Equal(new[] { 1, 1, 14 }, new[] { "item0061", "item0062", "item0063" }.Select(ServerPlayer(name).Entity.ItemInventory.GetItemCount));
                player.Act(p => p.Click("JewelLevelUpPage(Clone)/btnLevelup"));
                player.Click("JewelLevelUpPage(Clone)/btnLevelup");
                player.Frames(5);
                Assert.Contains("无法升级", player.Show());
                // The second level-up turned the last item0061 into an item0062, making 2. The
                // third was refused, so the count did not change.
                Assert.Equal(2, ClientItemCount(player, "item0062"));
            }
        }

        [Fact]
        public void DisassemblingAJewelGivesItsFragmentsAndALevelOneJewelIsRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            // A level-1 ruby cannot be split. The detail page is closed, and a level-2 ruby is
            // then found and split instead.
            using (var player = EnterAndOpenTheBagsJewel(name, "红宝石(1级)"))
            {
                player.Click("UI_BackpackGoodsDetails/BtnSplit");
                player.Frames(5);
                Assert.Contains("该宝石不能分解", player.Show());
                player.Act(p => p.Click("UI_BackpackGoodsDetails/BtnExitDetails"));
                var line = player.Lines("WcieItemList/").Single(l => l.Contains("/lblName") && l.Contains("\"红宝石(2级)\""));
                player.Act(p => p.Click("WcieItemList/" + line.Substring(line.IndexOf("WcieItemList/", StringComparison.Ordinal)).Split('/')[1]));

                player.Act(p => p.Click("UI_BackpackGoodsDetails/BtnSplit"));

                Assert.Equal(1, ClientItemCount(player, "item0061"));
                // Splitting the level-2 ruby leaves one item0061 and raises the item0063 count to
                // 24 on both sides.
                Assert.Equal(24, ClientItemCount(player, "item0063"));
                Assert.Equal(24, ServerPlayer(name).Entity.ItemInventory.GetItemCount("item0063"));
            }
        }

        [Fact]
        public void ExpandingTheEquipmentBagPaysDiamondsForTenCellsAndTooFewDiamondsAreRefused()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonBag"));
                player.Act(p => p.Click("UI_Backpack/BtnEnlarge"));
                // The prompt asks for 50 diamonds to raise the bag to 60 cells.
                Assert.Contains("是否花费50钻石将背包容量扩展至60？", player.Lines("MessageBox/Message").Single());

                player.Act(p => p.Click("MessageBox/BtnOK"));

                // The capacity label shows the 4 pieces held out of 60, and the server's bag has
                // 60 cells.
                Assert.Contains("\"4/60\"", player.Lines("UI_Backpack/LblCapacity").Single());
                var entity = ServerPlayer(name).Entity;
                Assert.Equal(60, entity.PlayerEquipmentInventory.EquipmentBagCellCount);
                // 50 diamonds remain after paying. The next expansion is refused with too few
                // diamonds.
                Assert.Equal(50u, entity.RealMoney);
                player.Click("UI_Backpack/BtnEnlarge");
                player.Frames(5);
                Assert.Contains("无法扩充背包，钻石不足", player.Show());
            }
        }

        [Fact]
        public void SellingTheEnhancedWeaponWithItsJewelGivesBackItsEssenceAndItsJewel()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = EnterAndDrillTheWeapon(name))
            {
                player.Act(p => p.Click("JewelInlayPage(Clone)/grdJewels/Jewel0"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/wcieContent/Item1"));
                player.Act(p => p.Click("JewelInlayPage(Clone)/btnExit"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnEnhanceGameObject"));
                player.Act(p => p.Click("EnhancePage(Clone)/IntensifyButton"));
                player.Act(p => p.Click("EnhancePage(Clone)/CloseButton"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnUnloadGameObject"));
                // Before the sale: 29 of item0076 after the enhance, and 4 rubies after the inlay.
                Assert.Equal(new[] { 29, 4 }, new[] { ClientItemCount(player, "item0076"), ClientItemCount(player, "item0060") });

                player.Act(p => p.Click("ButtonBag"));
                player.Act(p => p.Click("BtnPatchSellEqu"));
                player.Act(p => p.Click("BpBatchSell/btnWhiteSell"));

                // The sale returns one item0076 and the inlaid ruby: 29 → 30 and 4 → 5, on the
                // client and on the server.
                Assert.Equal(new[] { 30, 5 }, new[] { ClientItemCount(player, "item0076"), ClientItemCount(player, "item0060") });
                var items = ServerPlayer(name).Entity.ItemInventory;
                Assert.Equal(new[] { 30, 5 }, new[] { items.GetItemCount("item0076"), items.GetItemCount("item0060") });
            }
        }

        [Fact]
        public void FusingAnEnhancedEquipmentGivesBackItsEssenceAndTheNextLoginKeepsIt()
        {
            string kept = null;
            // The first session enhances the bag's first piece and fuses it, and the essence comes
            // back. The second login must show the same snapshot.
            _game.PlayTwice(player =>
            {
                player.Act(p => p.Click("ButtonBag"));
                player.Act(p => p.Click("WcieItemList/Item0"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnEnhanceGameObject"));
                player.Act(p => p.Click("EnhancePage(Clone)/IntensifyButton"));
                // The enhance spent one item0076, leaving 29 in the snapshot. The fusion then
                // returns it to 30.
                Assert.Contains(" item0076:29 ", player.Kept());
                player.Act(p => p.Click("EnhancePage(Clone)/CloseButton"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnFusionGameObject"));
                player.Act(p => p.Click("FusionPage(Clone)/EquipFusion/FusionButton"));
                kept = player.Kept();
                Assert.Contains(" item0076:30 ", kept);
            }, player => Assert.Equal(kept, player.Kept()));
        }

        [Fact]
        public void TheLevelledUpWeaponAndWhatItCostAreKeptAtTheNextLogin()
        {
            string kept = null;
            // The same steps to open the weapon's enhance page run in both sessions, so they are
            // kept in one delegate.
            Action<GamePlayer> openEnhancePage = player =>
            {
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("Equipments/Item9/ItemBg"));
                player.Act(p => p.Click("DetailPage(Clone)/BtnEnhanceGameObject"));
            };
            _game.PlayTwice(player =>
            {
                openEnhancePage(player);
                player.Act(p => p.Click("EnhancePage(Clone)/IntensifyButton"));
                kept = player.Kept();
                // The snapshot records the gold after the enhance was paid. The second login must
                // match it and still show the weapon at +1.
                Assert.Contains("GameMoney=99800 ", kept);
            }, player =>
            {
                Assert.Equal(kept, player.Kept());
                openEnhancePage(player);
                Assert.Contains("\"LV1 木剑+1\"", player.Lines("EnhancePage(Clone)/EquipName").Single());
            });
        }
    }
}
