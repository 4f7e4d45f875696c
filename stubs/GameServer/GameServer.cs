// The game server stand-in: HTTP on 127.0.0.1 answering the client's packets, the update files and the server status.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    /// <summary>
    /// The game server stand-in, listening on http://127.0.0.1:PORT/ only:
    /// <list type="bullet">
    /// <item>POST /game[/...][/s/{sessionId}]: one packed request; the answer is one packed response of the type
    /// Packet.GetResponseBodyType gives for the command (a handler's, else the default body with Result Success);
    /// a command without response type gets header status UnknownCommand and no body. A login answers a new
    /// session id in the SessionId header. The path before /s/ names the server (players are kept per server).</item>
    /// <item>GET /update/{path}: the file of that name under the templates folder (Config.xml, ...), 404 otherwise.</item>
    /// <item>GET /status/{anything}: the ids of the servers in ServerList.xml, one a line (the servers that are up).</item>
    /// </list>
    /// Requests are answered one at a time.
    /// </summary>
    public sealed partial class GameServer : IDisposable
    {
        public const string GamePath = "/game";
        public const string UpdatePath = "/update/";
        public const string StatusPath = "/status/";
        public const string SessionHeader = "SessionId";
        private const int CompressThreshold = 1024;

        private readonly object _lock = new object();
        private HttpListener _listener;
        private Task _loop;

        /// <summary>A server over the templates found from DATADIR (see TemplateData.FindTemplatesDirectory).</summary>
        public GameServer(string dataDirectory = null)
        {
            var templates = TemplateData.FindTemplatesDirectory(dataDirectory);
            Templates = new TemplateData(templates);
            World = new World(Templates);
            Commands = new CommandTable();
            AccountCommands.Register(Commands);
            PlayerCommands.Register(Commands);
            FriendCommands.Register(Commands);
            DestinyTowerCommands.Register(Commands);
            GuildCommands.Register(Commands);
            BackpackCommands.Register(Commands);
            ShopCommands.Register(Commands);
            RechargeCommands.Register(Commands);
            ArenaCommands.Register(Commands);
            RankListCommands.Register(Commands);
            MagnificentMatchCommands.Register(Commands);
            RedEnvelopeCommands.Register(Commands);
            PlayerEquipmentCommands.Register(Commands);
            PokemonCommands.Register(Commands);
            GenerateRoomCommands.Register(Commands);
            MailCommands.Register(Commands);
            ChatCommands.Register(Commands);
            PlatformCommands.Register(Commands);
            StageCommands.Register(Commands);
            ActivityCommands.Register(Commands);
            GachaCommands.Register(Commands);
        }

        public TemplateData Templates { get; private set; }
        public World World { get; private set; }
        public CommandTable Commands { get; private set; }

        /// <summary>Where each request is logged (null: nowhere).</summary>
        public TextWriter Log { get; set; }

        /// <summary>Where failures are written (null: nowhere).</summary>
        public TextWriter ErrorLog
        {
            get { return World.Log; }
            set { World.Log = value; }
        }

        public int Port { get; private set; }

        public bool IsRunning
        {
            get { return _listener != null && _listener.IsListening; }
        }

        /// <summary>http://127.0.0.1:PORT</summary>
        public string BaseUri
        {
            get { return "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>Runs the server's world under its lock (for tests that look into or change the world).</summary>
        public T WithWorld<T>(Func<World, T> action)
        {
            lock (_lock)
                return action(World);
        }

        /// <summary>
        /// The port of the first ServerList.xml server whose serveruri is on 127.0.0.1 (or localhost), or null.
        /// </summary>
        public int? PortFromServerList()
        {
            foreach (var row in Templates.Rows("ServerList"))
            {
                Uri uri;
                if (Uri.TryCreate(row.Get("serveruri"), UriKind.Absolute, out uri) &&
                    (uri.Host == "127.0.0.1" || string.Equals(uri.Host, "localhost", StringComparison.OrdinalIgnoreCase)))
                    return uri.Port;
            }
            return null;
        }

        /// <summary>Starts listening at the port ServerList.xml names.</summary>
        public void Start()
        {
            var port = PortFromServerList();
            if (port == null)
                throw new InvalidOperationException("No server on 127.0.0.1 in " +
                                                    Path.Combine(Templates.Directory ?? "(no templates folder)", "ServerList.xml"));
            Start(port.Value);
        }

        /// <summary>Starts listening on http://127.0.0.1:PORT/.</summary>
        public void Start(int port)
        {
            if (_listener != null)
                throw new InvalidOperationException("The server is already running.");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
            listener.IgnoreWriteExceptions = true;
            listener.Start();
            _listener = listener;
            Port = port;
            World.BaseUri = BaseUri;
            _loop = Task.Run(() => Loop(listener));
        }

        /// <summary>Stops listening; the world stays as it is.</summary>
        public void Stop()
        {
            var listener = _listener;
            if (listener == null)
                return;
            _listener = null;
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                if (_loop != null)
                    _loop.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
            _loop = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task Loop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    if (!listener.IsListening)
                        break;
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext http)
        {
            try
            {
                var path = http.Request.Url.AbsolutePath;
                var method = http.Request.HttpMethod;
                if ((method == "GET" || method == "HEAD") && path.StartsWith(UpdatePath, StringComparison.OrdinalIgnoreCase))
                    ServeUpdateFile(http, Uri.UnescapeDataString(path.Substring(UpdatePath.Length)));
                else if ((method == "GET" || method == "HEAD") && path.StartsWith(StatusPath, StringComparison.OrdinalIgnoreCase))
                    ServeStatus(http);
                else if (method == "POST" && IsGamePath(path))
                    ServePacket(http, path);
                else if ((method == "GET" || method == "HEAD") && ServeAvatar(http, path))
                    return;
                else
                    Answer(http, 404, "text/plain", System.Text.Encoding.UTF8.GetBytes("Not found"));
            }
            catch (Exception e)
            {
                Error("{0} {1}: {2}", http.Request.HttpMethod, http.Request.Url, e);
                try
                {
                    Answer(http, 500, "text/plain", new byte[0]);
                }
                catch (Exception)
                {
                }
            }
        }

        private static bool IsGamePath(string path)
        {
            return string.Equals(path.TrimEnd('/'), GamePath, StringComparison.OrdinalIgnoreCase) ||
                   path.StartsWith(GamePath + "/", StringComparison.OrdinalIgnoreCase);
        }

        #region Update files and status

        private void ServeUpdateFile(HttpListenerContext http, string relative)
        {
            var file = FindUpdateFile(relative);
            if (file == null)
            {
                Trace("GET {0}{1} -> 404", UpdatePath, relative);
                Answer(http, 404, "text/plain", System.Text.Encoding.UTF8.GetBytes("Not found"));
                return;
            }
            Trace("GET {0}{1} -> {2}", UpdatePath, relative, file);
            var type = file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "text/xml" : "application/octet-stream";
            Answer(http, 200, type, File.ReadAllBytes(file));
        }

        /// <summary>
        /// The file under the templates folder at that relative path, else (for a versioned path such as
        /// "1.0.0/ResourceList.xml") the file of that name in the templates folder; null if neither is there.
        /// </summary>
        public string FindUpdateFile(string relative)
        {
            var root = Templates.Directory;
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(relative))
                return null;
            var parts = relative.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Any(p => p == ".." || p == "."))
                return null;
            var full = Path.GetFullPath(Path.Combine(root, Path.Combine(parts)));
            var rootFull = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (full.StartsWith(rootFull, StringComparison.Ordinal) && File.Exists(full))
                return full;
            var byName = Path.Combine(root, parts[parts.Length - 1]);
            return File.Exists(byName) ? byName : null;
        }

        private void ServeStatus(HttpListenerContext http)
        {
            var ids = Templates.Rows("ServerList").Select(r => r.Get("serverid")).Where(id => !string.IsNullOrEmpty(id));
            var text = string.Join("\n", ids) + "\n";
            Trace("GET {0} -> {1}", http.Request.Url.AbsolutePath, text.Trim().Replace("\n", ","));
            Answer(http, 200, "text/plain", System.Text.Encoding.UTF8.GetBytes(text));
        }

        #endregion

        #region Packets

        private void ServePacket(HttpListenerContext http, string path)
        {
            byte[] data;
            using (var memory = new MemoryStream())
            {
                http.Request.InputStream.CopyTo(memory);
                data = memory.ToArray();
            }

            string serverPath;
            Guid sessionId;
            SplitGamePath(path, out serverPath, out sessionId);

            byte[] answer;
            Guid answerSession;
            lock (_lock)
                answer = Handle(data, serverPath, sessionId, out answerSession);

            if (answer == null)
            {
                Answer(http, 400, "text/plain", System.Text.Encoding.UTF8.GetBytes("Not a packet"));
                return;
            }
            if (answerSession != Guid.Empty)
                http.Response.Headers[SessionHeader] = answerSession.ToString();
            Answer(http, 200, "application/octet-stream", answer);
        }

        /// <summary>"/game/2/s/ID" -> server path "/game/2", session ID.</summary>
        internal static void SplitGamePath(string path, out string serverPath, out Guid sessionId)
        {
            sessionId = Guid.Empty;
            var trimmed = path.TrimEnd('/');
            var marker = trimmed.LastIndexOf("/s/", StringComparison.OrdinalIgnoreCase);
            if (marker >= 0)
            {
                Guid.TryParse(trimmed.Substring(marker + 3), out sessionId);
                trimmed = trimmed.Substring(0, marker);
            }
            serverPath = trimmed.Length == 0 ? GamePath : trimmed;
        }

        /// <summary>
        /// Answers one packed request (the bytes a client POSTs) as the server does over HTTP; returns the packed
        /// response, or null if the bytes are not a request packet. ANSWERSESSION: the session to put in the
        /// SessionId header (Guid.Empty for none).
        /// </summary>
        public byte[] Handle(byte[] data, string serverPath, Guid sessionId, out Guid answerSession)
        {
            answerSession = Guid.Empty;
            IPacket request;
            try
            {
                request = Packet.CreatePacketForReceiving(data, 0, data.Length);
            }
            catch (PacketSerializationException e)
            {
                if (data.Length < Packet.HeaderSize)
                {
                    Error("POST {0}: {1}", serverPath, e.Message);
                    return null;
                }
                // The header is there but the body can't be read: answer the command "bad request".
                var command = (CommandCodes)BitConverter.ToInt16(data, Packet.HeaderSize - 2);
                Error("POST {0}: {1} body can't be read: {2}", serverPath, command, e.InnerException != null ? e.InnerException.Message : e.Message);
                return HeaderOnly(command, ProtocolStatusCodes.BadRequest);
            }
            if (request.Header.Identifier != Packet.PacketIdentifier || request.Header.ClientType == Packet.ServerClientType)
                return null;

            var code = request.Header.Command;
            var account = sessionId == Guid.Empty ? null : World.FindSession(sessionId);
            if (account != null)
                answerSession = sessionId;

            var responseType = Packet.GetResponseBodyType(code);
            if (responseType == null)
            {
                Trace("{0} -> header status UnknownCommand", Name(code));
                return HeaderOnly(code, ProtocolStatusCodes.UnknownCommand);
            }

            var server = FindServer(serverPath);
            var context = new CommandContext(World, code, request.Body, serverPath, server, sessionId, account);
            ResponseBodyBase body;
            CommandHandler handler;
            if (Commands.TryGet(code, out handler))
            {
                try
                {
                    body = handler(context);
                }
                catch (Exception e)
                {
                    Error("{0}: handler failed: {1}", Name(code), e);
                    return HeaderOnly(code, ProtocolStatusCodes.ServerError);
                }
            }
            else
            {
                body = DefaultBodies.Create(responseType);
            }

            if (context.Account != null && context.SessionId != Guid.Empty)
                answerSession = context.SessionId;

            if (context.Status != ProtocolStatusCodes.Ok)
            {
                Trace("{0} -> header status {1}", Name(code), (int)context.Status);
                return HeaderOnly(code, context.Status);
            }
            if (body == null || !responseType.IsInstanceOfType(body))
            {
                Error("{0}: the handler answered {1}, not a {2}", Name(code), body == null ? "nothing" : body.GetType().Name, responseType.Name);
                return HeaderOnly(code, ProtocolStatusCodes.ServerError);
            }

            var packed = Pack(code, ProtocolStatusCodes.Ok, body);
            if (packed == null)
                return HeaderOnly(code, ProtocolStatusCodes.ServerError);
            Trace("{0} -> {1} {2}{3}", Name(code), responseType.Name, body.Result == 0 ? "Success" : body.Result.ToString(),
                handler == null ? " (default body)" : string.Empty);
            return packed;
        }

        /// <summary>The command's name as the enum declares it (the C-prefixed member), for the log.</summary>
        private static string Name(CommandCodes code)
        {
            foreach (var name in Enum.GetNames(typeof(CommandCodes)))
            {
                if (name.Length > 1 && name[0] == 'C' && char.IsUpper(name[1]) &&
                    (CommandCodes)Enum.Parse(typeof(CommandCodes), name) == code)
                    return name;
            }
            return Enum.IsDefined(typeof(CommandCodes), code) ? code.ToString() : ((short)code).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The ServerList.xml row whose serveruri's path is SERVERPATH, or null.</summary>
        public TemplateRow FindServer(string serverPath)
        {
            foreach (var row in Templates.Rows("ServerList"))
            {
                Uri uri;
                if (Uri.TryCreate(row.Get("serveruri"), UriKind.Absolute, out uri) &&
                    string.Equals(uri.AbsolutePath.TrimEnd('/'), serverPath, StringComparison.OrdinalIgnoreCase) &&
                    (Port == 0 || uri.Port == Port))
                    return row;
            }
            return null;
        }

        private byte[] HeaderOnly(CommandCodes command, ProtocolStatusCodes status)
        {
            return Pack(command, status, null);
        }

        private byte[] Pack(CommandCodes command, ProtocolStatusCodes status, ResponseBodyBase body)
        {
            var packet = Packet.CreatePacketForSending(command, Packet.ServerClientType, CompressThreshold);
            packet.Header.StatusCode = status;
            if (body != null)
                packet.SetBody(body);
            for (var size = 64 * 1024; size <= 64 * 1024 * 1024; size *= 4)
            {
                var buffer = new byte[size];
                try
                {
                    var length = packet.Pack(buffer, 0, buffer.Length);
                    var bytes = new byte[length];
                    Buffer.BlockCopy(buffer, 0, bytes, 0, length);
                    return bytes;
                }
                catch (PacketSerializationException e)
                {
                    var tooSmall = e.InnerException == null && e.Message.Contains("ends before");
                    if (!tooSmall)
                    {
                        Error("{0}: {1} can't be packed: {2}", Name(command), body == null ? "header" : body.GetType().Name,
                            e.InnerException != null ? e.InnerException.ToString() : e.Message);
                        return body == null ? null : Pack(command, ProtocolStatusCodes.ServerError, null);
                    }
                }
            }
            Error("{0}: the response is too large", Name(command));
            return null;
        }

        #endregion

        private static void Answer(HttpListenerContext http, int status, string contentType, byte[] bytes)
        {
            var response = http.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            if (http.Request.HttpMethod != "HEAD")
                response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
            response.Close();
        }

        private void Trace(string format, params object[] args)
        {
            var log = Log;
            if (log != null)
                log.WriteLine("[GameServer] " + string.Format(CultureInfo.InvariantCulture, format, args));
        }

        private void Error(string format, params object[] args)
        {
            var log = ErrorLog ?? Log;
            if (log != null)
                log.WriteLine("[GameServer] " + string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
