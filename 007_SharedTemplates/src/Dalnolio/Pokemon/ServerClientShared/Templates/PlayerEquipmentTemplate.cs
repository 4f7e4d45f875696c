/*
 * Holds one player equipment template: name, level, rarity, part, pictures, prices, fusion points
 * and forge costs, level-up data, fixed attributes, and the random attribute slots with their
 * limits. Two derived properties turn the random attribute list and the fixed attributes into maps
 * keyed by fight attribute type, rebuilt each time they are read.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PlayerEquipmentTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public uint Level { get; internal set; }
        public byte Rarity { get; internal set; }
        public bool IsFusionLoot { get; internal set; }
        public PlayerEquipmentPart Part { get; internal set; }
        public byte RandomAttributeCount { get; internal set; }
        public float RelicAttributeRate { get; internal set; }
        /// <summary>
        /// The relic attribute list is kept as a raw string, with RelicAttributeRate as its float
        /// rate.
        /// </summary>
        public string RelicAttributeListStr { get; internal set; }
        public uint SellGameMoney { get; internal set; }
        public uint BuyGameMoney { get; internal set; }
        public uint BuyRealMoney { get; internal set; }
        public uint FusionPoint { get; internal set; }
        public uint NormalForgeConsumeFusionPoint { get; internal set; }
        public uint HonorForgeConsumeFusionPoint { get; internal set; }
        public uint HonorForgeConsumeHonorPoint { get; internal set; }
        public string PictureBig { get; internal set; }
        public string PictureSmall { get; internal set; }
        public byte MaxLevel { get; internal set; }
        public float LevelUpIncreasement { get; internal set; }
        public List<RandomAttributeInfo> RandomAttributes { get; internal set; }

        /// <summary>
        /// The limits of each random attribute, by its type.
        /// </summary>
        public Dictionary<FightAttributeTypes, RandomAttributeInfo> RandomAttributeLimits
        {
            // ToDictionary throws if two RandomAttributeInfo entries share an AttributeType, so
            // each type may appear only once in RandomAttributes.
            get { return RandomAttributes.ToDictionary(info => info.AttributeType); }
        }
        public List<PlayerEquipmentLevelUpInfo> LevelUpInfos { get; internal set; }
        public PokemonAttribute FixedAttributes { get; internal set; }

        public Dictionary<FightAttributeTypes, ushort> FixedAttributeDictionary
        {
            // Uses the same ToFightAttributeDictionary conversion as the jewel attributes.
            get { return FixedAttributes.ToFightAttributeDictionary(); }
        }
    }
}
