/*
 * Carries recommended guild entities, written as a one-byte count and then each guild through
 * PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetRecommendGuilds)]
    public class GetRecommendGuildsResponse : ResponseBodyBase
    {
        public GetRecommendGuildsResponse()
        {
        }

        /// <summary>
        /// Null until Unpack assigns it, Pack fills it, or a caller sets it; the constructor leaves
        /// it unset.
        /// </summary>
        public List<GuildEntity> RecommendGuildEntities { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // A fresh list is built on every read, so entries never carry over from an earlier
            // Unpack.
            RecommendGuildEntities = new List<GuildEntity>();
            byte count = reader.ReadByte();
            for (int index = 0; index < count; index++)
            {
                RecommendGuildEntities.Add(PacketUnity.ReadGuildEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Null becomes an empty list, giving a count of 0. The byte count allows at most 255
            // guilds.
            RecommendGuildEntities = RecommendGuildEntities ?? new List<GuildEntity>();
            writer.Write((byte)RecommendGuildEntities.Count);
            foreach (var recommendGuild in RecommendGuildEntities)
            {
                PacketUnity.Write(writer, recommendGuild);
            }
        }
    }
}
