/*
 * Body for CLevelUpRelic: one target equipment Guid followed by a byte-prefixed list of consumed
 * equipment Guids. PackBody writes the Guid, the count and each listed Guid, and UnpackBody reads
 * them back in that order.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CLevelUpRelic)]
    public class LevelUpRelicRequest : PacketBodyBase
    {
        private Guid equipmentId;
        private List<Guid> consumeEquipmentIds;

        public LevelUpRelicRequest()
        {
            // Starts empty so UnpackBody has a list to add to and PackBody can write a count of
            // zero when nothing is consumed.
            this.ConsumeEquipmentIds = new List<System.Guid>();
        }

        public Guid EquipmentId
        {
            get { return this.equipmentId; }
            set { this.equipmentId = value; }
        }

        public List<Guid> ConsumeEquipmentIds
        {
            get { return this.consumeEquipmentIds; }
            set { this.consumeEquipmentIds = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.EquipmentId = reader.ReadGuid();
            // The count is one byte, so up to 255 Guids fit; each one read is appended to the
            // current list.
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.ConsumeEquipmentIds.Add(reader.ReadGuid());
            }
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.EquipmentId);
            writer.Write((byte)this.ConsumeEquipmentIds.Count);
            foreach (var id in this.ConsumeEquipmentIds)
            {
                writer.Write(id);
            }
        }
    }
}
