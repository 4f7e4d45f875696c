/*
 * Returns the time a countdown gift was awarded as a single DateTime, which is the whole body
 * after the base result code.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System;

    [ResponseBodyFor(CommandCodes.CGetCountdownGift)]
    public class GetCountdownGiftResponse : ResponseBodyBase
    {
        public GetCountdownGiftResponse()
        {
        }

        /// <summary>
        /// when the gift was awarded (server time)
        /// </summary>
        public DateTime AwardTime { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            AwardTime = reader.ReadDateTime();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // This uses the writer's DateTime overload, the form ReadDateTime in Unpack reads
            // back.
            writer.Write(AwardTime);
        }
    }
}
