/*
 * Returns one player's base entity. This single response type serves both information commands
 * listed in its attribute.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetSenderInformation,
        CommandCodes.CGetReciverInformation)]
    public class GetPlayerInformationResponse : ResponseBodyBase
    {
        public GetPlayerInformationResponse()
        {
        }

        public BasePlayerEntity Player { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Player = PacketUnity.ReadBasePlayerEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // The cast to IBasePlayerEntity selects the interface overload of PacketUnity.Write,
            // whose layout ReadBasePlayerEntity reads back on the other side.
            PacketUnity.Write(writer, (IBasePlayerEntity)Player);
        }
    }
}
