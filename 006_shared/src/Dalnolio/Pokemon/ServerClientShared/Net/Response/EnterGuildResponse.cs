/*
 * Serializes the guild-entry reply as nested flags: CanEnterGuild gates HasGuild, which gates the
 * guild entity. A refused entry is therefore one byte, while a member with a guild sends two flags
 * and then the entity.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response {
    [ResponseBodyFor(CommandCodes.CEnterGuild)]
    public class EnterGuildResponse : ResponseBodyBase {
        public EnterGuildResponse() { }
        public GuildEntity GuildEntity { get; set; }
        public bool HasGuild { get; set; }
        public bool CanEnterGuild { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader) {
            this.CanEnterGuild = reader.ReadBoolean();
            if (this.CanEnterGuild) {
                this.HasGuild = reader.ReadBoolean();
                // When either flag is false, GuildEntity keeps whatever value it already had,
                // which is null on a fresh object.
                if (this.HasGuild)
                    this.GuildEntity = PacketUnity.ReadGuildEntity(reader);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer) {
            writer.Write(this.CanEnterGuild);
            if (this.CanEnterGuild) {
                writer.Write(this.HasGuild);
                if (this.HasGuild)
                    PacketUnity.Write(writer, this.GuildEntity);
            }
        }
    }
}
