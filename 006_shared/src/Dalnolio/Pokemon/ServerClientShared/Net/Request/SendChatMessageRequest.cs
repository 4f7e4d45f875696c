/*
 * Carries a chat message for CSendChatMessage: the sender and receiver Guids, the channel as one
 * byte, then the message text. UnpackBody reads them back in the order they were written.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CSendChatMessage)]
    public class SendChatMessageRequest : PacketBodyBase
    {
        public SendChatMessageRequest()
        {
        }

        public Guid SenderId { get; set; }

        public Guid ReciverId { get; set; }

        public ChatChannel Channel { get; set; }

        public string Message { get; set; }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.SenderId = reader.ReadGuid();
            this.ReciverId = reader.ReadGuid();
            // The channel travels as a single byte. The cast accepts any byte without checking
            // that ChatChannel defines it.
            this.Channel = (ChatChannel)reader.ReadByte();
            this.Message = reader.ReadString();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.SenderId);
            writer.Write(this.ReciverId);
            writer.Write((byte)this.Channel);
            writer.Write(this.Message);
        }
    }
}
