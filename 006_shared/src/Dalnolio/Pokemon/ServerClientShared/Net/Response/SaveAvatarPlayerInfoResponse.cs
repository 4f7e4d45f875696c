/*
 * Returns the server time recorded for a saved avatar, the single DateTime field of the body.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CSaveAvatarPlayerInfo)]
    public class SaveAvatarPlayerInfoResponse : ResponseBodyBase
    {
        public SaveAvatarPlayerInfoResponse()
        {
        }

        /// <summary>
        /// the server time of the avatar's upload (the player's UploadAvatarTime)
        /// </summary>
        public DateTime UploadServerTime { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // It is read with ReadDateTime to match the DateTime overload Pack writes with.
            // Nothing follows it.
            this.UploadServerTime = reader.ReadDateTime();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.UploadServerTime);
        }
    }
}
