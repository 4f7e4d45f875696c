namespace Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes
{
    /// <summary>
    /// None is 0, so an unset reason reads as None.
    /// </summary>
    public enum PlayerEquipmentChangeReason
    {
        /// <summary>
        /// 功能暂时搁置
        /// </summary>
        None,
        /// <summary>
        /// 出售装备
        /// </summary>
        SellPlayerEquipments,

        /// <summary>
        /// 遗物强化
        /// </summary>
        LevelUpRelic,

        /// <summary>
        /// 移除装备
        /// </summary>
        RemoveEquipment,

        /// <summary>
        /// 添加装备
        /// </summary>
        AddEquipment,

        /// <summary>
        /// 转移装备
        /// </summary>
        ChangeEquipment,

        /// <summary>
        /// 战斗获得
        /// </summary>
        FightLoot,

        /// <summary>
        /// 邮件
        /// </summary>
        GetAttachments,
        FusionPlayerEquipment,
        ForgePlayerEquipment,
        HonorForgePlayerEquipment,
        BuyShopItems,

        FristFightOnStage1,
        FristFightOnStage2,
        FristFightOnStage3,

        FirstQuickFight,
        PlayerInit,
        MailAward,
        CauseFusion,
        CauseForge,
        SellPlayerEquipment,
        FastReplace,
        LevelUpRelicConsume,
        PlayerEquipmentRemove,
        PlayerEquipmentAdd,
        PlayerEquipmentChange,
        /// <summary>
        /// An alias of None with value 0. It adds no number and shifts nothing, because it takes
        /// its value from None.
        /// </summary>
        CauseNone = None,
    }
}
