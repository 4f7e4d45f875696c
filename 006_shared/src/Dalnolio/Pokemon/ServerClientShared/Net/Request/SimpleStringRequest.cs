/*
 * A body made of a single string, shared by the ten commands in its attribute, such as
 * CSearchFriend and CCreateGuild. What Name holds depends on the command the packet carries.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CUpdatePlayerTitle,
        CommandCodes.CSearchFriend,
        CommandCodes.CExchangeCdKey,
        CommandCodes.CLearnPlayerSkill,
        CommandCodes.CCreateGuild,
        CommandCodes.CSetGuildAnnouncement,
        CommandCodes.CBuyGuildShop,
        CommandCodes.CBuyVipBox,
        CommandCodes.CGetRechargeInfo,
        CommandCodes.CRecordDebugInfo)]
    public class SimpleStringRequest : PacketBodyBase
    {
        /// <summary>
        /// Backing field for Name. It is null until set or unpacked, and the property adds no
        /// checks.
        /// </summary>
        private string name;

        public SimpleStringRequest()
        {
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.Name = reader.ReadString();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Name);
        }
    }
}
