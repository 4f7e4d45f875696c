/*
 * Returns two 32-bit values and an updated player equipment entity, written as Honor, FusionPoint,
 * then the entity. The entity layout comes from the PacketUnity helpers used on both sides.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CHonorForgePlayerEquipment)]
    public class HonorForgePlayerEquipmentResponse : ResponseBodyBase
    {
        public HonorForgePlayerEquipmentResponse()
        {
        }

        public uint Honor { get; set; }

        public uint FusionPoint { get; set; }

        public PlayerEquipmentEntity Equipment { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.Honor = reader.ReadUInt32();
            this.FusionPoint = reader.ReadUInt32();
            // The entity must be read after both uint values, matching the order in
            // PackResponseBody.
            this.Equipment = PacketUnity.ReadPlayerEquipmentEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Honor);
            writer.Write(this.FusionPoint);
            PacketUnity.Write(writer, this.Equipment);
        }
    }
}
