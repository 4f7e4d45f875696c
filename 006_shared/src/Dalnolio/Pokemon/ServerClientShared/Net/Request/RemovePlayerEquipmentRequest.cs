/*
 * Body for CRemovePlayerEquipment that carries only which PlayerEquipmentPart is meant.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CRemovePlayerEquipment)]
    public class RemovePlayerEquipmentRequest : PacketBodyBase
    {
        private PlayerEquipmentPart part;

        public RemovePlayerEquipmentRequest()
        {
        }

        public PlayerEquipmentPart Part
        {
            get { return this.part; }
            set { this.part = value; }
        }

        /// <summary>
        /// Reads one byte and casts it to PlayerEquipmentPart with no range check, so a byte
        /// without a matching enum member still yields a value of that enum type.
        /// </summary>
        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Part = (PlayerEquipmentPart)reader.ReadByte();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Part);
        }
    }
}
