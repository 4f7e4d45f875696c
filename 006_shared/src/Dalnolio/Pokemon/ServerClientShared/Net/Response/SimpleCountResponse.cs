/*
 * Answers a friend application with a single byte count, which is the whole body after the result
 * code.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CApplyFriend)]
    public class SimpleCountResponse : ResponseBodyBase
    {
        public SimpleCountResponse()
        {
        }

        public byte Count { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // This is one byte, so values run from 0 to 255.
            this.Count = reader.ReadByte();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Count);
        }
    }
}
