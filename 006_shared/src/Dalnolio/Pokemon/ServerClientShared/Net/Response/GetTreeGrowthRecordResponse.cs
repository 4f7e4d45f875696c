/*
 * Carries one tree growth record in a response body, reading and writing it through the shared
 * PacketUnity helpers so both directions use the same layout.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGetTreeGrowthRecord)]
    public class GetTreeGrowthRecordResponse : ResponseBodyBase
    {
        public GetTreeGrowthRecordResponse()
        {
        }

        public TreeGrowthEntity GrowthRecord { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Reading replaces any record already held, and pack and unpack must stay paired on
            // the same PacketUnity entity layout.
            GrowthRecord = PacketUnity.ReadTreeGrowthEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            PacketUnity.Write(writer, GrowthRecord);
        }
    }
}
