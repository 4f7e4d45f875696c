/*
 * Holds one jewel level: the item it is, its type, its level-up target, the items, money, luck
 * points and base rate a level-up involves, what disassembling returns and costs, and the fight
 * attributes it adds. The two derived properties turn Attributes into a map, then into display
 * lines.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class JewelTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string ItemId { get; internal set; }
        public byte Level { get; internal set; }
        public JewelType Type { get; internal set; }
        public string LevelUpTargetItemId { get; internal set; }
        public string LevelUpConsumeItemId { get; internal set; }
        public int LevelUpConsumeItemCount { get; internal set; }
        public uint LevelUpFailureLuckPoint { get; internal set; }
        public int BaseLevelUpRate { get; internal set; }
        public int MaxLuckPoint { get; internal set; }
        public ulong LevelUpConsumeGameMoney { get; internal set; }
        public string DisassembleReturnItemId { get; internal set; }
        public int DisassembleReturnItemCount { get; internal set; }
        public uint DisassembleConsumeRealMoney { get; internal set; }
        public ulong DisassembleConsumeGameMoney { get; internal set; }
        public PokemonAttribute Attributes { get; internal set; }

        public Dictionary<FightAttributeTypes, ushort> AttributeDictionary
        {
            // Rebuilt on each read from Attributes through ToFightAttributeDictionary.
            get { return Attributes.ToFightAttributeDictionary(); }
        }

        /// <summary>
        /// One line per attribute the jewel adds ("物攻 +10"), named as the screens name fight attributes.
        /// </summary>
        public List<string> AttributeDescriptions
        {
            // Drops attributes whose value is zero and formats the rest. An attribute of 10 yields
            // its display name, a space, a plus sign and 10. A new list is built on every read.
            get { return AttributeDictionary.Where(pair => pair.Value > 0).Select(pair => Assets.Scripts.UI.CommonUtility.GetFightAttributeName(pair.Key) + " +" + pair.Value).ToList(); }
        }
    }
}
