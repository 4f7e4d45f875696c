/*
 * Carries the items a destiny tower sweep gave, keyed by template id. On the wire each item is
 * only an id string and a count, so UnpackResponseBody rebuilds each TemplateWithCount from the
 * key it just read.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CSweepDestinyTower)]
    public class SweepDestinyTowerResponse : ResponseBodyBase
    {
        public SweepDestinyTowerResponse()
        {
            Items = new Dictionary<string, TemplateWithCount>();
        }

        /// <summary>
        /// the items the sweep gave, by template id
        /// </summary>
        public Dictionary<string, TemplateWithCount> Items { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.Items = new Dictionary<string, TemplateWithCount>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                var itemId = reader.ReadString();
                this.Items.Add(itemId, new TemplateWithCount { TemplateId = itemId, Count = reader.ReadInt32() });
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            this.Items = this.Items ?? new Dictionary<string, TemplateWithCount>();
            writer.Write((byte)this.Items.Count);
            foreach (var item in this.Items)
            {
                // The id written is Value.TemplateId, not the key, so the two must agree for a
                // round trip to give the same dictionary. A duplicate id in the stream makes Add
                // throw on unpack.
                writer.Write(item.Value.TemplateId);
                writer.Write(item.Value.Count);
            }
        }
    }
}
