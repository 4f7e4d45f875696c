/*
 * Body for CRefreshPlayerEquipment: the equipment Guid and a single byte named LockedAttributeTag,
 * packed and unpacked in that order.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CRefreshPlayerEquipment)]
    public class RefreshPlayerEquipmentRequest : PacketBodyBase
    {
        private Guid equipmentId;
        private byte lockedAttributeTag;

        public RefreshPlayerEquipmentRequest()
        {
        }

        public Guid EquipmentId
        {
            get { return this.equipmentId; }
            set { this.equipmentId = value; }
        }

        public byte LockedAttributeTag
        {
            get { return this.lockedAttributeTag; }
            set { this.lockedAttributeTag = value; }
        }

        /// <summary>
        /// The tag travels as a raw byte with no check here, so any value from 0 to 255 reaches the
        /// receiver; the Guid must be read first to match PackBody.
        /// </summary>
        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.EquipmentId = reader.ReadGuid();
            this.LockedAttributeTag = reader.ReadByte();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.EquipmentId);
            writer.Write(this.LockedAttributeTag);
        }
    }
}
