namespace Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes
{
    /// <summary>
    /// No value is explicit, so each reason's number is its position. Inserting a member shifts
    /// every number below it, and the regions do not affect numbering.
    /// </summary>
    public enum GameMoneyChangeReasons
    {

        #region 以下是使用游戏币的功能
        /// <summary>
        /// 购买物品
        /// </summary>
        BuyItem,

        /// <summary>
        /// 出售物品
        /// </summary>
        SellItem,

        /// <summary>
        /// 使用物品
        /// </summary>
        UseItems,
        /// <summary>
        /// 初始化玩家
        /// </summary>
        InitializePlayer,
        /// <summary>
        /// 装备升阶
        /// </summary>
        RarityUpEquipment,
        /// <summary>
        /// 出售装备
        /// </summary>
        SellEquipment,
        /// <summary>
        /// 装备强化
        /// </summary>
        LevelUpEquipment,
        /// <summary>
        /// 刷新装备属性
        /// </summary>
        RefreshEffort,
        /// <summary>
        /// 宠物进化
        /// </summary>
        Evolve,
        /// <summary>
        /// 技能强化
        /// </summary>
        SkillLevelUp,
        /// <summary>
        /// 常规抽卡
        /// </summary>
        NormalGacha,

        /// <summary>
        /// 竞技场挑战胜利
        /// </summary>
        ArenaWin,

        /// <summary>
        /// 竞技场失败，消耗游戏币
        /// </summary>
        ArenaFailure,

        /// <summary>
        /// 与公会成员对战
        /// </summary>
        FightWithGuild,

        /// <summary>
        /// 购买游戏币
        /// </summary>
        BuyGameMoney,

        /// <summary>
        /// 跳过教程战斗
        /// </summary>
        FightWithMinion,

        /// <summary>
        /// 跳过教程战斗Boss
        /// </summary>
        FightWithBoss,

        /// <summary>
        /// MailAttachment is 17. The order up to here fixes the numbers of everything after it.
        /// </summary>
        MailAttachment,



        /// <summary>
        /// 测试用通过兑换码获得的赠品
        /// </summary>
        CdKeyGift,
        #endregion

        #region 以下为1.1玩法改版录入的游戏币消费原因

        /// <summary>
        /// 玩家强化
        /// </summary>
        LevelUpPlayerSkill,

        /// <summary>
        /// 玩家装备强化
        /// </summary>
        LevelUpPlayerEquipment,

        /// <summary>
        /// 玩家装备刷新
        /// </summary>
        RefreshPlayerEquipment,

        /// <summary>
        /// 玩家技能强化
        /// </summary>
        LearnPlayerSkill,

        /// <summary>
        /// 玩家遗物继承
        /// </summary>
        InheritRelic,

        /// <summary>
        /// 玩家装备出孔
        /// </summary>
        DrillPlayerEquipment,

        /// <summary>
        /// 玩家装备售卖
        /// </summary>
        SellPlayerEquipment,
        /// <summary>
        /// 1.2 玩法改版
        /// </summary>

        LevelUpJewel,

        DisassembleJewel,

        LevelUpRelic,
        #endregion
        #region 1.3 玩法改版

        OnlineFightSellEquipment,

        #endregion

        #region
        /// <summary>
        /// The members of this unnamed region run from 30 to 34.
        /// </summary>
        FirstQuickFight,
        FristFightWithBossAward,
        FristFightOnStage1,
        FristFightOnStage2,
        FristFightOnStage3,
        #endregion
        #region new
        /// <summary>
        /// None is 35, not 0, so default(GameMoneyChangeReasons) is BuyItem.
        /// </summary>
        None,
        GameMasterCommand,
        GatherBerry,
        RedEnvelope,

        #endregion,
        /// <summary>
        /// Names that read alike, such as GachaNormal and NormalGacha or EquipmentLevelUp and
        /// LevelUpEquipment, are separate values.
        /// </summary>
        SMSExchange,
        DaShangHarvest,
        GachaNormal,
        BuyShopItem,
        FastReplaceDrillMoneyCost,
        EquipmentLevelUp,
        RefreshEquipmentChange,
        RelicLevelUp,
        RelicInherit,
        EquipmentDrill,
        EquipmentJewelLevelUp,
        LevelUpSkill,
        SellItemIncrese,
        UseItemIncrese,
        LevelUpAssetConsume,
        JewelDisassembleConsume,
        OtherReasons,
    }
}
