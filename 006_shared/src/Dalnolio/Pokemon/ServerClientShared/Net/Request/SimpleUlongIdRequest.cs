/*
 * Single ulong id body reused by five commands, including CReadMail, CEnterRoom and CSearchGuild;
 * PackBody writes Id and UnpackBody reads it back as a UInt64.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CReadMail,
        CommandCodes.CGetMailAttachments,
        CommandCodes.CCancelRoom,
        CommandCodes.CEnterRoom,
        CommandCodes.CSearchGuild)]
    public class SimpleUlongIdRequest : PacketBodyBase
    {
        private ulong id;

        public SimpleUlongIdRequest()
        {
        }

        public ulong Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Id = reader.ReadUInt64();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Id);
        }
    }
}
