/*
 * Holds one item entry and turns its comma-separated LootStageStr into a list. LootStages calls
 * TemplateLists.Split on each read, so it always follows the current string and returns a new list
 * every time.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonItemTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public byte Rarity { get; internal set; }
        public ItemType Type { get; internal set; }
        public ulong IncreaseGameMoney { get; internal set; }
        public uint IncreaseRealMoney { get; internal set; }
        public uint IncreaseExp { get; internal set; }
        public uint SellGameMoney { get; internal set; }
        public uint SellRealMoney { get; internal set; }
        public uint BuyGameMoney { get; internal set; }
        public uint BuyRealMoney { get; internal set; }
        public short MaxPileCount { get; internal set; }
        public string JewelId { get; internal set; }
        public string Picture { get; internal set; }
        public string LootStageStr { get; internal set; }
        public string Discribe { get; internal set; }

        /// <summary>
        /// The stages and destiny tower layers that drop the item (LootStageStr's entries).
        /// </summary>
        public List<string> LootStages
        {
            // Split drops empty entries and treats null as empty, so null or "" gives an empty
            // list and "s1,,s2," gives two entries; entries are not trimmed, so spaces stay.
            get { return TemplateLists.Split(LootStageStr).ToList(); }
        }
    }
}
