// The game server stand-in's console program: dotnet run --project stubs/GameServer [-- --port N] [--data DIR] [--verbose] [--no-stdin]
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace Stubs.GameServer
{
    public static class Program
    {
        private const string Usage =
            "usage: GameServer [--port N] [--data DIR] [--verbose] [--no-stdin]\n" +
            "  --port N    listen on http://127.0.0.1:N/ (default: the port of ServerList.xml's 127.0.0.1 server)\n" +
            "  --data DIR  the templates folder, or a folder holding Data/StreamingAssets/Templates\n" +
            "              (default: found from the current folder upwards)\n" +
            "  --verbose   log each request\n" +
            "  --no-stdin  do not read standard input (stop with Ctrl-C or SIGTERM only)\n" +
            "Stops on Ctrl-C, SIGTERM, end of standard input or a line \"quit\".";

        public static int Main(string[] args)
        {
            int? port = null;
            string data = null;
            var verbose = false;
            var readStdin = true;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port":
                    case "-p":
                        int value;
                        if (i + 1 >= args.Length || !int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ||
                            value <= 0 || value > 65535)
                            return Fail("--port needs a port number");
                        port = value;
                        break;
                    case "--data":
                    case "-d":
                        if (i + 1 >= args.Length)
                            return Fail("--data needs a folder");
                        data = args[++i];
                        break;
                    case "--verbose":
                    case "-v":
                        verbose = true;
                        break;
                    case "--no-stdin":
                        readStdin = false;
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine(Usage);
                        return 0;
                    default:
                        return Fail("unknown argument " + args[i]);
                }
            }

            var server = new GameServer(data) { ErrorLog = Console.Error, Log = verbose ? Console.Out : null };
            if (server.Templates.Directory == null)
                Console.Error.WriteLine("[GameServer] no templates folder found (Data/StreamingAssets/Templates); serving without data");
            if (port == null)
                port = server.PortFromServerList();
            if (port == null)
                return Fail("no --port and no 127.0.0.1 server in ServerList.xml");

            try
            {
                server.Start(port.Value);
            }
            catch (Exception e)
            {
                return Fail("can't listen on port " + port.Value + ": " + e.Message);
            }

            var stop = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
                   {
                       context.Cancel = true;
                       stop.Set();
                   }))
            {
                Console.WriteLine("GameServer listening on {0}/ (templates: {1})", server.BaseUri, server.Templates.Directory ?? "none");
                if (readStdin)
                {
                    var reader = new Thread(() =>
                    {
                        string line;
                        while ((line = Console.In.ReadLine()) != null)
                        {
                            if (string.Equals(line.Trim(), "quit", StringComparison.OrdinalIgnoreCase))
                                break;
                        }
                        stop.Set();
                    }) { IsBackground = true, Name = "stdin" };
                    reader.Start();
                }
                stop.Wait();
            }
            server.Stop();
            return 0;
        }

        private static int Fail(string message)
        {
            Console.Error.WriteLine("GameServer: " + message);
            Console.Error.WriteLine(Usage);
            return 2;
        }
    }
}
