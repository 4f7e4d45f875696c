/*
 * Carries the id of a guild member and a title operation for CChangePostTitle, sent as a Guid
 * followed by one byte.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CChangePostTitle)]
    public class ChangePostTitleRequest : PacketBodyBase
    {
        public ChangePostTitleRequest()
        {
        }

        /// <summary>
        /// the guild member whose title changes
        /// </summary>
        public Guid Id { get; set; }

        public ChangeTitleOfGuildMember PostOperation { get; set; }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Id = reader.ReadGuid();
            // The operation travels as a single byte, so ChangeTitleOfGuildMember values must fit
            // 0 to 255. The cast does not check that the byte names a defined value.
            this.PostOperation = (ChangeTitleOfGuildMember)reader.ReadByte();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Id);
            writer.Write((byte)this.PostOperation);
        }
    }
}
