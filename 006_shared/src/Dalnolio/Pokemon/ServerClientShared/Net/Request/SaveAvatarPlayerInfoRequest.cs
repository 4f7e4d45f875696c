/*
 * Carries an icon id string and an IsDefault flag for CSaveAvatarPlayerInfo, packed and unpacked
 * in that order.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CSaveAvatarPlayerInfo)]
    public class SaveAvatarPlayerInfoRequest : PacketBodyBase
    {
        public SaveAvatarPlayerInfoRequest()
        {
        }

        public string IconId { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// The order must mirror PackBody: the string first, then the single boolean.
        /// </summary>
        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.IconId = reader.ReadString();
            this.IsDefault = reader.ReadBoolean();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.IconId);
            writer.Write(this.IsDefault);
        }
    }
}
