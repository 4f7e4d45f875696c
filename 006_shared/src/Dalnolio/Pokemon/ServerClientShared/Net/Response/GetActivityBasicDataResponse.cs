/*
 * Returns the activities' basic data for CGetActivityBasicData as a single string; both overrides
 * move just that one string.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGetActivityBasicData)]
    public class GetActivityBasicDataResponse : ResponseBodyBase
    {
        public GetActivityBasicDataResponse()
        {
        }

        /// <summary>
        /// the activities' basic data, as json
        /// </summary>
        public string DataString { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Any parsing of the string is left to the caller; this body only reads it as raw
            // text.
            DataString = reader.ReadString();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(DataString);
        }
    }
}
