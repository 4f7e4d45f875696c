/*
 * A chat message from a sender of type TSender to one receiver Guid, on a ChatChannel, with a send
 * time.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IMessageEntity<TSender> : IEntity
    {
        TSender Sender { get; set; }
        Guid ReceiverId { get; set; }
        DateTime SendTime { get; set; }
        ChatChannel Channel { get; set; }
        string Message { get; set; }
    }
}
