/*
 * Holds DressPriority, the order in which auto dress fills slots: weapon first, off-hand weapon
 * last. It lists each of the ten parts other than None exactly once.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    public static class PlayerEquipmentExtensions
    {
        /// <summary>
        /// The order in which auto dress fills the slots.
        /// </summary>
        public static readonly PlayerEquipmentPart[] DressPriority =
        {
            PlayerEquipmentPart.Weapon, PlayerEquipmentPart.Armor, PlayerEquipmentPart.Head, PlayerEquipmentPart.Hands,
            PlayerEquipmentPart.Legs, PlayerEquipmentPart.Feet, PlayerEquipmentPart.Wrist, PlayerEquipmentPart.Neck,
            PlayerEquipmentPart.Finger, PlayerEquipmentPart.OffHandWeapon,
        };
    }
}
