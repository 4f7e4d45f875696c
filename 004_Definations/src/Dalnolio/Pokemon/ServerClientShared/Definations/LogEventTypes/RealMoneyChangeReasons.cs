namespace Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes
{
    /// <summary>
    /// 需要使用LogMoneyChange的接口
    /// 1、消费rmb钻石
    /// 2、消费礼金
    /// 3、直接增加钻石
    /// 4、直接增加礼金
    /// </summary>
    [DoNotRenameMember]
    public enum RealMoneyChangeReasons
    {

        #region 钻石赠送，手动录入不需要强制排除的原因

        /// <summary>
        /// 充值
        /// </summary>
        Charge,
        /// <summary>
        /// 补签
        /// </summary>
        DelayedCheckIn,

        #endregion

        #region 钻石消费，手动录入需要强制排除的原因

        /// <summary>
        /// 使用钻石购买物品
        /// </summary>
        UseItem,
        /// <summary>
        /// 购买物品
        /// </summary>
        BuyItem,
        /// <summary>
        /// 出售物品
        /// </summary>
        SellItem,
        /// <summary>
        /// 在充值钻石返回接口中，如果用户是开发者，将会使用此原因充值
        /// 用以创建开发者指定角色钻石
        /// </summary>
        DeveloperCreateRole,

        /// <summary>
        /// 商店刷新
        /// </summary>
        ShopRefresh,
        /// <summary>
        /// 变身
        /// </summary>
        TransformFashion,
        /// <summary>
        /// 扩充装备背包容量
        /// </summary>
        ExpandEquipmentBag,
        /// <summary>
        /// 扩充宠物背包
        /// </summary>
        ExpandPokemonBag,
        /// <summary>
        /// 刷新装备属性
        /// </summary>
        RefreshEffort,
        /// <summary>
        /// 购买抽卡次数
        /// </summary>
        BuyGenerateCount,
        /// <summary>
        /// 常规抽卡
        /// </summary>
        NormalGacha,
        /// <summary>
        /// 购买允许挑战玩家的次数
        /// </summary>
        BuyFightWithPlayerCount,
        /// <summary>
        /// 刷新神秘商店物品
        /// </summary>
        RefreshShopItems,
        /// <summary>
        /// 刷新竞技场商店道具
        /// </summary>
        RefreshArenaShopItems,
        /// <summary>
        /// 购买游戏币
        /// </summary>
        BuyGameMoney,
        /// <summary>
        /// 购买扫荡次数
        /// </summary>
        BuySweepCount,
        /// <summary>
        /// 一键关卡
        /// </summary>
        QuickFightInStage,
        /// <summary>
        /// 购买挑战boss的次数
        /// </summary>
        BuyFightWithBossCount,

        /// <summary>
        /// 兑换每日礼包
        /// </summary>
        ExchangeGift,
        /// <summary>
        /// 邮件赠送
        /// </summary>
        MailAttachment,
        /// <summary>
        /// 钻石兑换CD-KEY
        /// </summary>
        CdKeyGift,
        /// <summary>
        /// 刷新装备
        /// </summary>
        RefreshPlayerEquipment,
        /// <summary>
        /// 宝石拆解
        /// </summary>
        DisassembleJewel,
        /// <summary>
        /// 刷新炼化装备模板
        /// </summary>
        RefreshForgePlayerEquipmentTemplate,
        /// <summary>
        /// 扩充玩家装备库容量
        /// </summary>
        ExpandPlayerEquipmentBag,

        /// <summary>
        /// 创建公会
        /// </summary>
        CreateGuild,
        /// <summary>
        /// 公会捐献
        /// </summary>
        GuildDonation,
        /// <summary>
        /// 一键关卡中，Boss的奖励
        /// </summary>
        FristFightWithBossAward,
        /// <summary>
        /// 使用钻石或者礼金跳过第一关、第二关和第三关
        /// </summary>
        FristFightOnStage1,
        /// <summary>
        /// The summary on FristFightOnStage1 covers all three stages.
        /// </summary>
        FristFightOnStage2,
        FristFightOnStage3,
        #region new
        /// <summary>
        /// None is 33, not 0. Charge is 0, so an unset field reads as Charge. Names are kept as
        /// written under DoNotRenameMember.
        /// </summary>
        None,
        /// <summary>
        /// 购买仓储生命
        /// </summary>
        GroupBuyLifeConsume,
        /// <summary>
        /// GM指令
        /// </summary>
        GameMasterCommand,
        /// <summary>
        /// 购买vip宝箱
        /// </summary>
        BuyVipBox,
        /// <summary>
        /// pvp时间重置
        /// </summary>
        ResetPvpTime,
        /// <summary>
        /// 竞技场复仇
        /// </summary>
        RevengeInGroupCompetition,
        /// <summary>
        /// 充值
        /// </summary>
        Recharge,
        /// <summary>
        /// 开宝箱
        /// </summary>
        OpenTreasureBox,
        /// <summary>
        /// 开测玩家数据迁移
        /// </summary>
        MigrateBetaVersionRechargeData,
        /// <summary>
        /// 宝石出孔
        /// </summary>
        DrillPlayerEquipment,
        /// <summary>
        /// 红包
        /// </summary>
        RedEnvelope,
        /// <summary>
        /// 投食奖励
        /// </summary>
        FeedPokemonAward,
        #endregion
        #endregion,
        /// <summary>
        /// The regions only group the source, so numbering simply continues: SMSExchange is 45,
        /// right after FeedPokemonAward at 44.
        /// </summary>
        SMSExchange,
        ExecuteQuickFight,
        GroupPveInvincibled,
        GroupPveRevenge,
        /// <summary>
        /// Reasons that read alike are separate values: Charge and Recharge, NormalGacha, RareGacha
        /// and GachaRare, and ShopRefresh, RefreshShopItems and RefreshShop.
        /// </summary>
        GotFromCash,
        RareGacha,
        RefreshPlayerEquipmentTemplate,
        BuyFlushDestinyTower,
        SpendOnArena,
        GachaRare,
        RefreshShop,
        BuyShopItem,
        FastReplaceDrillMoneyCost,
        RefreshEquipmentChange,
        BuyDrillProduct,
        ExpandPackage,
        SellItemIncrese,
        UseItemIncrese,
        RealMoneyOpenTreasureBox,
        /// <summary>
        /// Separate from DisassembleJewel, which is 24.
        /// </summary>
        JewelDisassembleConsume,
    }
}
