namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 装备部位
    /// </summary>
    public enum PlayerEquipmentPart : byte
    {
        None,
        Cloth,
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
        Braceblet,
        MainWeapon,
        Chest,
        Shoulder,
        Belt,
        SubWeapon,
        Foot,
        Hand,
        Trinket,
    }
}
