/*
 * Extends the base forge-template response by appending RealMoney after the base body.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CRefreshForgePlayerEquipmentTemplate)]
    public class RefreshForgePlayerEquipmentTemplateResponse : GetForgePlayerEquipmentTemplateResponse 
    {
        public RefreshForgePlayerEquipmentTemplateResponse()
            : base()
        {
        }
        
        public UInt32 RealMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            // The base body must come first in both directions, so RealMoney is the last 32-bit
            // value on the wire.
            base.UnpackResponseBody(reader);
            RealMoney = reader.ReadUInt32();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            base.PackResponseBody(writer);
            writer.Write(RealMoney);
        }
    }
}
