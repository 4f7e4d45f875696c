/*
 * Returns the items got from opening treasure boxes as a one-byte count followed by pairs of a
 * template id string and an Int32 count.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.COpenTreasureBox)]
    public class OpenTreasureBoxResponse : ResponseBodyBase
    {
        public OpenTreasureBoxResponse() : base()
        {
            Items = new Dictionary<string, TemplateWithCount>();
        }

        /// <summary>
        /// the items got from the boxes, by template id
        /// </summary>
        public Dictionary<string, TemplateWithCount> Items { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Items = new Dictionary<string, TemplateWithCount>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                var itemId = reader.ReadString();
                // The key and TemplateId come from the same string, and Add throws if one id
                // appears twice in a body.
                Items.Add(itemId, new TemplateWithCount { TemplateId = itemId, Count = reader.ReadInt32() });
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            Items = Items ?? new Dictionary<string, TemplateWithCount>();
            writer.Write((byte)Items.Count);
            foreach (var item in Items)
            {
                // The dictionary key is not written. The template id inside the value is written
                // instead, and the reader keys by it. For one entry "potion" with count 3, this
                // writes count 1, then "potion", then 3.
                writer.Write(item.Value.TemplateId);
                writer.Write(item.Value.Count);
            }
        }
    }
}
