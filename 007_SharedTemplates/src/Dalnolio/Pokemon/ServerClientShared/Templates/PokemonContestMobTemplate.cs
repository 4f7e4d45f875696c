/*
 * Holds one contest mob: name, pokemon template, level and whether it is big, HP and total HP as
 * 64-bit values, medal and item loot counts, the game money and float honor each medal awards, the
 * loot item string, and the rewards by rank.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonContestMobTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public int SerialNumber { get; internal set; }
        public string Name { get; internal set; }
        public string PokemonTemplateId { get; internal set; }
        public bool IsBigMonster { get; internal set; }
        public long Hp { get; internal set; }
        public long TotalHp { get; internal set; }
        public byte LootMedalCount { get; internal set; }
        public int LootMedalTotalCount { get; internal set; }
        public byte LootItemCount { get; internal set; }
        public int MedalGameMoneyAward { get; internal set; }
        public float MedalHonorAward { get; internal set; }
        public string LootItemStr { get; internal set; }
        public int Level { get; internal set; }
        public List<AwardByRankInfo> AwardByRankList { get; internal set; }
    }
}
