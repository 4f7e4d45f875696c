// Part of the host stand-in (a stand-in for the Unity player): the console program.
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

namespace UnityPlayer
{
    /// <summary>
    /// dotnet run --project stubs/UnityPlayer [-- [--data DIR] [--verbose]]
    ///
    /// Boots the game (GamePlayer.Boot: the data folder is DIR, or a fresh temp folder deleted at exit), then
    /// runs frames until the first screen is stable: in batches of 10 until the screen (Show) is non-empty and
    /// unchanged for 90 frames (3 s of game time), at most 1800 frames (60 s); then prints the screen.
    ///
    /// Then reads commands from standard input, one a line (blank lines and lines starting with '#' skipped).
    /// While it waits for one, the game's frames run on at the frame rate (RunFramesUntil), as the Unity
    /// player's do: the chat's poll, the status poll and a fight go on; nothing is printed meanwhile.
    ///   show               prints the screen (GamePlayer.Show)
    ///   show all           prints every active object, widgets or not
    ///   click PATH         GamePlayer.Click(PATH), then frames until stable (as above, at most 900 frames),
    ///                      then prints the screen
    ///   hold PATH SECONDS  GamePlayer.Hold(PATH, SECONDS): a press held that long (game time), then as click
    ///   type PATH TEXT     GamePlayer.Type(PATH, TEXT), then as click. PATH may be quoted ("UI Root/Name");
    ///                      unquoted, the longest leading words naming exactly one active input are the path
    ///                      and the rest of the line is the text (may be empty)
    ///   drag PATH DY       GamePlayer.Drag(PATH, DY): a finger drags the scroll view PATH lies in by DY upwards
    ///                      (local position units; DY > 0 brings a list's later items up), then as click
    ///   frames N           runs N frames, prints "frames: N run, frame F"
    ///   log                prints the game's error and exception lines so far
    ///   help               lists the commands
    ///   quit / exit        quits; so does the end of the input
    /// A screen is printed under a line "--- frame F ---" ("(nothing active)" when empty). A command that
    /// fails prints "error: ..." and the program goes on.
    ///
    /// Standard output is the screen and the answers to commands. The game's log goes to standard error:
    /// errors, exceptions and warnings always, plain Debug.Log lines with --verbose.
    /// </summary>
    public static class Program
    {
        private const int StartMaxFrames = 1800;
        private const int CommandMaxFrames = 900;
        private const int QuietFrames = 90;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            string dataDir = null;
            var verbose = false;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        if (i + 1 >= args.Length) return Usage("--data needs a folder");
                        dataDir = args[++i];
                        break;
                    case "--verbose":
                        verbose = true;
                        break;
                    case "-h":
                    case "--help":
                        Usage(null);
                        return 0;
                    default:
                        return Usage("unknown argument " + args[i]);
                }
            }

            var options = new GamePlayerOptions
            {
                DataDir = dataDir,
                OnLog = line =>
                {
                    if (verbose || line.Type != "Log")
                        Console.Error.WriteLine(line);
                }
            };
            using (var player = GamePlayer.Boot(options))
            {
                Console.Error.WriteLine("[UnityPlayer] data folder: " + player.DataDir);
                player.RunUntilStable(StartMaxFrames, QuietFrames);
                PrintScreen(player, false);
                string line;
                while ((line = ReadLineRunningFrames(player)) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                    var space = line.IndexOf(' ');
                    var command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
                    var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                    if (command == "quit" || command == "exit") break;
                    try
                    {
                        Run(player, command, rest);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + e.Message);
                    }
                    Console.Out.Flush();
                }
            }
            return 0;
        }

        /// <summary>The next line of standard input (null at its end), read on another thread while this one runs the frames.</summary>
        private static string ReadLineRunningFrames(GamePlayer player)
        {
            var reading = Task.Run(() => Console.ReadLine());
            RunFramesUntil(player, reading.Wait);
            return reading.Result;
        }

        /// <summary>
        /// How the host waits for input: on this thread (the game's only one) it runs a frame each FrameStep of the
        /// game's real clock, until inputCame, which waits up to the time it is given, says the input came.
        /// Frames left behind (a slow frame) run one after the other.
        /// </summary>
        public static void RunFramesUntil(GamePlayer player, Func<TimeSpan, bool> inputCame)
        {
            var start = player.RealTime;
            var ran = 0;
            while (true)
            {
                var untilNextFrame = (ran + 1) * (double)player.FrameStep - (player.RealTime - start);
                if (untilNextFrame <= 0)
                {
                    player.Frames(1);
                    ran++;
                }
                if (inputCame(TimeSpan.FromSeconds(Math.Max(0, untilNextFrame)))) return;
            }
        }

        private static void Run(GamePlayer player, string command, string rest)
        {
            switch (command)
            {
                case "show":
                    Console.WriteLine("--- frame " + player.FrameCount + " ---");
                    Console.WriteLine(player.Show(rest == "all"));
                    break;
                case "click":
                    player.Click(Unquote(rest));
                    player.RunUntilStable(CommandMaxFrames, QuietFrames);
                    PrintScreen(player, false);
                    break;
                case "hold":
                    float seconds;
                    var held = SplitPathAndNumber(rest, out seconds);
                    if (held == null || seconds < 0)
                        throw new ArgumentException("hold PATH SECONDS: SECONDS is how long the press is held");
                    player.Hold(held, seconds);
                    player.RunUntilStable(CommandMaxFrames, QuietFrames);
                    PrintScreen(player, false);
                    break;
                case "type":
                    string path, text;
                    SplitTypeArguments(player, rest, out path, out text);
                    player.Type(path, text);
                    player.RunUntilStable(CommandMaxFrames, QuietFrames);
                    PrintScreen(player, false);
                    break;
                case "drag":
                    float dy;
                    var dragged = SplitPathAndNumber(rest, out dy);
                    if (dragged == null)
                        throw new ArgumentException("drag PATH DY: DY is how far the content moves up (down when negative)");
                    player.Drag(dragged, dy);
                    player.RunUntilStable(CommandMaxFrames, QuietFrames);
                    PrintScreen(player, false);
                    break;
                case "frames":
                    int n;
                    if (!int.TryParse(rest, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || n < 0)
                        throw new ArgumentException("frames N: N is a count of frames");
                    player.Frames(n);
                    Console.WriteLine("frames: " + n + " run, frame " + player.FrameCount);
                    break;
                case "log":
                    foreach (var l in player.Errors) Console.WriteLine(l);
                    break;
                case "help":
                    Console.WriteLine("show | show all | click PATH | hold PATH SECONDS | type PATH TEXT | drag PATH DY | frames N | log | quit");
                    break;
                default:
                    throw new ArgumentException("unknown command '" + command + "' (help lists them)");
            }
        }

        private static void PrintScreen(GamePlayer player, bool everything)
        {
            if (player.ShownMeanwhile.Length > 0)
            {
                Console.WriteLine("--- shown meanwhile, gone since ---");
                Console.WriteLine(string.Join("\n", player.ShownMeanwhile));
            }
            var screen = player.Show(everything);
            Console.WriteLine("--- frame " + player.FrameCount + " ---");
            Console.WriteLine(screen.Length == 0 ? "(nothing active)" : screen);
        }

        /// <summary>"\"P A T H\" text" or the longest leading words that name exactly one active input, then the text.</summary>
        private static void SplitTypeArguments(GamePlayer player, string rest, out string path, out string text)
        {
            if (rest.StartsWith("\"", StringComparison.Ordinal))
            {
                var close = rest.IndexOf('"', 1);
                if (close < 0) throw new ArgumentException("type: the quoted path has no closing quote");
                path = rest.Substring(1, close - 1);
                text = close + 1 < rest.Length ? rest.Substring(close + 1).TrimStart(' ') : string.Empty;
                return;
            }
            var words = rest.Split(' ');
            for (var n = words.Length; n >= 1; n--)
            {
                var candidate = string.Join(" ", words, 0, n);
                if (candidate.Length == 0) continue;
                if (!NamesOneInput(player, candidate)) continue;
                path = candidate;
                text = string.Join(" ", words, n, words.Length - n);
                return;
            }
            // Nothing matched: let Type explain, with the first word as the path.
            path = words[0];
            text = string.Join(" ", words, 1, words.Length - 1);
        }

        private static bool NamesOneInput(GamePlayer player, string path)
        {
            return player.NamesInput(path);
        }

        /// <summary>"PATH NUMBER" (hold, drag): the path, unquoted, and the number after the last space; null where there is no number.</summary>
        private static string SplitPathAndNumber(string rest, out float number)
        {
            var last = rest.LastIndexOf(' ');
            number = 0;
            if (last < 0 || !float.TryParse(rest.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return null;
            return Unquote(rest.Substring(0, last).Trim());
        }

        private static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        private static int Usage(string problem)
        {
            if (problem != null) Console.Error.WriteLine("UnityPlayer: " + problem);
            Console.Error.WriteLine("usage: UnityPlayer [--data DIR] [--verbose]   (commands on standard input: help)");
            return problem == null ? 0 : 2;
        }
    }
}
