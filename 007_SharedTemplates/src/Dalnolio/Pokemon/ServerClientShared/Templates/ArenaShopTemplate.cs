/*
 * Holds one arena shop entry: the item id, how many are sold together and the price.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ArenaShopTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string ItemId { get; internal set; }
        public byte ItemCount { get; internal set; }
        public uint ItemPrice { get; internal set; }
    }
}
