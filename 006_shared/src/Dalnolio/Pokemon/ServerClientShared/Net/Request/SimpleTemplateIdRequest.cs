/*
 * Body holding one template id string, shared by CGetReciverInformation, CUseItems, CLevelUpJewel
 * and CHonorForgePlayerEquipment; the string is the only field PackBody writes and UnpackBody
 * reads.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CGetReciverInformation,
        CommandCodes.CUseItems,
        CommandCodes.CLevelUpJewel,
        CommandCodes.CHonorForgePlayerEquipment)]
    public class SimpleTemplateIdRequest : PacketBodyBase
    {
        private string templateId;

        public SimpleTemplateIdRequest()
        {
        }

        public string TemplateId
        {
            get { return this.templateId; }
            set { this.templateId = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.TemplateId = reader.ReadString();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.TemplateId);
        }
    }
}
