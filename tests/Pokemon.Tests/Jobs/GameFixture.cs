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
            player.RunUntilStable();
            return player;
        }

        /// <summary>The client's current player (ClientApplication.Instance.CurrentPlayer).</summary>
        public static object CurrentPlayer(this GamePlayer player)
        {
            return player.Get(player.GameType("Dalnolio.Pokemon.ClientLibrary.Core.ClientApplication"), "Instance.CurrentPlayer");
        }

        /// <summary>Clicks and runs a few frames: the text of the 2 s tip still up.</summary>
        public static string TipAfterClick(this GamePlayer player, string path)
        {
            player.Click(path);
            player.Frames(20);
            var tip = player.Lines("TipBox/Label").Single();
            player.RunUntilStable();
            return tip;
        }

        /// <summary>The shown lines whose path contains <paramref name="part"/>.</summary>
        public static string[] Lines(this GamePlayer player, string part)
        {
            return player.Show().Split('\n').Where(line => line.Contains(part)).ToArray();
        }
    }
}
