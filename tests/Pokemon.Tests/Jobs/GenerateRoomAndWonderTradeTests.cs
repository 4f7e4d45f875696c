using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>Issue 12: the generate rooms (from a pokemon's details) and the wonder trade, through the game.</summary>
    [Collection("game")]
    public class GenerateRoomAndWonderTradeTests
    {
        private readonly GameFixture _game;

        public GenerateRoomAndWonderTradeTests(GameFixture game)
        {
            _game = game;
        }

        private Stubs.GameServer.PlayerState ServerPlayer(string name)
        {
            return _game.Server.WithWorld(world => world.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name));
        }

        /// <summary>Creates a player in a data folder of its own and leaves; the next boot on it enters that player.</summary>
        private static string CreatePlayerInDataDir(string name, bool female)
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            using (var player = GamePlayer.Boot(dataDir))
            {
                player.RunUntilStable();
                player.Act(p => p.Click("btnEnterGame"));
                if (female)
                    player.Act(p => p.Click("Role02"));
                player.Act(p => p.Type("PlayerNameInput", name));
                player.Act(p => p.Click("CreatePlayerButton"));
            }
            return dataDir;
        }

        private static GamePlayer Enter(string dataDir)
        {
            var player = GamePlayer.Boot(dataDir);
            player.RunUntilStable();
            player.Act(p => p.Click("btnEnterGame"));
            return player;
        }

        /// <summary>The depot's first pokemon not in the team (the depot lists the team's first), its details, and 孵化.</summary>
        private static void OpenGenerateRoomFromADepotPokemon(GamePlayer player)
        {
            player.Act(p => p.Click("ButtonPet"));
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
            using (var player = Enter(dataDir))
            {
                player.Act(p => p.Click("ButtonTeam"));
                player.Act(p => p.Click("PokemonInfo/ItemBg"));
                player.Act(p => p.Click("BtnGenerate"));
                Assert.Contains("精灵正在出战", string.Join("\n", player.ShownMeanwhile.Concat(player.Lines("TipBox/Label"))));
                Assert.Empty(player.Lines("GenerateRoomDetails/btnCreateRoom"));
                player.Act(p => p.Click("UI_GenerateRoom/btnExit"));
                player.Act(p => p.Click("UI_SpriteDetailInfo/Bg/BtnClose"));
                player.Act(p => p.Click("UI_EquipTeam/BackButton"));

                OpenGenerateRoomFromADepotPokemon(player);
                Assert.Contains("孵化次数不足，是否花费0钻石购买并使用1次孵化次数？", player.Lines("GenerateRoomHint/lblHint").Single());
                player.Act(p => p.Click("btnEnsureGenerateHint"));
                Assert.Contains("\"" + name + "\"", player.Lines("GenerateRoomDetails/pdlPokemoInfo/lblPlayerName").Single());
                player.Act(p => p.Click("btnCreateRoom"));

                var room = _game.Server.WithWorld(world => world.GenerateRooms.Values.Single(r => r.Creator.Entity.Name == name));
                Assert.Contains("\"" + room.Id + "\"", player.Lines("GenerateRoomDetails/lblRoomNo").Single());
                Assert.True(room.Pokemon.IsLock);
                Assert.Contains("\"退房\"", player.Lines("GenerateRoomDetails/btnCheckOut/Label").Single());
                Assert.DoesNotContain("(disabled)", player.Lines("UI_GenerateRoom/btnMyRoom ").Single());
            }
        }
    }
}
