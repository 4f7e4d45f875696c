// Part of the game server stand-in: the player's uploaded avatar (kept, saved, served for download) and CD keys (World.xml CdKey).
using System;
using System.Collections.Generic;
using System.Net;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class PlatformCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.UploadPlayerAvatarIcon, UploadPlayerAvatarIcon);
            table.Add(CommandCodes.SaveAvatarPlayerInfo, SaveAvatarPlayerInfo);
            table.Add(CommandCodes.ExChangeCdKey, ExchangeCdKey);
        }

        /// <summary>Keeps the uploaded picture as the player's pending avatar, with the server time of the upload.</summary>
        private static ResponseBodyBase UploadPlayerAvatarIcon(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<UploadPlayerAvatarRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            if (request == null || request.ImageBytes == null || request.ImageBytes.Length == 0)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ArgumentInvalid);
            context.World.PendingAvatars[player.Id] = new KeyValuePair<DateTime, byte[]>(DateTime.Now, request.ImageBytes);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// Saves the player's avatar: a default icon id as it is; an uploaded one (IsDefault false) gets the pending
        /// picture under that name (served at the core setting's MapServer) and the upload's time (answered).
        /// </summary>
        private static ResponseBodyBase SaveAvatarPlayerInfo(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SaveAvatarPlayerInfoRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<SaveAvatarPlayerInfoResponse>(GameErrorCode.PlayerNotFound);
            if (request == null || string.IsNullOrEmpty(request.IconId))
                return CommandContext.Fail<SaveAvatarPlayerInfoResponse>(GameErrorCode.ArgumentInvalid);
            if (!request.IsDefault)
            {
                KeyValuePair<DateTime, byte[]> pending;
                if (!context.World.PendingAvatars.TryGetValue(player.Id, out pending))
                    return CommandContext.Fail<SaveAvatarPlayerInfoResponse>(GameErrorCode.ArgumentInvalid);
                context.World.Avatars[request.IconId] = pending.Value;
                player.Entity.UploadAvatarTime = pending.Key;
            }
            player.Entity.AvatarIconId = request.IconId;
            return new SaveAvatarPlayerInfoResponse { Result = GameErrorCode.Success, UploadServerTime = player.Entity.UploadAvatarTime };
        }

        /// <summary>
        /// A CD key of World.xml, once per player (WrongCdKey for an unknown one, CdKeyHasBeenUsed the second time): its
        /// gift sent as a mail with its attachments.
        /// </summary>
        private static ResponseBodyBase ExchangeCdKey(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<SimpleStringRequest>();
            var player = context.Player;
            if (player == null)
                return CommandContext.Fail<ExChangeCdKeyResponse>(GameErrorCode.PlayerNotFound);
            var code = request == null ? string.Empty : (request.Name ?? string.Empty).Trim();
            string giftName;
            if (!context.World.CdKeys.TryGetValue(code, out giftName))
                return CommandContext.Fail<ExChangeCdKeyResponse>(GameErrorCode.WrongCdKey);
            if (!context.World.UsedCdKeys.Add(player.Id + "|" + code.ToLowerInvariant()))
                return CommandContext.Fail<ExChangeCdKeyResponse>(GameErrorCode.CdKeyHasBeenUsed);
            player.Mails.Add(MailCommands.Copy(context.World.CdKeyGifts[code], context.World.NextMailId(), DateTime.Now));
            return new ExChangeCdKeyResponse { Result = GameErrorCode.Success, GiftName = giftName, ErrorString = string.Empty };
        }
    }

    public sealed partial class World
    {

        /// <summary>The pictures uploaded and not yet saved, by player.</summary>
        public readonly Dictionary<Guid, KeyValuePair<DateTime, byte[]>> PendingAvatars = new Dictionary<Guid, KeyValuePair<DateTime, byte[]>>();

        /// <summary>The saved avatar pictures by their icon id (the file name under MapServer).</summary>
        public readonly Dictionary<string, byte[]> Avatars = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>"playerId|code" of each CD key a player exchanged.</summary>
        public readonly HashSet<string> UsedCdKeys = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>The server's own address (http://127.0.0.1:PORT), set when it starts; a MapServer starting with "/" is under it.</summary>
        public string BaseUri { get; set; }

        /// <summary>World.xml's CdKey rows: code -> gift name.</summary>
        public readonly Dictionary<string, string> CdKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>World.xml's CdKey rows: code -> the gift's mail.</summary>
        public readonly Dictionary<string, MailEntity> CdKeyGifts = new Dictionary<string, MailEntity>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The MapServer a client gets: World.xml's, under the server's own address when it starts with "/".</summary>
        internal string ResolveMapServer(string mapServer)
        {
            if (!string.IsNullOrEmpty(mapServer) && mapServer.StartsWith("/") && !string.IsNullOrEmpty(BaseUri))
                return BaseUri + mapServer;
            return mapServer ?? string.Empty;
        }
    }

    public sealed partial class GameServer
    {
        /// <summary>GET {MapServer path}{name}: a saved avatar picture, 404 otherwise. False if the path is not under MapServer.</summary>
        private bool ServeAvatar(HttpListenerContext http, string path)
        {
            string prefix;
            lock (_lock)
                prefix = World.NewCoreSetting(null).MapServer;
            Uri uri;
            if (Uri.TryCreate(prefix, UriKind.Absolute, out uri))
                prefix = uri.AbsolutePath;
            if (string.IsNullOrEmpty(prefix) || !prefix.StartsWith("/") || prefix == "/" ||
                !path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return false;
            var name = Uri.UnescapeDataString(path.Substring(prefix.Length));
            byte[] bytes;
            lock (_lock)
                World.Avatars.TryGetValue(name, out bytes);
            Trace("GET {0} -> {1}", path, bytes == null ? "404" : bytes.Length + " bytes");
            if (bytes == null)
                Answer(http, 404, "text/plain", System.Text.Encoding.UTF8.GetBytes("Not found"));
            else
                Answer(http, 200, "image/png", bytes);
            return true;
        }
    }
}
