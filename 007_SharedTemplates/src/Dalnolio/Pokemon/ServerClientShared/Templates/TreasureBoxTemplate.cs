/*
 * Holds one treasure box entry: an int real money requirement, a required item id, a byte loot
 * count, and a LootItemsStr kept as raw text that nothing here parses.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class TreasureBoxTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string TreasureBoxId { get; internal set; }
        public int RequireRealMoney { get; internal set; }
        public string RequireItem { get; internal set; }
        public byte LootCount { get; internal set; }
        public string LootItemsStr { get; internal set; }
    }
}
