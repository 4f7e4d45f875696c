/*
 * Holds a boss's name and rewards: pokemon and player experience, game money, a loot item list
 * string with its rate and count, and an enhance material with its count.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class BossInfo
    {
        public string Name { get; internal set; }
        public uint Exp { get; internal set; }
        public uint PlayerExp { get; internal set; }
        public ulong GameMoney { get; internal set; }
        public string LootItemsStr { get; internal set; }
        public float LootRate { get; internal set; }
        public byte LootCount { get; internal set; }
        public string EnhanceMaterialId { get; internal set; }
        public int EnhanceMaterialCount { get; internal set; }
    }
}
