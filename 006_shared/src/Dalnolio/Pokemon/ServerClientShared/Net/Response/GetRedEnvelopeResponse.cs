/*
 * Reports the award from a red envelope: real money, game money and added items, in that order on
 * the wire.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetRedEnvelope)]
    public class GetRedEnvelopeResponse : ResponseBodyBase
    {
        public GetRedEnvelopeResponse()
        {
        }

        public AwardFromRedEnvelope AwardFromRedEnvelope { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Unpack always builds a new award object. It fills the fields in the order Pack
            // writes them: 32-bit real money, 64-bit game money, then items.
            AwardFromRedEnvelope = new AwardFromRedEnvelope();
            AwardFromRedEnvelope.RealMoneyAddition = reader.ReadUInt32();
            AwardFromRedEnvelope.GameMoneyAddition = reader.ReadUInt64();
            AwardFromRedEnvelope.ItemsAddition = PacketUnity.ReadAddItems(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null award is replaced by a new AwardFromRedEnvelope, so packing writes the values
            // a freshly constructed award holds.
            AwardFromRedEnvelope = AwardFromRedEnvelope ?? new AwardFromRedEnvelope();
            writer.Write(AwardFromRedEnvelope.RealMoneyAddition);
            writer.Write(AwardFromRedEnvelope.GameMoneyAddition);
            PacketUnity.Write(writer, AwardFromRedEnvelope.ItemsAddition);
        }
    }
}
