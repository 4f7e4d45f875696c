/*
 * Frames every response body as a result code followed by the subclass's own fields. PackBody and
 * UnpackBody are sealed, so subclasses only supply the field part.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// A response body: the result of the request, then the response's own fields.
    /// </summary>
    public abstract class ResponseBodyBase : PacketBodyBase
    {
        public GameErrorCode Result { get; set; }

        protected abstract void PackResponseBody(IByteStreamSerializer writer);
        protected abstract void UnpackResponseBody(IByteStreamSerializer reader);

        protected sealed override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(Result);
            PackResponseBody(writer);
        }

        protected sealed override void UnpackBody(IByteStreamSerializer reader)
        {
            // The code comes off the wire as a UInt32 and is cast to GameErrorCode before the
            // subclass reads its fields.
            Result = (GameErrorCode)reader.ReadUInt32();
            UnpackResponseBody(reader);
        }
    }
}
