/*
 * Single Int32 body for CFinishTutorial, exposed as SerialNumber; PackBody and UnpackBody move
 * just that one signed 32-bit value.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CFinishTutorial)]
    public class SimpleInt32Request : PacketBodyBase
    {
        private int serialNumber;

        public SimpleInt32Request()
        {
        }

        public int SerialNumber
        {
            get { return this.serialNumber; }
            set { this.serialNumber = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.SerialNumber = reader.ReadInt32();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.SerialNumber);
        }
    }
}
