/*
 * Each test plays real client sessions against the shared server for breeding rooms and the wonder
 * trade. CreatePlayerInDataDir makes a player in a fresh temp folder and closes that client. Every
 * later Enter boots a new client on that folder, so anything changed on the server in between
 * reaches the client only at that login. Helpers build on one another: PlayerWithARoom leaves a
 * female player's room open on the server, MalePlayerWithAGenerateItem gives a male player one
 * item, EnterTheRoomOf joins that room from the list, and AddRequestedPokemon calls the client's
 * depot action by reflection. Asserts read UI lines from the client and the world's GenerateRooms
 * and bags from the server.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>The generate rooms (from a pokemon's details) and the wonder trade, through the game.</summary>
    [Collection("game")]
    public class GenerateRoomAndWonderTradeTests
    {
        private readonly GameFixture _game;

        public GenerateRoomAndWonderTradeTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// This is the server-side state of the named player, looked up in the game path. It is
        /// what tests read and change between sessions.
        /// </summary>
        private Stubs.GameServer.PlayerState ServerPlayer(string name)
        {
            return _game.Server.WithWorld(world => world.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name));
        }

        /// <summary>Creates a player in a data folder of its own and leaves; the next boot on it enters that player.</summary>
        internal static string CreatePlayerInDataDir(string name, bool female)
        {
            // The "N" Guid format gives 32 hex digits without hyphens, so each call gets a folder
            // no other player shares.
            var dataDir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            // The booted client is disposed once the player exists. Only the folder stays behind,
            // so the next Boot on it enters this player.
            using (var player = Boot(dataDir))
            {
                player.Act(p => p.Click("btnEnterGame"));
                // Role02 is clicked only for a female player. Otherwise the screen's default role
                // is kept.
                if (female)
                    player.Act(p => p.Click("Role02"));
                player.Act(p => p.Type("PlayerNameInput", name));
                player.Act(p => p.Click("CreatePlayerButton"));
            }
            return dataDir;
        }

        /// <summary>Boots on the data folder and runs to the first screen (as BootToFirstScreen does).</summary>
        private static GamePlayer Boot(string dataDir)
        {
            var player = GamePlayer.Boot(dataDir);
            player.RunUntilStable();
            // This polls up to 50 times at 100 ms intervals, about five seconds, until something
            // is shown. The player is returned even if nothing ever appears.
            for (var i = 0; i < 50 && player.Show().Length == 0; i++)
            {
                System.Threading.Thread.Sleep(100);
                player.RunUntilStable();
            }
            return player;
        }

        internal static GamePlayer Enter(string dataDir)
        {
            var player = Boot(dataDir);
            // From the first screen, btnEnterGame enters the player already saved in the folder;
            // it does not create a new one.
            player.Act(p => p.Click("btnEnterGame"));
            return player;
        }

        /// <summary>The depot's first pokemon not in the team (the depot lists the team's first), its details, and 孵化.</summary>
        private static void OpenGenerateRoomFromADepotPokemon(GamePlayer player)
        {
            player.Act(p => p.Click("ButtonPet"));
            // Item1 is the depot's first entry, which is not in the team, as the summary notes.
            player.Act(p => p.Click("WrapContent/Item1/Texture"));
            player.Act(p => p.Click("PokemonInfo/ItemBg"));
            player.Act(p => p.Click("BtnGenerate"));
        }

        /// <summary>A female player (her pokemons need no generate item) who opens a room with her depot pokemon.</summary>
        private string PlayerWithARoom(out string dataDir)
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            dataDir = CreatePlayerInDataDir(name, true);
            using (var player = Enter(dataDir))
            {
                // The hint is confirmed before the room is created. The room stays on the server
                // after this client is disposed, for later tests to find.
                OpenGenerateRoomFromADepotPokemon(player);
                player.Act(p => p.Click("btnEnsureGenerateHint"));
                player.Act(p => p.Click("btnCreateRoom"));
            }
            return name;
        }

        [Fact]
        public void APokemonsDetailsOpenAGenerateRoomWithItButNotWithATeamPokemon()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            var dataDir = CreatePlayerInDataDir(name, true);
            // above the level (5) that buying the first generate count asks for
            _game.Server.WithWorld(world =>
            {
                foreach (var pokemon in world.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity.PokemonInventoryEntity.Pokemons.Values)
                    pokemon.Level = 6;
                return name;
            });
            using (var player = Enter(dataDir))
            {
                // This first tries a team pokemon, which must be refused with a tip and no room.
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("PokemonInfo/ItemBg"));
                player.Act(p => p.Click("BtnGenerate"));
                // ShownMeanwhile holds what appeared during the action, so a tip that has already
                // gone is still checked along with any TipBox still showing.
                Assert.Contains("添加宠物失败，宠物已上阵", string.Join("\n", player.ShownMeanwhile.Concat(player.Lines("TipBox/Label"))));
                Assert.Empty(player.Lines("GenerateRoomDetails/btnCreateRoom"));
                player.Act(p => p.Click("UI_GenerateRoom/btnExit"));
                player.Act(p => p.Click("UI_SpriteDetailInfo/Bg/BtnClose"));
                player.Act(p => p.Click("UI_EquipTeam/BackButton"));

                OpenGenerateRoomFromADepotPokemon(player);
                // Even a 0-diamond price still goes through this buy hint, which must be confirmed
                // below.
                Assert.Contains("孵化次数不足，是否花费0钻石购买并使用1次孵化次数？", player.Lines("GenerateHint/lblHint").Single());
                player.Act(p => p.Click("btnEnsureGenerateHint"));
                Assert.Contains("\"" + name + "\"", player.Lines("GenerateRoomDetails/pdlPokemoInfo/lblPlayerName").Single());
                player.Act(p => p.Click("btnRoomSignature")); // the hint shows the signature's part only
                Assert.Contains("最多输入30个字符。", player.Lines("RoomSignature/lblInputLimit").Single());
                Assert.NotEmpty(player.Lines("RoomSignature/btnEnsureRoomSignature"));
                Assert.Empty(player.Lines("GenerateRoomHint/").Where(l => l.Contains("btnSearch") || l.Contains("GenerateHint/")));
                // Typing 35 characters against the 30-character limit shown above must store only
                // the first 30, as checked on the room.
                player.Act(p => p.Type("iptRoomSignature", new string('签', 35)));
                player.Act(p => p.Click("btnEnsureRoomSignature"));
                player.Act(p => p.Click("btnCreateRoom"));

                // Single throws unless exactly one room on the server belongs to this player.
                var room = _game.Server.WithWorld(world => world.GenerateRooms.Values.Single(r => r.Creator.Entity.Name == name));
                Assert.Contains("\"" + room.Id + "\"", player.Lines("GenerateRoomDetails/lblRoomNo").Single());
                // While in the room, the pokemon must be locked on the server.
                Assert.True(room.Pokemon.IsLock);
                Assert.Equal(new string('签', 30), room.Title);
                Assert.Contains("\"退房\"", player.Lines("GenerateRoomDetails/btnCheckOut/Label").Single());
                // A "(disabled)" mark missing from the btnMyRoom line means the button is usable
                // while the player owns a room. After checkout the mark is expected back.
                Assert.DoesNotContain("(disabled)", player.Lines("UI_GenerateRoom/btnMyRoom ").Single());

                player.Act(p => p.Click("UI_GenerateRoom/btnExit"));
                // A second try at opening a room must now be refused with a tip.
                Assert.Contains("你已进入或创建了繁育房间", player.TipAfterClick("BtnGenerate"));
            }
        }

        [Fact]
        public void TheRecommendedRoomsListAnotherPlayersRoomWhichTheSecondPlayerEnters()
        {
            string creatorDir;
            var creator = PlayerWithARoom(out creatorDir);
            var name = AccountAndPlayerTests.NewPlayerName();
            using (var player = Enter(CreatePlayerInDataDir(name, false)))
            {
                // his pokemons are male: a room of his own needs a generate item he has not got
                OpenGenerateRoomFromADepotPokemon(player);
                Assert.Contains("道具不足", string.Join("\n", player.ShownMeanwhile.Concat(player.Lines("TipBox/Label"))));
                Assert.Empty(player.Lines("GenerateRoomDetails/pdlPokemoInfo"));

                // SingleOrDefault gives null if the creator's room is not listed, so the next
                // assert fails with the whole UI_GenerateRoom dump as its message.
                var entry = player.Lines("grdRoomList/Entry").Where(l => l.Contains("lblName") && l.Contains("\"" + creator + "\"")).SingleOrDefault();
                Assert.True(entry != null, string.Join("\n", player.Lines("UI_GenerateRoom")));
                // The entry's path is the part before "/lblName", so the click lands on the list
                // row itself.
                var path = entry.Substring(0, entry.IndexOf("/lblName", StringComparison.Ordinal));
                player.Act(p => p.Click(path));

                Assert.Contains("\"" + creator + "\"", player.Lines("GenerateRoomDetails/pdlPokemoInfo/lblPlayerName").Single());
                Assert.Contains("等待房主确认孵化", player.Lines("GenerateRoomDetails/pdrPokemoInfo/lblRequesterHint").Single());
                // A player who is not the owner must see no checkout button.
                Assert.Empty(player.Lines("GenerateRoomDetails/btnCheckOut"));
            }
        }

        /// <summary>A male player with one generate item (given on the server, brought by his next login).</summary>
        private string MalePlayerWithAGenerateItem(out string dataDir)
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            dataDir = CreatePlayerInDataDir(name, false);
            // The item is added on the server after the creating client has closed, so it reaches
            // the client only at the next Enter.
            ServerPlayer(name).Entity.ItemInventory.AddItem("item0040", 1);
            return name;
        }

        /// <summary>Opens the generate rooms from a depot pokemon and enters the creator's room from the list.</summary>
        private static void EnterTheRoomOf(GamePlayer player, string creator)
        {
            OpenGenerateRoomFromADepotPokemon(player);
            // Declining the hint keeps the room list on screen without making a room of the
            // player's own.
            player.Act(p => p.Click("btnCancelGenerateHint"));
            // Single requires exactly one listed room with the creator's name.
            var entry = player.Lines("grdRoomList/Entry").Where(l => l.Contains("lblName") && l.Contains("\"" + creator + "\"")).Single();
            player.Act(p => p.Click(entry.Substring(0, entry.IndexOf("/lblName", StringComparison.Ordinal)).Trim()));
        }

        /// <summary>The depot's pick of a pokemon for the room (what the depot would hand to GenerateRoomAddPokemonAction; no screen of the first commit does).</summary>
        private static void AddRequestedPokemon(GamePlayer player)
        {
            // Reflection reaches the game's own client types. CurrentPlayer is read from the
            // ClientApplication singleton.
            var client = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer");
            var fighting = (IList)player.Get(client, "FightPokemons");
            // This takes the first inventory pokemon whose Id is not among FightPokemons, in the
            // dictionary's order. First throws if every pokemon is fighting.
            var pokemon = ((IDictionary)player.Get(client, "PokemonInventory.Pokemons")).Values.Cast<object>()
                .First(p => !fighting.Contains(player.Get(p, "Id")));
            var action = player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.Managers.GameManager"), "Instance.DepotLogic.GenerateRoomAddPokemonAction");
            // The action is invoked with the chosen pokemon as its argument, as the depot would
            // pass it.
            player.Act(p => p.Invoke(action, "Invoke", pokemon));
        }

        [Fact]
        public void ARequestedPokemonJoinsTheRoomWithItsItemAndIsTakenBack()
        {
            string creatorDir, dataDir;
            var creator = PlayerWithARoom(out creatorDir);
            var name = MalePlayerWithAGenerateItem(out dataDir);
            using (var player = Enter(dataDir))
            {
                EnterTheRoomOf(player, creator);
                AddRequestedPokemon(player);
                // A male requester is first asked for one generate item, and confirming hands it
                // over.
                Assert.Contains("雄性精灵孵化需要提供1个孵化道具", player.Lines("GenerateHint/lblHint").Single());
                player.Act(p => p.Click("btnEnsureGenerateHint"));

                var room = _game.Server.WithWorld(world => world.GenerateRooms.Values.Single(r => r.Creator.Entity.Name == creator));
                // Requested must hold just this player as its single key. The item has left the
                // server-side bag.
                Assert.Equal(name, room.Requested.Single().Key.Entity.Name);
                Assert.Equal(0, ServerPlayer(name).Entity.ItemInventory.GetItemCount("item0040"));
                Assert.Contains("\"" + name + "\"", player.Lines("GenerateRoomDetails/pdrPokemoInfo/lblPlayerName").Single());
                Assert.Contains("\"取回精灵\"", player.Lines("GenerateRoomDetails/btnGetBackPokemon/Label").Single());

                // Taking the pokemon back must empty Requested and return the item, so the count
                // is 1 again.
                player.Act(p => p.Click("GenerateRoomDetails/btnGetBackPokemon"));
                Assert.Empty(room.Requested);
                Assert.Equal(1, ServerPlayer(name).Entity.ItemInventory.GetItemCount("item0040"));
                Assert.Empty(player.Lines("GenerateRoomDetails/btnGetBackPokemon"));
                // The requester stays in the room, waiting once more with no pokemon to take back.
                Assert.Contains("等待房主确认孵化", player.Lines("GenerateRoomDetails/pdrPokemoInfo/lblRequesterHint").Single());
            }
        }

        [Fact]
        public void TheCreatorSeesTheRequestedPokemonAndChecksOutGivingEveryPokemonBack()
        {
            string creatorDir, dataDir;
            var creator = PlayerWithARoom(out creatorDir);
            var name = MalePlayerWithAGenerateItem(out dataDir);
            using (var player = Enter(dataDir))
            {
                // The requester joins and is disposed. The creator then logs in on her own folder
                // and sees the request the server kept.
                EnterTheRoomOf(player, creator);
                AddRequestedPokemon(player);
                player.Act(p => p.Click("btnEnsureGenerateHint"));
            }
            using (var player = Enter(creatorDir))
            {
                OpenGenerateRoomFromADepotPokemon(player);
                player.Act(p => p.Click("UI_GenerateRoom/btnMyRoom"));
                Assert.Contains("\"" + name + "\"", player.Lines("GenerateRoomDetails/pdrPokemoInfo/lblPlayerName").Single());
                Assert.Contains("\"确认孵化\"", player.Lines("GenerateRoomDetails/btnVerifyGenerate/Label").Single());

                // Checkout asks for confirmation in a message box, which BtnOK accepts.
                player.Act(p => p.Click("GenerateRoomDetails/btnCheckOut"));
                player.Act(p => p.Click("MessageBox/BtnOK"));
                Assert.Contains("退房成功", string.Join("\n", player.ShownMeanwhile.Concat(player.Lines("TipBox/Label"))));
                Assert.Contains("(disabled)", player.Lines("UI_GenerateRoom/btnMyRoom ").Single());
            }
            // These checks run on the server after both clients have closed. No room of the
            // creator remains, the requester's room id is reset to 0, and his item is back at 1.
            Assert.Empty(_game.Server.WithWorld(world => world.GenerateRooms.Values.Where(r => r.Creator.Entity.Name == creator).ToList()));
            Assert.Equal(0ul, ServerPlayer(name).Entity.GenerateRoomId);
            Assert.Equal(1, ServerPlayer(name).Entity.ItemInventory.GetItemCount("item0040"));
        }

        [Fact]
        public void AWonderTradeTakesSixPokemonsOfOneRarityForOneOfTheNextRarity()
        {
            var name = AccountAndPlayerTests.NewPlayerName();
            var dataDir = CreatePlayerInDataDir(name, false);
            using (var player = Enter(dataDir))
            {
                // A new male player has no six pokemons of one rarity. So the filter finds none,
                // and trading with fewer than six is refused.
                player.Act(p => p.Click("ButtonExchange"));
                player.Act(p => p.Click("AutoFilterButton"));
                Assert.Contains("没有六只相同星级的精灵", string.Join("\n", player.ShownMeanwhile.Concat(player.Lines("TipBox/Label"))));
                player.Act(p => p.Click("TradeButton"));
                Assert.Contains("必须选择6只精灵进行兑换", string.Join("\n", player.ShownMeanwhile.Concat(player.Lines("TipBox/Label"))));
            }

            // four more of the two depot pokemons' rarity (2), on the server: the next login brings them
            _game.Server.WithWorld(world => Enumerable.Range(0, 4).Select(i => world.AddNewPokemon(ServerPlayer(name).Entity, "pm001", 1)).ToList());
            using (var player = Enter(dataDir))
            {
                player.Act(p => p.Click("ButtonExchange"));
                player.Act(p => p.Click("AutoFilterButton"));
                // The filter now picks all six pokemons of rarity 2 and offers one of rarity 3.
                Assert.Contains("当前可获得3星精灵", player.Lines("UI_TradeSprite/canGetPmLabel").Single());
                Assert.Equal(6, player.Lines("UI_TradeSprite/Pokemons/Pokemon").Count(l => l.Contains("/Name  label")));

                player.Act(p => p.Click("TradeButton"));
                Assert.Contains("获得3星", string.Join("\n", player.ShownMeanwhile.Concat(player.Lines("AttributeTipBox/Label"))));
                // After the trade, the label's quoted text is empty, since no six of one rarity
                // remain.
                Assert.Equal("", player.Lines("UI_TradeSprite/canGetPmLabel").Single().Split('"')[1]);
            }
            // The six traded pokemons are gone from the server and one new one has come in, which
            // leaves two in all.
            var pokemons = ServerPlayer(name).Entity.PokemonInventoryEntity.Pokemons.Values.ToList();
            Assert.Equal(2, pokemons.Count);
            // The new pokemon's template must be one of these ids.
            Assert.Contains(pokemons, p => new[] { "pm002", "pm005", "pm008", "pm019" }.Contains(p.TemplateId));
        }
    }
}
