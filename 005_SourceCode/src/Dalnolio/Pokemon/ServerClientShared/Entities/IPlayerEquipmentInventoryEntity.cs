using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 玩家装备背包
    /// </summary>
    public interface IPlayerEquipmentInventoryEntity<TPlayerEquipment> : IEntity
        where TPlayerEquipment : IPlayerEquipmentEntity
    {
        /// <summary>
        /// 装备包里的装备
        /// </summary>
        Dictionary<Guid, TPlayerEquipment> Equipments { get; set; }
        /// <summary>
        /// 添加玩家装备
        /// </summary>
        /// <param name="equipmentId">装备Id</param>
        /// <param name="equipment">装备类</param>
        /// <param name="reson">添加装备的原因</param>
        /// <returns>玩家装备添加状态，默认是成功的</returns>
        GameErrorCode AddEquipment(Guid equipmentId, TPlayerEquipment equipment, LogEventTypes.PlayerEquipmentChangeReason reson);
        /// <summary>
        /// 删除玩家装备
        /// </summary>
        /// <param name="equipmentId">装备Id</param>
        /// <param name="reson">删除装备的原因</param>
        /// <returns>玩家装备删除状态，默认为成功</returns>
        GameErrorCode DeleteEquipment(Guid equipmentId, LogEventTypes.PlayerEquipmentChangeReason reson);

        /// <summary>
        /// 装备包数量
        /// </summary>
        ushort EquipmentBagCellCount { get; set; }

        /// <summary>
        /// 装备背包扩张Id
        /// </summary>
        string EquipmentBagExpandId { get; set; }

        ///<summary>
        ///玩家的熔合点数
        ///</summary>
        uint FusionPoint { get; set; }

        ///<summary>
        /// 锻造模板Id
        ///</summary>
        string ForgeTemplateId { get; set; }

        ///<summary>
        /// 锻造随机属性
        ///</summary>
        Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> ForgeRandomAttributes { get; set; }

        ///<summary>
        /// 锻造的遗物属性加成
        ///</summary>
        Dictionary<string, RelicAttribute> ForgeRelicAttributes { get; set; }

        /// <summary>
        /// 上次刷新锻造配方时间
        /// </summary>
        DateTime RefreshForgeTemplateTime { get; set; }

        /// <summary>
        /// 当日已经刷新锻造配方个数
        /// </summary>
        byte RefreshForgeTemplateCount { get; set; }

        /// <summary>
        /// 增加若干个装备，装备背包是否已满
        /// </summary>
        bool IsFull(int newEquipmentCount);
    }
}
