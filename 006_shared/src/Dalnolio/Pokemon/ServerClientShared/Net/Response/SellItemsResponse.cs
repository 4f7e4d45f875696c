namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The answer to selling items: the client works out the money itself (ItemOperator.SellItems).
    /// </summary>
    [ResponseBodyFor(CommandCodes.CSellItems)]
    public class SellItemsResponse : ResponseBodyBase
    {
        public SellItemsResponse()
        {
        }

        /// <summary>
        /// Both methods stay empty, so the body is only the inherited result code.
        /// </summary>
        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
        }
    }
}
