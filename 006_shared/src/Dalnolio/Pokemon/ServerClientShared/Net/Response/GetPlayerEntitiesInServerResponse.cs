/*
 * Carries a PlayerEntitiesInServer value. It is read with ReadLoginPlayerEntitiesInServer and
 * written with the matching PacketUnity.Write overload.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetPlayerEntitiesInServer)]
    public class GetPlayerEntitiesInServerResponse : ResponseBodyBase
    {
        public GetPlayerEntitiesInServerResponse()
        {
        }

        public PlayerEntitiesInServer Players { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Players = PacketUnity.ReadLoginPlayerEntitiesInServer(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null Players is replaced by a fresh PlayerEntitiesInServer before writing. The
            // response always carries a body, and the property stays non-null after packing.
            Players = Players ?? new PlayerEntitiesInServer();
            PacketUnity.Write(writer, Players);
        }
    }
}
