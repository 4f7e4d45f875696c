/*
 * One-byte body shared by CSetOnlineFightSellEquipment and CBuyGameMoney; PackBody writes Value
 * and UnpackBody reads it, so both commands carry a number from 0 to 255.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CSetOnlineFightSellEquipment, CommandCodes.CBuyGameMoney)]
    public class SimpleByteRequest : PacketBodyBase
    {
        private byte value;

        public SimpleByteRequest()
        {
        }

        public byte Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Value = reader.ReadByte();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Value);
        }
    }
}
