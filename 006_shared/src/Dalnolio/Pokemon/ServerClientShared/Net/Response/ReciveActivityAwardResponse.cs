/*
 * Lists activity rewards: item counts keyed by template id, then Pokemon entities. Each section
 * has its own one-byte count. This class carries no ResponseBodyFor attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    public class ReciveActivityAwardResponse : ResponseBodyBase
    {
        public ReciveActivityAwardResponse()
            : base()
        {
            Items = new Dictionary<string, TemplateWithCount>();
            Pokemons = new List<PokemonEntity>();
        }

        public Dictionary<string, TemplateWithCount> Items { get; set; }

        public List<PokemonEntity> Pokemons { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            // Each item entry is a template-id string followed by an Int32 count.
            byte itemCount = reader.ReadByte();
            for (int i = 0; i < itemCount; ++ i)
            {
                string templateId = reader.ReadString();
                // The template id is read before the object initializer calls ReadInt32, which
                // matches the write order of TemplateId then Count. Dictionary.Add throws
                // ArgumentException if the same template id arrives twice in one body.
                Items.Add(
                    templateId, 
                    new TemplateWithCount { TemplateId = templateId, Count = reader.ReadInt32() });
            }

            byte pokemonCount = reader.ReadByte();
            for (int i = 0; i < pokemonCount; ++i)
            {
                Pokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            // Both section counts are narrowed to a byte to match the ReadByte calls. Each entry
            // is written from Value.TemplateId, not from the dictionary key, and the reader uses
            // it as the key.
            writer.Write((byte)Items.Count);
            foreach (var item in Items)
            {
                writer.Write(item.Value.TemplateId);
                writer.Write(item.Value.Count);
            }

            writer.Write((byte)Pokemons.Count);
            foreach (var pokemon in Pokemons)
            {
                PacketUnity.Write(writer, pokemon);
            }
        }
    }
}
