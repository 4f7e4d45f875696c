/*
 * Returns recharge order details as four strings: SDK order number, custom order number, access
 * key and submit time. They are written and read in that fixed order.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetRechargeInfo)]
    public class GetRechargeInfoResponse : ResponseBodyBase
    {
        public GetRechargeInfoResponse()
        {
        }

        public string SDKOrderNumber { get; set; }

        public string CustomOrderNumber { get; set; }

        public string AccessKey { get; set; }

        /// <summary>
        /// SubmitTime travels as a plain string; no date parsing or formatting happens here.
        /// </summary>
        public string SubmitTime { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            SDKOrderNumber = reader.ReadString();
            CustomOrderNumber = reader.ReadString();
            AccessKey = reader.ReadString();
            SubmitTime = reader.ReadString();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // These four writes must keep the same order as Unpack, since the strings carry no
            // field tags to tell them apart.
            writer.Write(SDKOrderNumber);
            writer.Write(CustomOrderNumber);
            writer.Write(AccessKey);
            writer.Write(SubmitTime);
        }
    }
}
