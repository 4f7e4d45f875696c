using System;
using System.Linq;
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
            Server = new Stubs.GameServer.GameServer();
            Server.Start();
        }

        public Stubs.GameServer.GameServer Server { get; private set; }

        /// <summary>Until disposed, each draw of the server takes the first (or the last) of its choices.</summary>
        public IDisposable Draws(bool last)
        {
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
                return _last ? maxValue - 1 : 0;
            }

            public override int Next(int minValue, int maxValue)
            {
                return _last ? maxValue - 1 : minValue;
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

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("game")]
    public sealed class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    internal static class GamePlayerExtensions
    {
        /// <summary>Boots the game and runs it to its first screen.</summary>
        public static GamePlayer BootToFirstScreen()
        {
            var player = GamePlayer.Boot();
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
            player.RunUntilStable();
            return player;
        }

        /// <summary>The client's current player (ClientApplication.Instance.CurrentPlayer).</summary>
        public static object CurrentPlayer(this GamePlayer player)
        {
            return player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer");
        }

        /// <summary>The shown lines whose path contains <paramref name="part"/>.</summary>
        public static string[] Lines(this GamePlayer player, string part)
        {
            return player.Show().Split('\n').Where(line => line.Contains(part)).ToArray();
        }
    }
}
