/*
 * Body for CUploadPlayerAvatar carrying raw image bytes behind an Int32 length prefix.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CUploadPlayerAvatar)]
    public class UploadPlayerAvatarRequest : PacketBodyBase
    {
        private byte[] imageBytes;

        public UploadPlayerAvatarRequest()
        {
        }

        public byte[] ImageBytes
        {
            get { return this.imageBytes; }
            set { this.imageBytes = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            // The prefix tells ReadBytes how many bytes follow; PackBody writes it from the array
            // length.
            var length = reader.ReadInt32();
            this.ImageBytes = reader.ReadBytes(length);
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            // A null array is replaced with an empty one and stored back in the property, so a
            // null image goes out as length 0 with no bytes.
            this.ImageBytes = this.ImageBytes ?? new byte[0];
            writer.Write(this.ImageBytes.Length);
            writer.Write(this.ImageBytes);
        }
    }
}
