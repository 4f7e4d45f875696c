/*
 * Holds one shop entry: an item id and a byte count, a float discount, and byte player level and
 * VIP bounds, each 0–255. Nothing here applies the discount or checks the order of the bounds.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ShopTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string ItemId { get; internal set; }
        public byte ItemCount { get; internal set; }
        public float ItemDiscount { get; internal set; }
        public byte PlayerLevelLowerLimit { get; internal set; }
        public byte PlayerLevelUpperLimit { get; internal set; }
        public byte PlayerVipLowerLimit { get; internal set; }
        public byte PlayerVipUpperLimit { get; internal set; }
    }
}
