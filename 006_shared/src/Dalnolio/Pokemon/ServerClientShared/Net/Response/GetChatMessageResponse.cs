/*
 * Carries a batch of chat messages as a one-byte count followed by that many MessageEntity bodies,
 * each read and written through PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetChatMessage)]
    public class GetChatMessageResponse : ResponseBodyBase
    {
        public GetChatMessageResponse()
        {
            Messages = new List<MessageEntity>();
        }

        public List<MessageEntity> Messages { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Unpack builds a fresh list, so messages from an earlier unpack are not kept.
            Messages = new List<MessageEntity>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                Messages.Add(PacketUnity.ReadMessageEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            Messages = Messages ?? new List<MessageEntity>();
            // The count is cast to byte, so the list must hold at most 255 messages for the
            // reader's loop to consume exactly what follows.
            writer.Write((byte)Messages.Count);
            foreach (var message in Messages)
            {
                PacketUnity.Write(writer, message);
            }
        }
    }
}
