/*
 * Returns the list of special items the gacha can give, for CGachaSpecialItems. Each item carries
 * only a template id, so the body is a one-byte count followed by that many strings.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// A special item that the gacha can give.
    /// </summary>
    public class GachaSpecialItemInfo
    {
        /// <summary>
        /// the item's template id
        /// </summary>
        public string TemplateId { get; set; }
    }

    [ResponseBodyFor(CommandCodes.CGachaSpecialItems)]
    public class GachaSpecialItemsResponse : ResponseBodyBase
    {
        public GachaSpecialItemsResponse()
        {
            GachaSpecialItemInfos = new List<GachaSpecialItemInfo>();
        }

        public List<GachaSpecialItemInfo> GachaSpecialItemInfos { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Starts from an empty list, so earlier contents are dropped; a count of 0 leaves the
            // list empty.
            GachaSpecialItemInfos = new List<GachaSpecialItemInfo>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                GachaSpecialItemInfos.Add(new GachaSpecialItemInfo { TemplateId = reader.ReadString() });
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null list is replaced by an empty one, so 0 is written as the count and the
            // property stays non-null afterwards.
            GachaSpecialItemInfos = GachaSpecialItemInfos ?? new List<GachaSpecialItemInfo>();
            writer.Write((byte)GachaSpecialItemInfos.Count);
            foreach (var info in GachaSpecialItemInfos)
            {
                writer.Write(info.TemplateId);
            }
        }
    }
}
