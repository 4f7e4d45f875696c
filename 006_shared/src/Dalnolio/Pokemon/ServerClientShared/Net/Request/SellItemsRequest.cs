/*
 * Body for CSellItems: a byte count followed by TemplateId and Count pairs. PackBody writes each
 * pair as a string then an Int32, and UnpackBody rebuilds TemplateWithCount objects in that order.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.CSellItems)]
    public class SellItemsRequest : PacketBodyBase
    {
        private List<TemplateWithCount> items;

        public SellItemsRequest()
        {
            this.Items = new List<TemplateWithCount>();
        }

        public List<TemplateWithCount> Items
        {
            get { return this.items; }
            set { this.items = value; }
        }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            // Up to 255 pairs fit in the one-byte count; each rebuilt entry is added to the
            // current Items list.
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                // Object initializer assignments run in the order written, so the string is read
                // before the Int32, just as PackBody wrote them.
                this.Items.Add(new TemplateWithCount
                {
                    TemplateId = reader.ReadString(),
                    Count = reader.ReadInt32()
                });
            }
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write((byte)this.Items.Count);
            foreach (var item in this.Items)
            {
                writer.Write(item.TemplateId);
                writer.Write(item.Count);
            }
        }
    }
}
