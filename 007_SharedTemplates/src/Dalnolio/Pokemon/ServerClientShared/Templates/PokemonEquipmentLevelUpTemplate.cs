/*
 * Holds one equipment level-up entry: a byte rarity, several float rates, a ulong game money cost
 * and a list of EquipmentLevelUpAttribute entries, all assignable only from this assembly.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonEquipmentLevelUpTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Rarity { get; internal set; }
        public float RarityUpRate { get; internal set; }
        /// <summary>
        /// Rarity1Rate through Rarity5Rate are separate floats, and nothing here checks their range
        /// or their sum.
        /// </summary>
        public float Rarity1Rate { get; internal set; }
        public float Rarity2Rate { get; internal set; }
        public float Rarity3Rate { get; internal set; }
        public float Rarity4Rate { get; internal set; }
        public float Rarity5Rate { get; internal set; }
        public ulong ConsumeGameMoney { get; internal set; }
        public List<EquipmentLevelUpAttribute> levelUpAttributes { get; internal set; }
    }
}
