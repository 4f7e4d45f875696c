/*
 * Carries the reply to an equipment fusion: the player's fusion point afterwards and the
 * equipments it gave. The list goes on the wire as a one-byte count followed by each entity, and
 * is read back in the same order.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CFusionPlayerEquipment)]
    public class FusionPlayerEquipmentResponse : ResponseBodyBase
    {
        public FusionPlayerEquipmentResponse()
        {
            Equipments = new List<PlayerEquipmentEntity>();
        }

        /// <summary>
        /// the player's fusion point after the fusion
        /// </summary>
        public uint FusionPoint { get; set; }

        /// <summary>
        /// the equipments the fusion gave
        /// </summary>
        public List<PlayerEquipmentEntity> Equipments { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.FusionPoint = reader.ReadUInt32();
            // A fresh list replaces whatever the property held, so unpacking never adds to older
            // entries.
            this.Equipments = new List<PlayerEquipmentEntity>();
            // The count is a single byte, so a reply holds at most 255 equipments.
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.Equipments.Add(PacketUnity.ReadPlayerEquipmentEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.FusionPoint);
            this.Equipments = this.Equipments ?? new List<PlayerEquipmentEntity>();
            // The list must hold at most 255 equipments for its count to fit in the single byte
            // written here.
            writer.Write((byte)this.Equipments.Count);
            foreach (var equipment in this.Equipments)
            {
                PacketUnity.Write(writer, equipment);
            }
        }
    }
}
