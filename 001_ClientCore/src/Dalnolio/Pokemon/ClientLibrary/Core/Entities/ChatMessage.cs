/*
 * Holds one chat message on the client. It is built either from a message the server sent, with
 * its sender converted to a client BasePlayer, or from a message the local player just sent. A
 * locally sent message is stamped with the current player and the calculated server time.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 聊天消息(客户端实体)
    /// </summary>
    public class ChatMessage : IMessageEntity<IBasePlayerEntity>
    {
        /// <summary>
        /// Private, so instances come from the two factories, and each factory fills every
        /// property.
        /// </summary>
        private ChatMessage()
        { }

        /// <summary>
        /// 从服务器下发的消息生成
        /// </summary>
        public static ChatMessage FromServer(MessageEntity serverEntity)
        {
            // Copies the server message's fields as they are; only the sender goes through
            // BasePlayer.FromServer.
            return new ChatMessage
            {
                Sender = BasePlayer.FromServer(serverEntity.Sender),
                ReceiverId = serverEntity.ReceiverId,
                SendTime = serverEntity.SendTime,
                Channel = serverEntity.Channel,
                Message = serverEntity.Message,
            };
        }

        /// <summary>
        /// 本地刚发出的消息: 发送者为当前玩家, 发送时间为当前服务器时间
        /// </summary>
        public static ChatMessage CreateForLocalSent(ChatChannel channel, string message, Guid receiverId)
        {
            // Needs ClientApplication and GameManager set up before the call, because it reads the
            // current player and asks the server timer for the time. SendTime is therefore
            // calculated server time, not the device clock.
            return new ChatMessage
            {
                Sender = ClientApplication.Instance.CurrentPlayer,
                ReceiverId = receiverId,
                SendTime = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime(),
                Channel = channel,
                Message = message,
            };
        }

        /// <summary>
        /// Always true for this client-side entity.
        /// </summary>
        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 发送者
        /// </summary>
        public IBasePlayerEntity Sender { get; set; }

        /// <summary>
        /// 接收者Id(私聊时有效)
        /// </summary>
        public Guid ReceiverId { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// 频道
        /// </summary>
        public ChatChannel Channel { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }
    }
}
