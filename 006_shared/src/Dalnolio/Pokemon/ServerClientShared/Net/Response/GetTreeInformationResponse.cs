/*
 * Sends a set of trees keyed by id as a one-byte count followed by each tree entity. On read, each
 * decoded entity is keyed by its own Id, so keys are never written to the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGetTreeInformation)]
    public class GetTreeInformationResponse : ResponseBodyBase
    {
        public GetTreeInformationResponse()
        {
            Trees = new Dictionary<Guid, TreeEntity>();
        }

        public Dictionary<Guid,TreeEntity> Trees { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The count is a single byte, so at most 255 trees can be described.
            byte count = reader.ReadByte();
            for (int i = 0; i < count; ++i)
            {
                TreeEntity entity = PacketUnity.ReadTreeEntity(reader);
                // Add throws if two decoded trees share an Id, and entries already in the
                // dictionary before reading are kept.
                Trees.Add(entity.Id, entity);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Count must stay under 256 for this one-byte prefix to match the entities written
            // after it, and each key must equal its entity's Id for the reader to rebuild the same
            // dictionary.
            writer.Write((byte)Trees.Count);
            foreach (KeyValuePair<Guid, TreeEntity> pair in Trees)
            {
                PacketUnity.Write(writer, pair.Value);
            }
        }
    }
}
