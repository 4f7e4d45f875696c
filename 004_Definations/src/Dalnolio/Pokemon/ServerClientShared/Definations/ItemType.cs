/*
 * Item categories numbered from zero in declaration order, so inserting a member changes the value
 * of every member after it.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 道具类型
    /// </summary>
    public enum ItemType
    {
        MaleGenerateItem,
        Common,
        SecretWeapon,
        FunctionalItem,
        PlayerEquipment,
        Jewel,
        Gift,
        Gem,
        ExpPotion,
        Compound,
        GemstoneChargeItem,
        ExpItem,
        GoodItem,
        MaterialItem,
        EquipMaterialPack,
        EquipEvolveStone,
        TreasureBox,
    }
}
