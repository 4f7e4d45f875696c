/*
 * Holds one friend tree row up to a player level limit: its name and picture, growth time,
 * watering count and the berries each watering adds, base berry count, game money lower and upper
 * limits, berry loot rate and the berry list string.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class FriendTreeTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public byte PlayerLevelUpperLimit { get; internal set; }
        public string Picture { get; internal set; }
        public short GrowthTime { get; internal set; }
        public byte WaterCount { get; internal set; }
        public byte WaterIncreaseBerryCount { get; internal set; }
        public byte BaseBerryCount { get; internal set; }
        public int GameMoneyUpperLimit { get; internal set; }
        public int GameMoneyLowerLimit { get; internal set; }
        public float BerryLootRate { get; internal set; }
        public string BerryListStr { get; internal set; }
    }
}
