/*
 * Single-bool body tied by the attribute to CGetRecommendGenerateRooms; PackBody writes BoolValue
 * and UnpackBody reads it back, so the body holds just that one value.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CGetRecommendGenerateRooms)]
    public class SimpleBooleanRequest : PacketBodyBase
    {
        private bool boolValue;

        public SimpleBooleanRequest()
        {
        }

        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.BoolValue = reader.ReadBoolean();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.BoolValue);
        }
    }
}
