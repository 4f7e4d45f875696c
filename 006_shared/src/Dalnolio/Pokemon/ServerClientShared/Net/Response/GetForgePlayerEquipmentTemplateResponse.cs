/*
 * Describes a forged player equipment: its template id, its random attributes keyed by fight
 * attribute type, and its relic attributes keyed by template id. Each dictionary goes on the wire
 * as a one-byte count followed by its values, and Unpack rebuilds the keys from fields inside each
 * value.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CGetForgePlayerEquipmentTemplate)]
    public class GetForgePlayerEquipmentTemplateResponse : ResponseBodyBase
    {
        public GetForgePlayerEquipmentTemplateResponse()
        {
            RandomAttributes = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();
            RelicAttributes = new Dictionary<string, RelicAttribute>();
        }

        public string EquipmentTemplateId { get; set; }
        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> RandomAttributes { get; set; }
        public Dictionary<string, RelicAttribute> RelicAttributes { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            EquipmentTemplateId = reader.ReadString();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                var attribute = reader.ReadPlayerEquipmentAttribute();
                // Dictionary.Add throws on a repeated key, so two attributes of the same type in
                // one body make the unpack fail.
                RandomAttributes.Add(attribute.Type, attribute);
            }
            count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                var attribute = reader.ReadRelicAttribute();
                RelicAttributes.Add(attribute.TemplateId, attribute);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(EquipmentTemplateId);
            writer.Write((byte)RandomAttributes.Count);
            // Only the values are written. The key is not sent because the reader takes it from
            // attribute.Type or attribute.TemplateId.
            foreach (var attribute in RandomAttributes.Values)
                writer.Write(attribute);
            writer.Write((byte)RelicAttributes.Count);
            foreach (var attribute in RelicAttributes.Values)
                writer.Write(attribute);
        }
    }
}
