using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 访问玩家信息的接口
    /// </summary>
    public interface IPlayerEntity : IEntity
    {
        #region "用户信息"
        /// <summary>
        /// 游戏币钻石
        /// </summary>
        ulong GameMoney { get; set; }

        /// <summary>
        /// 游戏现金钻石
        /// </summary>
        uint RealMoney { get; set; }

        /// <summary>
        /// 累计充值现金
        /// </summary>
        uint TotalChargeRealMoneyAmount { get; set; }

        /// <summary>
        /// 角色创建时间
        /// </summary>
        DateTime CreateTime { get; set; }

        /// <summary>
        /// 好友黑名单
        /// </summary>
        List<Guid> Blacklist { get; set; }

        /// <summary>
        /// 玩家正在战斗中的宝可梦
        /// </summary>
        List<Guid> FightPokemons { get; set; }

        /// <summary>
        /// 根据槽位更新玩家战斗宝可梦
        /// </summary>
        void UpdateFightPokemon(byte slot, Guid newId);

        /// <summary>
        /// 增加战斗宝可梦
        /// </summary>
        void AddFightPokemon(Guid newId);

        /// <summary>
        /// 添加黑名单玩家
        /// </summary>
        void AddBlacklistPlayerId(Guid id);

        /// <summary>
        /// 删除黑名单玩家
        /// </summary>
        bool DeleteBlacklistPlayerId(Guid id);
        #endregion

        #region "生成宝可梦模块"

        ///<summary>
        /// 今天购买次数
        ///</summary>
        uint BuyGenerateCount { get; set; }

        ///<summary>
        /// 召唤次数
        ///</summary>
        uint GenerateCount { get; set; }

        ///<summary>
        /// 召唤房间号
        ///</summary>
        ulong GenerateRoomId { get; set; }

        /// <summary>
        /// 召唤房间上一次召唤的宝可梦
        /// </summary>
        List<Guid> PokemonsInGenerateRoom { get; set; }

        /// <summary>
        /// 添加宝可梦
        /// </summary>
        void AddPokemon(Guid pokemonId);

        /// <summary>
        /// 移除宝可梦
        /// </summary>
        void RemovePokemon(Guid pokemonId);

        /// <summary>
        /// 清空上次召唤的宝可梦
        /// </summary>
        void ClearPokemons();

        #endregion

        #region "关卡信息"

        ///<summary>
        /// 玩家到达的最大关卡
        ///</summary>
        byte MaxStageNum { get; set; }

        ///<summary>
        /// 已领奖的最大关卡
        ///</summary>
        byte AwardedStageNum { get; set; }

        ///<summary>
        ///玩家当前打的关卡
        ///</summary>
        byte CurrentStageNum { get; set; }

        /// <summary>
        /// 连胜纪录
        /// </summary>
        int StageWinCount { get; set; }

        /// <summary>
        /// 连败纪录
        /// </summary>
        int StageLossCount { get; set; }

        ///<summary>
        /// 使用扫荡功能次数
        ///</summary>
        byte UseQuickFightCount { get; set; }

        ///<summary>
        /// 与关底boss交战次数
        ///</summary>
        byte FightWithBossCount { get; set; }

        /// <summary>
        /// 是否设置自动卖装备
        /// </summary>
        byte OnlineFightSellEquipmentSettings { get; set; }

        ///<summary>
        /// 用于挑战关卡boss的余点数
        ///</summary>
        byte UnusedBuyFightWithStageBossCount { get; set; }

        /// <summary>
        /// 上次战斗时间
        /// </summary>
        DateTime LastFightTime { get; set; }

        /// <summary>
        /// 上次扫荡时间
        /// </summary>
        DateTime LastUseQuickFightTime { get; set; }

        /// <summary>
        /// 关卡宝可梦刷新时间
        /// </summary>
        DateTime RefreshGenerateTime { get; set; }

        /// <summary>
        /// 上次挑战关底boss时间
        /// </summary>
        DateTime FightWithStageBossTime { get; set; }

        #endregion

        #region "玩家独立属性信息"
        /// <summary>
        /// 玩家的属性
        /// </summary>
        PokemonAttribute PlayerAttribute { get; set; }

        /// <summary>
        /// 设置玩家属性，必须在同时设置玩家属性时使用
        /// </summary>
        void SetPlayerAttribute(uint hp, uint attack, uint defense, uint spatk, uint apdef, uint speed,
                                uint critical, uint avoidCritical);
        #endregion

        #region "玩家绝技"
        /// <summary>
        /// 玩家技能模板
        /// </summary>
        Dictionary<string, byte> PlayerSkills { get; set; }

        /// <summary>
        /// 增加或更新玩家技能
        /// </summary>
        /// <param name="templateId">技能模板ID</param>
        void AddOrUpdateSkill(string templateId);
        #endregion

        #region "玩家装备信息"
        ///<summary>
        ///增加或者更新玩家装备列表
        ///<param name="part">装备位置</param>>
        ///<param name="equipment">玩家装备</param>>
        ///</summary>
        void AddOrUpdatePlayerEquipments(PlayerEquipmentPart part, IPlayerEquipmentEntity equipment);

        ///<summary>
        ///装备部位已存在装备
        ///</summary>
        bool ContainsPlayerEquipment(PlayerEquipmentPart part);

        ///<summary>
        ///通过装备部位获取该部位的装备
        ///</summary>
        Guid GetPlayerEquiment(PlayerEquipmentPart part);

        ///<summary>
        ///删除该部位装备
        ///</summary>
        bool DeletePlayerEquipments(PlayerEquipmentPart part);
        #endregion

        #region "玩家遗物信息"

        /// <summary>
        /// 遗物属性
        /// </summary>
        Dictionary<RelicAttributeType, Int16> Relics { get; set; }

        /// <summary>
        /// 更改遗物的某属性的值
        /// </summary>
        void ChangeRelics(RelicAttributeType type, Int16 detaValue);

        #endregion

        #region 公会属性
        /// <summary>
        /// 上次签到时间
        /// </summary>
        DateTime LastGuildCheckInTime { get; set; }

        /// <summary>
        /// 今日已经捐献次数
        /// </summary>
        byte HasDonatedCountToday { get; set; }

        /// <summary>
        /// 上次捐献时间
        /// </summary>
        DateTime LastDonationTime { get; set; }
        #endregion

        #region "其他属性"

        /// <summary>
        /// 用于处理关卡战斗奖励，是否处理完毕
        /// </summary>
        bool FinishAwardProcess { get; set; }

        #endregion
    }
}
