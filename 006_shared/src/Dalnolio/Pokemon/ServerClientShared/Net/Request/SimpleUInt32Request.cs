/*
 * Unsigned 32-bit body for CSetJoinGuildCondition and CInviciblePlayerInGroupCompetition; the
 * field is named value but exposed as Number, and it is the only thing packed or unpacked.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CSetJoinGuildCondition, CommandCodes.CInviciblePlayerInGroupCompetition)]
    public class SimpleUInt32Request : PacketBodyBase
    {
        private uint value;

        public SimpleUInt32Request()
        {
        }

        public uint Number
        {
            get { return this.value; }
            set { this.value = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Number = reader.ReadUInt32();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Number);
        }
    }
}
