/*
 * Transfers the player's mail list as a one-byte count followed by each mail entity, serialized
 * through PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetMails)]
    public class GetMailListResponse : ResponseBodyBase
    {
        public GetMailListResponse()
        {
            MailList = new List<MailEntity>();
        }

        public List<MailEntity> MailList { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Up to 255 mails fit this byte count. Each one is appended to the list the
            // constructor created.
            var countOfMail = reader.ReadByte();
            for (int index = 0; index < countOfMail; index++)
            {
                MailEntity newMail = PacketUnity.ReadMailEntity(reader);
                MailList.Add(newMail);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Writing the count as a byte means MailList must hold no more than 255 entries for
            // the reader to stay in step.
            writer.Write((byte)MailList.Count);
            foreach (var item in MailList)
            {
                PacketUnity.Write(writer, item);
            }
        }
    }
}
