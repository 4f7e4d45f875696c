/*
 * Polls what changed for the player: a status entity, the fight records and the player's changes
 * after them, a byte-counted list of red envelope entities and an activity data string. Pack
 * replaces each null entity or list with an empty one so every position on the wire is filled, and
 * Unpack reads them back in the same order.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// What changed for the player in the background since the last poll.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CGetStatusChange)]
    public class StatusChangeResponse : ResponseBodyBase
    {
        public StatusChangeResponse()
        {
            RedEnvelopEntities = new List<RedEnvelopEntity>();
        }

        public StatusEntity StatusEntity { get; set; }

        /// <summary>
        /// the fights fought automatically since the last poll
        /// </summary>
        public MutipleFightRecord Record { get; set; }

        public PlayerChangesAfterFight PlayerChangesAfterFight { get; set; }

        public List<RedEnvelopEntity> RedEnvelopEntities { get; set; }

        public string ActivityBasicDataString { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.StatusEntity = PacketUnity.ReadStatusEntity(reader);
            this.Record = PacketUnity.ReadMutipleFightRecord(reader);
            this.PlayerChangesAfterFight = PacketUnity.ReadPlayerChangesAfterFight(reader);
            // The list is rebuilt on each unpack, so envelopes from an earlier poll do not stay.
            this.RedEnvelopEntities = new List<RedEnvelopEntity>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                this.RedEnvelopEntities.Add(PacketUnity.ReadRedEnvelopEntity(reader));
            }
            // The activity string comes last, after the envelope loop, so the envelope count must
            // match the entities written for this string to be read correctly.
            this.ActivityBasicDataString = reader.ReadString();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // StatusEntity.CreateForNet supplies the empty status when none was set.
            this.StatusEntity = this.StatusEntity ?? StatusEntity.CreateForNet();
            PacketUnity.Write(writer, this.StatusEntity);
            this.Record = this.Record ?? new MutipleFightRecord();
            PacketUnity.Write(writer, this.Record);
            this.PlayerChangesAfterFight = this.PlayerChangesAfterFight ?? new PlayerChangesAfterFight();
            PacketUnity.Write(writer, this.PlayerChangesAfterFight);
            this.RedEnvelopEntities = this.RedEnvelopEntities ?? new List<RedEnvelopEntity>();
            // At most 255 envelopes fit the one-byte count.
            writer.Write((byte)this.RedEnvelopEntities.Count);
            foreach (var redEnvelope in this.RedEnvelopEntities)
            {
                PacketUnity.Write(writer, redEnvelope);
            }
            writer.Write(this.ActivityBasicDataString);
        }
    }
}
