/*
 * Names the kinds of equipment attributes the client tells apart when showing them. None is the
 * first member, so it has value 0 and is the default.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 装备属性的显示类别
    /// </summary>
    public enum EquipAttribType
    {
        None,
        RelicOne,
        RelicTwo,
        Normal,
        White,
        Except,
        Unique,
        FrameEffect,
        AllEffect,
        Strengthed,
        Enchantmented,
        EnhanceCount,
        Attribution,
        Common,
        Combined,
        Advance,
        Superior,
        Rare,
        StrUp,
        LucUp,
        Relic,
        Fixed,
        OneValue,
        TwoVaule,
        Blue,
        Yellow,
    }
}
