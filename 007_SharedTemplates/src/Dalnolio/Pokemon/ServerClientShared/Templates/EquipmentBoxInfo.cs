/*
 * Links a box item id to an equipment rarity and an equipment id.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class EquipmentBoxInfo
    {
        public string ItemId { get; internal set; }
        public byte EquipmentRarity { get; internal set; }
        public string EquipmentId { get; internal set; }
    }
}
