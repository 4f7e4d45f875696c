/*
 * One-byte count body reused by CGetRecommendFriends, CNormalGacha and CRareGacha; the value is
 * limited to 0 to 255 and is the whole body.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(
        CommandCodes.CGetRecommendFriends,
        CommandCodes.CNormalGacha,
        CommandCodes.CRareGacha)]
    public class SimpleCountRequest : PacketBodyBase
    {
        private byte count;

        public SimpleCountRequest()
        {
        }

        public byte Count
        {
            get { return this.count; }
            set { this.count = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Count = reader.ReadByte();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Count);
        }
    }
}
