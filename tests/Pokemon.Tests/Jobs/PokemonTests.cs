/*
 * Exercises the pokemon screens end to end by clicking a running game client and checking both
 * what it draws and what the stub game server holds afterward. Every test enters with a freshly
 * named player, reads UI text through path-filtered `Lines`, and reads or edits client objects by
 * reflection through `Get`, `Set` and `Invoke`. `ServerPlayer` looks the same player up on the
 * server by name, so each step can be checked on both sides. The last test spans two logins
 * through `PlayTwice`, with a delegate that edits the player's entity.
 */
using System;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>The pokemon depot, team, evolution, training, skills and gallery, through the game.</summary>
    [Collection("game")]
    public class PokemonTests
    {
        /// <summary>
        /// Shared by every test in the "game" collection, so all of them talk to the same server;
        /// fresh player names keep their data apart.
        /// </summary>
        private readonly GameFixture _game;

        public PokemonTests(GameFixture game)
        {
            _game = game;
        }


        private Stubs.GameServer.PlayerState ServerPlayer(string name)
        {
            // Looks the player up again on each call, so a test sees the state the server holds
            // now.
            return _game.Server.WithWorld(world => world.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name));
        }

        /// <summary>Clicks and runs a few frames: what a tip box says is on the screen for two seconds only.</summary>
        private static string TipAfterClick(GamePlayer player, string path)
        {
            player.Click(path);
            player.Frames(5);
            // Read before `RunUntilStable`, because waiting until the screen settles would let the
            // tip disappear. With no tip this returns an empty string, and more than one tip line
            // throws.
            var tip = player.Lines("TipBox/Label").SingleOrDefault() ?? string.Empty;
            player.RunUntilStable();
            return tip;
        }

        /// <summary>Main menu, team, the team's first pokemon: its detail page.</summary>
        private static void OpenFirstPokemonDetail(GamePlayer player)
        {
            // Each click runs in its own `Act`, so the team screen has opened before its first
            // pokemon entry is clicked.
            player.Act(p => p.Click("ButtonTeam"));
            player.Act(p => p.Click("PokemonInfo/ItemBg"));
        }

        [Fact]
        public void TheDepotShowsThePokemonsAndExpandsTheBagForDiamondsWhileThereAreEnough()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonPet"));
                // A new player starts with three pokemons in a 50-cell bag.
                Assert.Contains("\"3/50\"", player.Lines("UI_Depot/ShowEnlarge/itemCountLabel").Single());
                Assert.Contains("\"杰尼龟\"", player.Lines("WrapContent/Item2/Name").Single());

                // The first expansion asks 50 diamonds. Accepting it takes the bag from 50 to 60
                // cells and the diamond label from 100 to 50, and the server's cell count agrees.
                player.Act(p => p.Click("btnEnlarge"));
                Assert.Contains("50钻石", player.Lines("MessageBox/Message").Single());
                player.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.Contains("\"3/60\"", player.Lines("UI_Depot/ShowEnlarge/itemCountLabel").Single());
                Assert.Contains("\"50\"", player.Lines("UI_MainMenu/DiamondUILabel").Single());
                Assert.Equal(60, ServerPlayer(name).Entity.PokemonInventoryEntity.PokemonBagCellCount);

                // The next expansion is refused with 50 diamonds left. Neither the shown count nor
                // the server's diamond balance changes.
                player.Act(p => p.Click("btnEnlarge"));
                Assert.Contains("钻石不足", TipAfterClick(player, "MessageBox/BtnOK"));
                Assert.Contains("\"3/60\"", player.Lines("UI_Depot/ShowEnlarge/itemCountLabel").Single());
                Assert.Equal(50u, ServerPlayer(name).Entity.RealMoney);
            }
        }

        [Fact]
        public void APokemonIsLockedAgainstWonderTradeAndUnlockedFromItsDetailPage()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                OpenFirstPokemonDetail(player);
                // Locking flips the button label to unlock and sets `ForbiddenWonder` on the
                // server copy of the first team pokemon.
                player.Act(p => p.Click("BtnLock"));
                Assert.Contains("\"解锁\"", player.Lines("UI_SpriteDetailInfo/Bg/BtnLock/Label").Single());
                var pokemonId = ServerPlayer(name).Entity.FightPokemons[0];
                Assert.True(ServerPlayer(name).Entity.PokemonInventoryEntity.Pokemons[pokemonId].ForbiddenWonder);

                player.Act(p => p.Click("ButtonPet"));
                // In the depot that pokemon is cell Item0, which now shows a lock mark.
                Assert.Single(player.Lines("UI_Depot/ItemListBG/ScrollView/WrapContent/Item0/Lock"));

                // Clicking the same button a second time unlocks it, and both the label and the
                // server flag go back.
                player.Act(p => p.Click("BtnLock"));
                Assert.Contains("\"锁定\"", player.Lines("UI_SpriteDetailInfo/Bg/BtnLock/Label").Single());
                Assert.False(ServerPlayer(name).Entity.PokemonInventoryEntity.Pokemons[pokemonId].ForbiddenWonder);
            }
        }

        [Fact]
        public void TheTeamAddsAPokemonOnceTheLevelOpensASlotAndChangesOne()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonTeam"));
                // At the starting level the second team slot is closed, so clicking it gives a tip
                // and opens no depot.
                Assert.Contains("等级不足，无法开启此位置", TipAfterClick(player, "Team/Item2/TeamItem"));
                Assert.Empty(player.Lines("UI_Depot"));

                player.Act(p => p.Click("UI_EquipTeam/BackButton"));
                // Only the client's level is raised here. Adding the depot's Item1 (杰尼龟, pm004) to
                // the second slot then shows its water attribute and icon, and the server team
                // grows to two.
                player.Set(player.CurrentPlayer(), "Level", (byte)10);
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("Team/Item2/TeamItem"));
                player.Act(p => p.Click("WrapContent/Item1/Texture"));
                Assert.Contains("\"水\"", player.Lines("Team/Item2/AttribName").Single());
                Assert.Contains("texture icon_pm004", player.Lines("Team/Item2/Icon").Single());
                Assert.Equal(2, ServerPlayer(name).Entity.FightPokemons.Count);

                var first = ServerPlayer(name).Entity.FightPokemons[0];
                // Changing the first slot to depot Item0 picks a different pokemon of the same
                // template pm001, so the id changes while the templates stay pm001, pm004.
                player.Act(p => p.Click("Team/Item1/TeamItem"));
                player.Act(p => p.Click("ChangeButton"));
                player.Act(p => p.Click("WrapContent/Item0/Texture"));
                var fight = ServerPlayer(name).Entity.FightPokemons;
                var inventory = ServerPlayer(name).Entity.PokemonInventoryEntity.Pokemons;
                Assert.NotEqual(first, fight[0]);
                Assert.Equal(new[] { "pm001", "pm004" }, fight.Select(id => inventory[id].TemplateId).ToArray());
                // The client's own team list must hold the same ids, in the same order, as the
                // server's.
                Assert.Equal(fight, ((System.Collections.Generic.IEnumerable<Guid>)player.Get(player.CurrentPlayer(), "FightPokemons")).ToList());

                // from the depot's 杰尼龟 (the team's second): Change replaces that slot, not the first
                var kept = fight[0];
                player.Act(p => p.Click("UI_EquipTeam/BackButton"));
                player.Act(p => p.Click("ButtonPet"));
                // Finds the depot cell by name rather than by index, and the path is taken again
                // before each use because the cell holding 杰尼龟 can move when the list refreshes.
                Func<string> squirtleCell = () =>
                {
                    var line = player.Lines("UI_Depot/ItemListBG/ScrollView/WrapContent/Item").Single(l => l.Contains("/Name ") && l.Contains("杰尼龟"));
                    // Lines look like "path/Name text", so cutting at "/Name " leaves the cell's
                    // own path.
                    return line.Substring(0, line.IndexOf("/Name ", StringComparison.Ordinal));
                };
                Assert.Contains("已上阵", player.Lines(squirtleCell() + "/Tag/Label").Single());
                player.Act(p => p.Click(squirtleCell() + "/Texture"));
                player.Act(p => p.Click("ChangeButton"));
                // Change opens a second depot over the first, addressed as "UI_Depot#2", and its
                // Item0 goes into the slot 杰尼龟 held.
                player.Act(p => p.Click("UI_Depot#2/ItemListBG/ScrollView/WrapContent/Item0/Texture"));
                var changed = ServerPlayer(name).Entity.FightPokemons;
                Assert.Equal(kept, changed[0]);
                // `inventory` was read from the server before this change and still resolves the
                // new second id to pm001.
                Assert.Equal("pm001", inventory[changed[1]].TemplateId);
                Assert.Contains("\"火\"", player.Lines("Team/Item2/AttribName").Single());
                Assert.Contains("texture icon_pm001", player.Lines("Team/Item2/Icon").Single());
                // the depot below follows the change: "已上阵" left 杰尼龟 for the new 小火龙
                Assert.DoesNotContain(player.Lines(squirtleCell() + "/Tag/Label"), l => l.Contains("已上阵"));
                // Both team members stay tagged in the depot, so exactly two cells carry the tag.
                Assert.Equal(2, player.Lines("UI_Depot/ItemListBG/ScrollView/WrapContent/Item").Count(l => l.Contains("已上阵")));
            }
        }

        [Fact]
        public void APokemonEvolvesWithTheChosenMaterialAndEatsAnExperiencePotion()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                OpenFirstPokemonDetail(player);
                // Feeding is refused while the pokemon already sits at the highest level the
                // player's level allows. The player starts with 5 potions of item0010.
                Assert.Contains("精灵已达当前最高等级", TipAfterClick(player, "BtnFeed"));
                var server = ServerPlayer(name).Entity;
                Assert.Equal(5, server.ItemInventory.GetItemCount("item0010"));
                // The level is raised on both client and server, since the server checks its own
                // copy.
                player.Set(player.CurrentPlayer(), "Level", (byte)10);
                server.Level = 10;
                player.Act(p => p.Click("BtnFeed"));
                Assert.Equal(4, server.ItemInventory.GetItemCount("item0010"));
                // One feed uses one potion, 5 to 4, on the server and on the client.
                Assert.Equal(4, player.Invoke(player.Get(player.CurrentPlayer(), "ItemInventory"), "GetItemCount", "item0010"));
                player.Act(p => p.Click("BtnFeed"));
                player.Act(p => p.Click("BtnFeed"));
                // Three feeds in all bring the first team pokemon to level 6.
                Assert.Contains("\"LV 6\"", player.Lines("UI_EquipTeam/Team/Item1/Level ").Single());
                var pokemonId = server.FightPokemons[0];

                player.Act(p => p.Click("BtnEvolve"));
                // With no material chosen, evolution is refused and the server template stays
                // pm001.
                Assert.Contains("无法进化", TipAfterClick(player, "btnEnvole"));
                Assert.Equal("pm001", server.PokemonInventoryEntity.Pokemons[pokemonId].TemplateId);

                // The first material slot is filled with depot Item0, which must show as 小火龙.
                player.Act(p => p.Click("GridEvolutionBGs/Item0"));
                player.Act(p => p.Click("WrapContent/Item0/Texture"));
                Assert.Contains("\"小火龙\"", player.Lines("GridEvolutionPokemons/Item0/Name").Single());
                player.Act(p => p.Click("btnEnvole"));

                // After evolving, the result screen, the detail page and the team page all name
                // 火恐龙 (pm002) with its big icon.
                Assert.Contains("火恐龙", player.Lines("OldPokemonInfo/LblLevelName").Single());
                Assert.Contains("\"火恐龙\"", player.Lines("UI_SpriteDetailInfo/Bg/lblName").Single());
                Assert.Contains("火恐龙", player.Lines("UI_EquipTeam/PokemonInfo/NameUILabel").Single());
                Assert.Contains("texture big_pm002", player.Lines("UI_EquipTeam/PokemonInfo/Icon").Single());
                Assert.Equal("pm002", server.PokemonInventoryEntity.Pokemons[pokemonId].TemplateId);
                // The material pokemon is used up, so three pokemons become two, and the gold
                // label reads 98000.
                Assert.Equal(2, server.PokemonInventoryEntity.Pokemons.Count);
                Assert.Contains("\"98000\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
            }
        }

        [Fact]
        public void TrainingByGameMoneyIsKeptWhenSavedAndByDiamondsAtOnceForAVip()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                OpenFirstPokemonDetail(player);
                player.Act(p => p.Click("BtnTrain"));
                var server = ServerPlayer(name).Entity;
                var pokemon = server.PokemonInventoryEntity.Pokemons[server.FightPokemons[0]];

                // Normal training is paid in gold, and the label drops to 99900. Its results stay
                // pending until Save is clicked.
                player.Act(p => p.Click("BtnNormal"));
                Assert.Single(player.Lines("NormalTrainResultButtons/BtnSave/Label"));
                Assert.Contains("\"99900\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                player.Act(p => p.Click("NormalTrainResultButtons/BtnSave"));
                var shownHp = player.Lines("UI_PokemonTrain/Bg/Item1/Label1").Single();
                // After saving, the shown HP value must equal the effort HP the server stored, and
                // the fight point label must match the server's total.
                Assert.Contains("\"" + pokemon.EffortAttributes.Hp + "\"", shownHp);
                Assert.Contains("\"" + server.TotalFightPoint + "\"", player.Lines("UI_MainMenu/LblFightPoint").Single());

                // Rare training is refused below the required VIP level, and no diamonds are
                // taken.
                Assert.Contains("VIP等级不足", TipAfterClick(player, "BtnRare"));
                Assert.Equal(100u, server.RealMoney);
                // Only the client's VIP level is set. The rare training then goes through and
                // takes 10 diamonds, 100 to 90.
                player.Set(player.CurrentPlayer(), "VipLevel", (byte)2);
                player.Act(p => p.Click("BtnRare"));
                Assert.Equal(90u, server.RealMoney);
                Assert.Single(player.Lines("AdvancedTrainResultButtons/BtnSave/Label"));
                player.Act(p => p.Click("AdvancedTrainResultButtons/BtnSave"));
                // Saving the rare result shows the server's effort speed in the sixth row.
                Assert.Contains("\"" + pokemon.EffortAttributes.Speed + "\"", player.Lines("UI_PokemonTrain/Bg/Item6/Label1").Single());

            }
        }

        [Fact]
        public void ASkillLevelsUpWithItsBookAndMoneyAndNotWithoutThem()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(name))
            {
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("Skills/Item1/Item1"));
                // The first team pokemon's first skill starts at level 1, and one book is needed
                // with one held.
                Assert.Contains("\"Lv. 1\"", player.Lines("UI_SkillDetail/SkillDetailPanel/Bar1/Label1").Single());
                player.Act(p => p.Click("SkillViewButtons/BtnLevelUp"));
                Assert.Contains("1/1", player.Lines("UI_SkillLevelUp/Material/countbg/lblCount").Single());

                // Leveling up spends the book and 1000 gold (label and server both 99000), and the
                // server's first skill level becomes 2.
                player.Act(p => p.Click("UI_SkillLevelUp/BtnLevelUp"));
                Assert.Contains("\"LV:2\"", player.Lines("UI_SkillLevelUp/CurrentSkill/lblLevel").Single());
                Assert.Contains("\"99000\"", player.Lines("UI_MainMenu/GoldUILabel").Single());
                var server = ServerPlayer(name).Entity;
                Assert.Equal(2, server.PokemonInventoryEntity.Pokemons[server.FightPokemons[0]].SkillLevels[0]);
                Assert.Equal(99000UL, server.GameMoney);

                // The next level needs two books and none are held, so the click only gives a tip
                // and the level stays 2 on both sides.
                Assert.Contains("0/2", player.Lines("UI_SkillLevelUp/Material/countbg/lblCount").Single());
                Assert.NotEmpty(TipAfterClick(player, "UI_SkillLevelUp/BtnLevelUp"));
                Assert.Contains("\"LV:2\"", player.Lines("UI_SkillLevelUp/CurrentSkill/lblLevel").Single());
                Assert.Equal(2, server.PokemonInventoryEntity.Pokemons[server.FightPokemons[0]].SkillLevels[0]);
            }
        }

        [Fact]
        public void TheGalleryNamesThePokemonsOwnedAndOpensOnlyThose()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                player.Act(p => p.Click("ButtonGallery"));
                Assert.Contains("\"小火龙\"", player.Lines("Container/Item0/Name/lblName").Single());
                // A pokemon never owned shows as "???". Clicking its entry opens no popup, while
                // an owned one opens a popup that lists its evolution (pm002).
                Assert.Contains("\"???\"", player.Lines("Container/Item1/Name/lblName").Single());
                Assert.Contains("\"杰尼龟\"", player.Lines("Container/Item3/Name/lblName").Single());

                player.Act(p => p.Click("Container/Item1"));
                Assert.Empty(player.Lines("UI_Gallery/Popup"));
                player.Act(p => p.Click("Container/Item0"));
                Assert.Contains("\"小火龙\"", player.Lines("Popup/BackgroundAndTitle/lblTitle").Single());
                Assert.Contains("big_pm002", player.Lines("Popup/LowerPanel/UpgradeRoute1/Icon").Single());

                // 耿鬼's Darkness is the attribute the type icon reads as Dark
                player.Act(p => p.Drag("Container/Item0", 1300));
                // Takes the path of the label showing "暗" and puts two spaces where "/lblType"
                // stood, so the query names the TypeIcon node holding that label, and its sprite
                // must be the dark one.
                var darkRow = player.Lines("TypeIcon/lblType").Single(l => l.Contains("\"暗\"")).Split(' ')[0].Replace("/lblType", "  ");
                Assert.Contains("sprite dark", player.Lines(darkRow).Single());
            }
        }

        /// <summary>The depot's list for each opener (DepotOprations.GetDepotData by the opener's enter mode).</summary>
        [Fact]
        public void TheDepotListsWhatEachOpenerMayChoose()
        {
            using (var player = AccountAndPlayerTests.EnterWithNewPlayer(AccountAndPlayerTests.NewPlayerName()))
            {
                // Calls the client's depot logic directly by reflection, so the list can be
                // checked for each enter mode without opening the screens that pass it.
                var depot = player.Get(player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.GameManager"), "Instance"), "DepotLogic");
                var parameterType = player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters.SpriteDepotParameter");
                var inventory = (System.Collections.IDictionary)player.Get(player.CurrentPlayer(), "PokemonInventory.Pokemons");
                var fightId = ((System.Collections.Generic.IList<Guid>)player.Get(player.CurrentPlayer(), "FightPokemons"))[0];
                var fighting = inventory[fightId];
                // Builds a parameter for the given enter mode, limited to rarity 2, with the first
                // team pokemon as the current selection. The template ids are sorted so the list's
                // order does not matter.
                Func<string, string[]> list = mode =>
                {
                    var parameter = Activator.CreateInstance(parameterType);
                    player.Set(parameter, "IntoDepot", Enum.Parse(parameterType.GetNestedType("EnterIntoDepot"), mode));
                    player.Set(parameter, "LimitRarity", 2);
                    player.Set(parameter, "CurrentSelectPokemon", fighting);
                    var pokemons = (System.Collections.IEnumerable)player.Invoke(depot, "GetDepotData", parameter);
                    return pokemons.Cast<object>().Select(p => (string)player.Get(p, "TemplateId")).OrderBy(id => id).ToArray();
                };

                // The main menu lists all three pokemons, including both pm001. The two evolution
                // modes leave one pm001 out.
                Assert.Equal(new[] { "pm001", "pm001", "pm004" }, list("MainMenu"));
                Assert.Equal(new[] { "pm001", "pm004" }, list("FromEvolution"));
                Assert.Equal(new[] { "pm001", "pm004" }, list("Evolvtion"));

                var water = inventory.Values.Cast<object>().Single(p => (string)player.Get(p, "TemplateId") == "pm004");
                // Marking the water pokemon on the client removes it from the evolution and trade
                // lists, but the from-evolution list still shows it.
                player.Set(water, "ForbiddenWonder", true);
                Assert.Equal(new[] { "pm001" }, list("Evolvtion"));
                Assert.Equal(new[] { "pm001" }, list("TradeSprite"));
                Assert.Equal(new[] { "pm001", "pm004" }, list("FromEvolution"));
            }
        }

        [Fact]
        public void APotionsLevelAndTheGalleryOfAnEvolvedPokemonAreKeptAtTheNextLoginAndEvolvingAgainTakesItsItems()
        {
            // Keeps only the pokemon and item0010 tokens of `Kept()`, so other saved data does not
            // disturb the comparisons.
            Func<GamePlayer, string> fed = player => string.Join(" ", player.Kept().Split(' ').Where(s => s.StartsWith("pm") || s.StartsWith("item0010")));
            string kept = null;
            // The first delegate plays the first login, the second plays the next login, and the
            // third edits the player's entity.
            _game.PlayTwice(player =>
            {
                player.Set(player.CurrentPlayer(), "Level", (byte)10);
                // The server copy needs the level too, or it would refuse the feeds.
                ServerPlayer((string)player.Get(player.CurrentPlayer(), "Name")).Entity.Level = 10;
                OpenFirstPokemonDetail(player);
                for (var i = 0; i < 3; i++)
                    player.Act(p => p.Click("BtnFeed"));
                player.Act(p => p.Click("BtnEvolve"));
                player.Act(p => p.Click("GridEvolutionBGs/Item0"));
                player.Act(p => p.Click("WrapContent/Item0/Texture"));
                player.Act(p => p.Click("btnEnvole"));
                kept = fed(player);
                // After three feeds and one evolution: 5 − 3 = 2 potions, the evolved pm002 at
                // level 6, and pm004 untouched at 5, with the pm001 material gone.
                Assert.Equal("item0010:2 pm002:6 pm004:5", kept);
            }, player =>
            {
                // The next login keeps all of that and adds the pm005 at level 5 that the entity
                // delegate gave the player.
                Assert.Equal(kept + " pm005:5", fed(player));
                // 火恐龙 -> 喷火龙 takes a rarity 3 pokemon and 2 item0028: refused by the server while it holds none
                var server = ServerPlayer((string)player.Get(player.CurrentPlayer(), "Name")).Entity;
                // Taking the items away on the server alone leaves the client still showing 2/2
                // held, so the refusal below comes from the server.
                server.ItemInventory.Items.Remove("item0028");
                OpenFirstPokemonDetail(player);
                player.Act(p => p.Click("BtnEvolve"));
                Assert.Contains("\"2/2\"", player.Lines("GridEvolutionItems/Item0/lblNumNeed").Single());
                // The second material slot is filled with depot Item0 while the server holds no
                // item0028, so evolving is refused.
                player.Act(p => p.Click("GridEvolutionBGs/Item1"));
                player.Act(p => p.Click("WrapContent/Item0/Texture"));
                Assert.Contains("道具不足", TipAfterClick(player, "btnEnvole"));
                // With two item0028 back on the server, evolution to 喷火龙 (pm003) goes through and
                // uses both, leaving zero on client and server.
                server.ItemInventory.AddItem("item0028", 2);
                player.Act(p => p.Click("btnEnvole"));
                Assert.Contains("\"喷火龙\"", player.Lines("UI_SpriteDetailInfo/Bg/lblName").Single());
                Assert.Equal(0, player.Invoke(player.Get(player.CurrentPlayer(), "ItemInventory"), "GetItemCount", "item0028"));
                Assert.Equal(0, server.ItemInventory.GetItemCount("item0028"));
                // The pm005 material is consumed, and the evolved pokemon keeps level 6.
                Assert.Equal("item0010:2 pm003:6 pm004:5", fed(player));
                player.Act(p => p.Click("ButtonGallery"));
                Assert.Contains("\"小火龙\"", player.Lines("Container/Item0/Name/lblName").Single());
                // The gallery still names 小火龙 and 火恐龙, owned before this evolution.
                Assert.Contains("\"火恐龙\"", player.Lines("Container/Item1/Name/lblName").Single());
            }, entity =>
            {
                // Moves the last active time an hour ahead and gives two item0028 and a pm005 at
                // level 5, which the second login expects to find.
                entity.LastActiveTime = DateTime.Now.AddHours(1);
                entity.ItemInventory.AddItem("item0028", 2);
                _game.Server.WithWorld(world => world.AddNewPokemon(entity, "pm005", 5));
            });
        }
    }
}
