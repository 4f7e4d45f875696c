namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 装备部位: the ten slots of a player; the other names callers use stand as aliases.
    /// </summary>
    public enum PlayerEquipmentPart : byte
    {
        /// <summary>
        /// None is 0 and is not one of the ten slots.
        /// </summary>
        None = 0,
        Head,
        Hands,
        Armor,
        Wrist,
        Legs,
        Feet,
        Neck,
        Finger,
        Weapon,
        OffHandWeapon,

        /// <summary>
        /// Each alias equals its target's value, so a switch cannot list both names, and ToString
        /// may print either one.
        /// </summary>
        Hand = Hands,
        Cloth = Armor,
        Chest = Armor,
        Braceblet = Wrist,
        Belt = Legs,
        Foot = Feet,
        Shoulder = Neck,
        Trinket = Finger,
        MainWeapon = Weapon,
        SubWeapon = OffHandWeapon,
    }
}
