/*
 * Names the reasons an item count can change, with no explicit values. Each member takes its
 * position from 0, so None is 0 and also the default, NormalGacha is 1, and so on down the list.
 * Inserting or moving any member renumbers every member after it.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes
{
    public enum ItemChangeReason
    {
        /// <summary>
        /// 没有原因
        /// </summary>
        None,

        /// <summary>
        /// 常规抽卡
        /// </summary>
        NormalGacha,

        /// <summary>
        /// 稀有抽卡
        /// </summary>
        RareGacha,

        /// <summary>
        /// 作战
        /// </summary>
        Generate,

        /// <summary>
        /// 出售物品
        /// </summary>
        SellItem,

        /// <summary>
        /// 使用物品
        /// </summary>
        UseItems,
        /// <summary>
        /// 打开宝箱
        /// </summary>
        OpenTreasureBox,

        /// <summary>
        /// 宝石升阶
        /// </summary>
        LevelUpJewel,
        DisassembleJewel,
        LevelUpPlayerEquipment,
        DrillPlayerEquipment,
        InlayJewel,
        LevelUpEquippedJewel,
        LevelUpSkill,
        EvolvePokemon,
        EatExperiencePotion,
        CancelGenerate,
        CancelRoom,
        ConsumeEquipment,
        /// <summary>
        /// 挖宝石
        /// </summary>
        DigoutJewel,
        /// <summary>
        /// 竞技场消费
        /// </summary>
        BuyArenaShopItems,
        DestinyTowerBossLoot,
        SweepDestinyTowerLoot,
        StageLoot,
        StageBossLoot,
        GatherBerry,
        StealBerry,
        ReleasePokemon,
        GetAttachments,
        BuyShopItems,
        FirstFight,

        FristFightOnStage1,
        FristFightOnStage2,
        FristFightOnStage3,
        FirstQuickFight,
        BuyVipBox,
        GroupCompetitionMonsterAward,

        /// <summary>
        /// 开蛋
        /// </summary>
        OpenPokemonEgg,
        RedEnvelope,

        /// <summary>
        /// 投食奖励
        /// </summary>
        FeedPokemonAward,
        FightGet,
        ADD_OTHER,
        ArenaBuy,
        MailAward,
        /// <summary>
        /// CauseNone is a separate member with value 44, not an alias of None, so a check against
        /// None does not match it.
        /// </summary>
        CauseNone,
        Gained,
        FastReplaceEquipment,
        DrillConsume,
        LevelUpChange,
        LevelUp,
        Drill,
        Inlay,
        Digout,
        /// <summary>
        /// Levelup differs from LevelUp above only by case; C# keeps both as distinct members,
        /// LevelUp at 49 and Levelup at 53, so they are not interchangeable.
        /// </summary>
        Levelup,
        Evolve,
        IncreasePokemonExperience,
        GenerateRoomConsume,
        GenerateRoomCancel,
        GenerateRoomCancelRoom,
        SellItemConsume,
        UseItemConsume,
        TreasureBoxOpenOne,
        JewelLevelUpConsume,
        /// <summary>
        /// As the last member, JewelDisassembleConsume is 63; adding new members after it leaves
        /// every earlier value unchanged.
        /// </summary>
        JewelDisassembleConsume,
    }
}
