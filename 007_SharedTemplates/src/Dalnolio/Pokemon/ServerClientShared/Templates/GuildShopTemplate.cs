/*
 * Holds one guild shop entry: the item and count, its contribution price, and the boss named by
 * NeedDefeatBoss.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class GuildShopTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string ItemId { get; internal set; }
        public byte Count { get; internal set; }
        public uint Contribution { get; internal set; }
        public string NeedDefeatBoss { get; internal set; }
    }
}
