/*
 * Extends the forge-template reply. The base class's fields are written and read first, then the
 * fusion point and the forged equipment are appended. Both sides must call the base method before
 * handling their own fields.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CForgePlayerEquipment)]
    public class ForgePlayerEquipmentResponse : GetForgePlayerEquipmentTemplateResponse
    {
        public ForgePlayerEquipmentResponse() { }
        public uint FusionPoint { get; set; }
        public PlayerEquipmentEntity Equipment { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            base.UnpackResponseBody(reader);
            this.FusionPoint = reader.ReadUInt32();
            this.Equipment = PacketUnity.ReadPlayerEquipmentEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            base.PackResponseBody(writer);
            writer.Write(this.FusionPoint);

            // A null equipment is replaced by a network placeholder so the reader always finds an
            // entity after FusionPoint.
            this.Equipment = this.Equipment ?? PlayerEquipmentEntity.CreateForNet();
            PacketUnity.Write(writer, this.Equipment);
        }
    }
}
