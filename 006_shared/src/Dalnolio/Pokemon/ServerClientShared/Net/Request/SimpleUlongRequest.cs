/*
 * Body for CQueryGenerateRoom holding one ulong RoomId, written by PackBody and read by UnpackBody
 * as a UInt64.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CQueryGenerateRoom)]
    public class SimpleUlongRequest : PacketBodyBase
    {
        private ulong roomId;

        public SimpleUlongRequest()
        {
        }

        public ulong RoomId
        {
            get { return this.roomId; }
            set { this.roomId = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.RoomId = reader.ReadUInt64();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.RoomId);
        }
    }
}
