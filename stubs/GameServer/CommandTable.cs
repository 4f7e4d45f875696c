// Part of the game server stand-in: the command -> handler table and what a handler is given.
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    /// <summary>
    /// Answers one command: returns the response body (of the type Packet.GetResponseBodyType gives for the command),
    /// or sets <see cref="CommandContext.Status"/> for a header-only answer.
    /// </summary>
    public delegate ResponseBodyBase CommandHandler(CommandContext context);

    /// <summary>
    /// The commands the stand-in answers beyond the default body. Each feature's class adds its handlers in a static
    /// Register(CommandTable) that the server calls (AccountCommands, PlayerCommands, ...).
    /// </summary>
    public sealed class CommandTable
    {
        private readonly Dictionary<CommandCodes, CommandHandler> _handlers = new Dictionary<CommandCodes, CommandHandler>();

        /// <summary>Adds (or replaces) the handler of a command.</summary>
        public void Add(CommandCodes command, CommandHandler handler)
        {
            _handlers[command] = handler;
        }

        public bool TryGet(CommandCodes command, out CommandHandler handler)
        {
            return _handlers.TryGetValue(command, out handler);
        }

        public IEnumerable<CommandCodes> Commands
        {
            get { return _handlers.Keys; }
        }
    }

    /// <summary>One request as a handler sees it.</summary>
    public sealed class CommandContext
    {
        internal CommandContext(World world, CommandCodes command, PacketBodyBase request, string serverPath,
            TemplateRow server, Guid sessionId, Account account)
        {
            World = world;
            Command = command;
            Request = request;
            ServerPath = serverPath;
            Server = server;
            SessionId = sessionId;
            Account = account;
            Status = ProtocolStatusCodes.Ok;
        }

        public World World { get; private set; }
        public CommandCodes Command { get; private set; }

        /// <summary>The request body (its type found from the command), or null if the command carries none.</summary>
        public PacketBodyBase Request { get; private set; }

        /// <summary>The path of the ServerUri the request came to, without the session part ("/game").</summary>
        public string ServerPath { get; private set; }

        /// <summary>The ServerList.xml row whose serveruri has that path, or null.</summary>
        public TemplateRow Server { get; private set; }

        /// <summary>The session the URL names (Guid.Empty if none); a login sets the new one.</summary>
        public Guid SessionId { get; set; }

        /// <summary>The account of the session, or null if the URL names no known session.</summary>
        public Account Account { get; set; }

        /// <summary>Set to other than Ok for an answer without body.</summary>
        public ProtocolStatusCodes Status { get; set; }

        /// <summary>The player the account selected (or created) last on this server, or null.</summary>
        public PlayerState Player
        {
            get
            {
                Guid id;
                if (Account == null || !Account.SelectedPlayers.TryGetValue(ServerPath, out id))
                    return null;
                return World.FindPlayer(id);
            }
        }

        public T RequestAs<T>() where T : PacketBodyBase
        {
            return Request as T;
        }

        /// <summary>True if the request names a session; else sets the header status NotAuthorized.</summary>
        public bool RequireAccount()
        {
            if (Account != null)
                return true;
            Status = ProtocolStatusCodes.NotAuthorized;
            return false;
        }

        /// <summary>A response of type T carrying the error.</summary>
        public static T Fail<T>(GameErrorCode error) where T : ResponseBodyBase, new()
        {
            return new T { Result = error };
        }
    }
}
