/*
 * Returns two player equipment entities and a 64-bit money value, packing and unpacking them in
 * the same order.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CInheritRelic)]
    public class InheritRelicResponse : ResponseBodyBase
    {
        public InheritRelicResponse()
        {
        }

        public PlayerEquipmentEntity FromEquipment { get; set; }

        public PlayerEquipmentEntity ToEquipment { get; set; }

        public ulong GameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Both entities use the same PacketUnity reader, so nothing in the stream tells them
            // apart. Only their position decides which one becomes FromEquipment and which becomes
            // ToEquipment.
            this.FromEquipment = PacketUnity.ReadPlayerEquipmentEntity(reader);
            this.ToEquipment = PacketUnity.ReadPlayerEquipmentEntity(reader);
            this.GameMoney = reader.ReadUInt64();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            PacketUnity.Write(writer, this.FromEquipment);
            PacketUnity.Write(writer, this.ToEquipment);
            // GameMoney follows both entities, so it can only be read once both have been fully
            // consumed.
            writer.Write(this.GameMoney);
        }
    }
}
