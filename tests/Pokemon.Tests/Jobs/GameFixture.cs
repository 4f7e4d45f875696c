using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using UnityPlayer;
using Xunit;

namespace Pokemon.Tests.Jobs
{
    /// <summary>
    /// One game server stand-in on loopback for the game's tests, which run one after another.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public GameFixture()
        {
            // One server for the whole "game" collection: every test shares it, so each test needs
            // player names of its own.
            Server = new Stubs.GameServer.GameServer();
            Server.Start();
        }

        public Stubs.GameServer.GameServer Server { get; private set; }

        /// <summary>Until disposed, each draw of the server takes the first (or the last) of its choices.</summary>
        public IDisposable Draws(bool last)
        {
            // Keeps the server's Random so that disposing puts it back; nested Draws must be
            // disposed in reverse order.
            var old = Server.WithWorld(world => world.Random);
            Server.WithWorld(world => world.Random = new FixedDraws(last));
            return new Restore(() => Server.WithWorld(world => world.Random = old));
        }

        private sealed class FixedDraws : Random
        {
            private readonly bool _last;

            public FixedDraws(bool last)
            {
                _last = last;
            }

            public override int Next(int maxValue)
            {
                // maxValue is exclusive: Next(6) gives 5 for the last and 0 for the first.
                return _last ? maxValue - 1 : 0;
            }

            public override int Next(int minValue, int maxValue)
            {
                // Next(3, 8) gives 7 for the last and 3 for the first.
                return _last ? maxValue - 1 : minValue;
            }

            /// <summary>A rate's draw (NextDouble): the first always under it, the last never.</summary>
            protected override double Sample()
            {
                // Just under 1, because NextDouble must stay below 1.
                return _last ? 1 - 1e-9 : 0;
            }
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _undo;

            public Restore(Action undo)
            {
                _undo = undo;
            }

            public void Dispose()
            {
                _undo();
            }
        }

        /// <summary>Sets the levels of the named player's team on the server (what its fights are fought with).</summary>
        public void SetPokemonLevels(string name, byte level)
        {
            Server.WithWorld(world =>
            {
                var entity = world.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity;
                // Only the team's pokemons (ids in FightPokemons) change; the depot keeps its
                // levels.
                foreach (var id in entity.FightPokemons)
                    entity.PokemonInventoryEntity.Pokemons[id].Level = level;
                // The value is only there because WithWorld takes a function with a result.
                return level;
            });
        }

        public void Dispose()
        {
            // Runs once, after the last test of the collection.
            Server.Stop();
        }

        /// <summary>
        /// Plays FIRST as a new player (on the main menu) in a data folder of its own, quits, starts the game again with
        /// that folder against the same server and plays AGAIN as the same player; the folder is deleted after. AWAY
        /// changes the server's player in between (by default the time away is not counted: no offline fights).
        /// </summary>
        public void PlayTwice(Action<GamePlayer> first, Action<GamePlayer> again, Action<PlayerEntity> away = null)
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "again-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            try
            {
                var name = AccountAndPlayerTests.NewPlayerName();
                using (var player = GamePlayer.Boot(dataDir))
                {
                    player.RunUntilStable();
                    player.Act(p => p.Click("btnEnterGame"));
                    player.Act(p => p.Type("PlayerNameInput", name));
                    player.Act(p => p.Click("CreatePlayerButton"));
                    first(player);
                }
                Server.WithWorld(world =>
                {
                    var entity = world.FindPlayerByName(Stubs.GameServer.GameServer.GamePath, name).Entity;
                    (away ?? (e => e.LastActiveTime = DateTime.Now.AddHours(1)))(entity);
                    return entity;
                });
                using (var player = GamePlayer.Boot(dataDir))
                {
                    player.RunUntilStable();
                    player.Act(p => p.Click("btnEnterGame"));
                    again(player);
                }
            }
            finally
            {
                Directory.Delete(dataDir, true);
            }
        }
    }

    /// <summary>
    /// xUnit gives every class marked [Collection("game")] the same GameFixture and runs those
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("game")]
    public sealed class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    internal static class GamePlayerExtensions
    {
        /// <summary>Boots the game (on the data folder, null: a fresh one) and runs it to its first screen.</summary>
        public static GamePlayer BootToFirstScreen(string dataDir = null)
        {
            var player = GamePlayer.Boot(dataDir);
            player.RunUntilStable();
            // the boot waits for a thread-pool worker (ResourceUpdater's local file list), which frames can outrun
            for (var i = 0; i < 50 && player.Show().Length == 0; i++)
            {
                System.Threading.Thread.Sleep(100);
                player.RunUntilStable();
            }
            return player;
        }

        public static GamePlayer Act(this GamePlayer player, Action<GamePlayer> action)
        {
            action(player);
            // Each action is followed by running until stable, so the next assertion sees the
            // settled screen.
            player.RunUntilStable();
            return player;
        }

        /// <summary>The client's current player (ClientApplication.Instance.CurrentPlayer).</summary>
        public static object CurrentPlayer(this GamePlayer player)
        {
            return player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer");
        }

        /// <summary>
        /// What the client's player holds, as one text to compare across logins: level, exp, moneys, stages, fight
        /// points, items (id:count), pokemons (template:level) and the bag's equipments (template).
        /// </summary>
        public static string Kept(this GamePlayer player)
        {
            var current = player.CurrentPlayer();
            // Dictionary values come in no fixed order, hence the sorting below.
            Func<string, IEnumerable<object>> values = member => ((IDictionary)player.Get(current, member)).Values.Cast<object>();
            var members = new[] { "Level", "Exp", "GameMoney", "RealMoney", "CurrentStageNum", "MaxStageNum", "FightPoint", "PlayerFightPoint" }
                .Select(member => member + "=" + player.Get(current, member));
            var items = values("ItemInventory.Items").Select(item => player.Get(item, "TemplateId") + ":" + player.Get(item, "Count"));
            var pokemons = values("PokemonInventory.Pokemons").Select(pokemon => player.Get(pokemon, "TemplateId") + ":" + player.Get(pokemon, "Level"));
            var equipments = values("PlayerEquipmentInventory.Equipments").Select(equipment => (string)player.Get(equipment, "TemplateId"));
            // The members keep a fixed order and every list is sorted, so two logins with the same
            // holdings give the same text.
            return string.Join(" ", members.Concat(items.OrderBy(s => s)).Concat(pokemons.OrderBy(s => s)).Concat(equipments.OrderBy(s => s)));
        }

        /// <summary>Clicks and runs a few frames: the text of the 2 s tip still up.</summary>
        public static string TipAfterClick(this GamePlayer player, string path)
        {
            player.Click(path);
            // 20 frames stay within the tip's 2 s, so it is still up when read.
            player.Frames(20);
            // Throws unless exactly one tip label is shown.
            var tip = player.Lines("TipBox/Label").Single();
            player.RunUntilStable();
            return tip;
        }

        /// <summary>The shown lines whose path contains <paramref name="part"/>.</summary>
        public static string[] Lines(this GamePlayer player, string part)
        {
            // A plain substring match: callers add "/" or a trailing space, as in "btnMyRoom ", so
            // that child paths do not match too.
            return player.Show().Split('\n').Where(line => line.Contains(part)).ToArray();
        }
    }
}
