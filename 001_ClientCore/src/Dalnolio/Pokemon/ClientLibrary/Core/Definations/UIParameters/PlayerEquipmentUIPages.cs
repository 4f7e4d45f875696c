/*
 * Names the pages of the equipment screens. The first nineteen members take the values 0 to 18 in
 * order. Every member after MainMenu is an alias that takes an earlier member's value, so the
 * aliases add names but not pages. Each alias compares equal to the page it points at.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    /// <summary>
    /// 装备界面的页
    /// </summary>
    public enum PlayerEquipmentUIPages
    {
        Main,
        Backpack_BatchSell,
        DivineList,
        EquipPool,
        PlayerEquipmentDetail,
        PlayerEquipmentEnhance,
        PlayerEquipmentRefresh,
        PlayerEquipmentSelectForEquip,
        PlayerEquipmentSelectForEquipExt,
        PlayerEquipmentDivine,
        PlayerEquipmentDivineLevelup,
        PlayerEquipmentFusion,
        PlayerEquipmentForge,
        PlayerEquipmentHornorForge,
        PlayerEquipmentJewelInlay,
        PlayerEquipmentJewelLevelUp,
        PlayerJewelDetail,
        Equip,
        MainMenu,

        // the names the pages and their openers use for the group's pages (UIPlayerEquipmentGroup)
        EquipmentDetails = PlayerEquipmentDetail,
        EquipmentDetail = PlayerEquipmentDetail,
        Detail = PlayerEquipmentDetail,
        PlayerEquipmentCard = PlayerEquipmentDetail,
        Page_EquipInfomation = PlayerEquipmentDetail,
        Properties = PlayerEquipmentDetail,
        List = PlayerEquipmentDetail,
        PlayerEquipmentFunctions = PlayerEquipmentDetail,
        Enhance = PlayerEquipmentEnhance,
        RandomAttributeRefresh = PlayerEquipmentRefresh,
        ReplaceUnitList = PlayerEquipmentSelectForEquip,
        PlayerEquipmentSelection = PlayerEquipmentSelectForEquipExt,
        ShowEquipmentList = PlayerEquipmentSelectForEquipExt,
        UnitInheritChoose = PlayerEquipmentDivine,
        UnitEatChoose = PlayerEquipmentDivineLevelup,
        FusionChoose = PlayerEquipmentFusion,
        Bag = PlayerEquipmentFusion,
        JewelLevelUp = PlayerEquipmentJewelInlay,
        JewelInlay = PlayerEquipmentJewelInlay,
        JewelLevelup = PlayerEquipmentJewelLevelUp,
        JewelLevelupPage = PlayerEquipmentJewelLevelUp,
        JewelDetail = PlayerJewelDetail,
        JewelInlayDetail = PlayerJewelDetail,
        TeamSetup = EquipPool,
        // the relic inherit page and its target chooser (UIEquipInheritRelic, UIEquipSelectExt), the fusion page and its chooser
        RelicInherit = PlayerEquipmentDivine,
        SelfPokemon = PlayerEquipmentDivine,
        RelicChoose = PlayerEquipmentSelectForEquipExt,
        SelfPokemonDetail = PlayerEquipmentSelectForEquipExt,
        CanSmelt = PlayerEquipmentFusion,
        ListOptional = PlayerEquipmentFusion,
        // the relic level up page and its chooser (UIDivineLevelUp, UIEquipSelectExt)
        EquipSelect = PlayerEquipmentSelectForEquipExt,
        DivineLevelUp = PlayerEquipmentDivineLevelup,
        CanCombine = PlayerEquipmentDivineLevelup,
    }
}
