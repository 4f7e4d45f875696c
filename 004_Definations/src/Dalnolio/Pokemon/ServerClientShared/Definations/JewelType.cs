/*
 * Jewel kinds numbered by declaration order, not by the digit in the name: Jewel2 is 0, Jewel3 is
 * 1 and Jewel1 is 2.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 宝石类型
    /// </summary>
    public enum JewelType
    {
        Jewel2,
        Jewel3,
        Jewel1,
        Jewel4,
        Jewel7,
        Jewel6,
        Jewel5,
        Jewel8,
        Crit,
        Dodge,
        BlueDiamond,
        GreenDiamond,
        RedDiamond,
        YellowDiamond,
        PinkDiamond,
        PurpleDiamond,
        BrownDiamond,
        BlackDiamond,
    }
}
