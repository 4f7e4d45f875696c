/*
 * Returns one unsigned 32-bit number before a room is created, the whole body after the result
 * code.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CPerpareForCreateRoom)]
    public class SimpleUInt32Response : ResponseBodyBase
    {
        public SimpleUInt32Response()
        {
        }

        public uint Number { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Read as UInt32, matching the uint overload Pack writes with.
            this.Number = reader.ReadUInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Number);
        }
    }
}
