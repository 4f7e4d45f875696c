/*
 * Chat message data: the sender's full public player data, the receiver's id, the send time, the
 * channel and the text. All of them are plain settable properties, and IsClientEntity is fixed to
 * false.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;

    using Dalnolio.Pokemon.ServerClientShared.Definations;

    /// <summary>
    /// Chat message
    /// </summary>
    public class MessageEntity : IMessageEntity<BasePlayerEntity>
    {
        public bool IsClientEntity
        {
            get { return false; }
        }

        public BasePlayerEntity Sender { get; set; }

        public Guid ReceiverId { get; set; }

        public DateTime SendTime { get; set; }

        public ChatChannel Channel { get; set; }

        public string Message { get; set; }
    }
}
