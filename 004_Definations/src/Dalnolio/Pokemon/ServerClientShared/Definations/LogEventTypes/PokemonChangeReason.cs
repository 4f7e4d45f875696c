/*
 * Lists the reasons a pokemon can change, numbered by position from 0. None sits at 12, so a
 * default or zeroed value reads as WonderConsume, not None.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes
{
    public enum PokemonChangeReason
    {
        WonderConsume,
        FightLoot,
        AreanShop,
        WonderGet,
        CachaGet,
        GetFromAttachMent,
        GuildShop,
        DayGift,
        BuyArenaShopItems,
        FristFightOnStage1,
        FristFightOnStage2,
        FristFightOnStage3,
        None,
        FirstQuickFight,
        FristFightWithBossAward,

        PlayerInit,
        OpenPokemonEgg,
        WonderTrade,
    }
}
