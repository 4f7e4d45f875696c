/*
 * Tags a request body class with the command codes it serves, handing them unchanged to
 * PacketBodyForAttribute.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net
{
    /// <summary>
    /// for request
    /// </summary>
    internal sealed class RequestBodyForAttribute : PacketBodyForAttribute
    {
        public RequestBodyForAttribute(params CommandCodes[] codes)
            : base(codes)
        {

        }
    }
}
