/*
 * One equipment attribute, made of a base value and an enhance value.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 装备属性(基础值 + 强化值)
    /// </summary>
    public class PlayerEquipmentAttribute
    {
        public FightAttributeTypes Type { get; set; }

        public ushort BaseAttributeValue { get; set; }

        public ushort EnhanceAttributeValue { get; set; }

        public uint TotalAttributeValue
        {
            // Adds as uint, so even two ushort maxima fit: 65535 + 65535 gives 131070.
            get { return (uint)BaseAttributeValue + EnhanceAttributeValue; }
        }
    }
}
