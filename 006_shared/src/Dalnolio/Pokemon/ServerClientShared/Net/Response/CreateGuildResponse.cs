/*
 * Carries the result of creating a guild: the new guild entity followed by the player's remaining
 * real money, in the same order both ways.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CCreateGuild)]
    public class CreateGuildResponse : ResponseBodyBase
    {
        public CreateGuildResponse() { }
        public GuildEntity GuildEntity { get; set; }
        public uint RealMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            GuildEntity = PacketUnity.ReadGuildEntity(reader);
            RealMoney = reader.ReadUInt32();
        }
        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // GuildEntity is passed to PacketUnity.Write as it stands, with no empty default
            // substituted.
            PacketUnity.Write(writer, GuildEntity);
            writer.Write(RealMoney);
        }
    }
}
