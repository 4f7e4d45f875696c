namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The answer to using an item: the client works out the effect itself (ItemOperator.UseItems).
    /// </summary>
    [ResponseBodyFor(CommandCodes.CUseItems)]
    public class UseItemsResponse : ResponseBodyBase
    {
        /// <summary>
        /// The body is empty on both sides. Anything written in PackResponseBody must also be read
        /// back in UnpackResponseBody.
        /// </summary>
        public UseItemsResponse()
        {
        }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
        }
    }
}
