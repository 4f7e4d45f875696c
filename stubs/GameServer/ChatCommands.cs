// Part of the game server stand-in: chat (send, the poll for new messages) and the player's blacklist.
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class ChatCommands
    {
        /// <summary>At most this many messages in one poll's answer (its count goes as a byte).</summary>
        private const int MaxMessagesPerPoll = 50;

        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.SendChatMessage, SendChatMessage);
            table.Add(CommandCodes.GetChatMessageList, GetChatMessageList);
            table.Add(CommandCodes.DragToBlacklist, DragToBlacklist);
            table.Add(CommandCodes.RemoveFromBlacklist, RemoveFromBlacklist);
            table.Add(CommandCodes.ViewBlacklist, ViewBlacklist);
        }

        /// <summary>Keeps the message in the world, sent now by the session's player.</summary>
        private static ResponseBodyBase SendChatMessage(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SendChatMessageRequest>();
            if (request == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ArgumentInvalid);
            player.Entity.LastActiveTime = DateTime.Now;
            context.World.ChatMessages.Add(new MessageEntity
            {
                Sender = BasePlayerOf(player.Entity),
                ReceiverId = request.Channel == ChatChannel.Private ? request.ReciverId : Guid.Empty,
                SendTime = DateTime.Now,
                Channel = request.Channel,
                Message = request.Message ?? string.Empty
            });
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>
        /// The messages sent since the player's last poll that reach the player: those of its server, on the
        /// guild channel its guild's, on the private channel those to or from it, none from its blacklist (at most the last 50).
        /// </summary>
        private static ResponseBodyBase GetChatMessageList(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<GetChatMessageResponse>(GameErrorCode.PlayerNotFound);
            var world = context.World;
            var messages = world.ChatMessages.Skip(player.ChatMessagesGiven).Where(m => Reaches(world, m, player)).ToList();
            player.ChatMessagesGiven = world.ChatMessages.Count;
            return new GetChatMessageResponse
            {
                Result = GameErrorCode.Success,
                Messages = messages.Skip(Math.Max(0, messages.Count - MaxMessagesPerPoll)).ToList()
            };
        }

        private static bool Reaches(World world, MessageEntity message, PlayerState player)
        {
            var sender = world.FindPlayer(message.Sender.Id);
            if (sender != null && !string.Equals(sender.ServerPath, player.ServerPath, StringComparison.OrdinalIgnoreCase)
                || player.Entity.Blacklist.Contains(message.Sender.Id))
                return false;
            if (message.Channel == ChatChannel.Private)
                return message.ReceiverId == player.Id || message.Sender.Id == player.Id;
            if (message.Channel == ChatChannel.Guild)
                return message.Sender.GuildId != Guid.Empty && message.Sender.GuildId == player.Entity.GuildId;
            return true;
        }

        /// <summary>Puts the player of the id on the session player's blacklist (and ends their friendship, as DeleteFriend).</summary>
        private static ResponseBodyBase DragToBlacklist(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleGuidRequest>();
            if (request == null || context.World.FindPlayer(request.Id) == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            if (!player.Entity.Blacklist.Contains(request.Id))
                player.Entity.AddBlacklistPlayerId(request.Id);
            return FriendCommands.DeleteFriend(context);
        }

        /// <summary>Takes the players of the ids off the session player's blacklist.</summary>
        private static ResponseBodyBase RemoveFromBlacklist(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.PlayerNotFound);
            var request = context.RequestAs<SimpleGuidListRequest>();
            if (request != null && request.Ids != null)
                foreach (var id in request.Ids)
                    player.Entity.DeleteBlacklistPlayerId(id);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>The players on the session player's blacklist.</summary>
        private static ResponseBodyBase ViewBlacklist(CommandContext context)
        {
            var player = Player(context);
            if (player == null)
                return context.Status != ProtocolStatusCodes.Ok ? null : CommandContext.Fail<ViewBlacklistResponse>(GameErrorCode.PlayerNotFound);
            var response = new ViewBlacklistResponse { Result = GameErrorCode.Success };
            foreach (var id in player.Entity.Blacklist)
            {
                var other = context.World.FindPlayer(id);
                if (other != null)
                    response.Blacklist.Add(BasePlayerOf(other.Entity));
            }
            return response;
        }

        /// <summary>The session's player; null with header status NotAuthorized if there is no session.</summary>
        private static PlayerState Player(CommandContext context)
        {
            return context.RequireAccount() ? context.Player : null;
        }

        /// <summary>What a message or a list carries of a player: its IBasePlayerEntity values.</summary>
        public static BasePlayerEntity BasePlayerOf(IBasePlayerEntity player)
        {
            var entity = BasePlayerEntity.CreateForNet();
            foreach (var property in typeof(IBasePlayerEntity).GetProperties())
            {
                if (property.CanRead && property.CanWrite)
                    property.SetValue(entity, property.GetValue(player));
            }
            entity.Title = entity.Title ?? string.Empty;
            entity.GuildName = entity.GuildName ?? string.Empty;
            entity.AvatarIconId = entity.AvatarIconId ?? string.Empty;
            return entity;
        }
    }
}
