/*
 * Returns one guild as a GuildEntity serialized through PacketUnity, the same body for a join
 * request and a guild search.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The guild a player joined (by request or by searching its id).
    /// </summary>
    [ResponseBodyFor(CommandCodes.CRequestJoinGuild, CommandCodes.CSearchGuild)]
    public class SimpleGuildResponse : ResponseBodyBase
    {
        public SimpleGuildResponse()
        {
        }

        public GuildEntity GuildEntity { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The entity is the whole body, so this read consumes everything after the result
            // code.
            this.GuildEntity = PacketUnity.ReadGuildEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            PacketUnity.Write(writer, this.GuildEntity);
        }
    }
}
