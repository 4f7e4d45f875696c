using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 玩家装备类接口
    /// </summary>
    public interface IPlayerEquipmentEntity : IEntity
    {
        /// <summary>
        /// 装备的个体Id
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// 装备模板Id
        /// </summary>
        string TemplateId { get; set; }

        /// <summary>
        /// 强化等级
        /// </summary>
        byte EnhanceLevel { get; set; }

        /// <summary>
        /// 是否已经穿上装备
        /// </summary>
        bool IsEquipped { get; set; }

        /// <summary>
        /// 累计遗物经验(精华值)
        /// </summary>
        uint RelicExp { get; set; }

        /// <summary>
        /// 献祭给予的遗物经验(精华值)
        /// </summary>
        uint ProvideRelicExp { get; set; }

        /// <summary>
        /// 基础战力值
        /// </summary>
        uint BaseFightPoint { get; set; }

        /// <summary>
        /// 强化战力值
        /// </summary>
        uint EnhanceFightPoint { get; set; }

        /// <summary>
        /// 本身战力值 = 基础战力值 + 强化战力值
        /// </summary>
        uint TotalFightPoint { get; }

        /// <summary>
        /// 属性类型-随机属性结构，包含强化属性(洗练获得的属性)
        /// </summary>
        Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> RandomAttributes { get; set; }

        /// <summary>
        /// 属性类型-固定属性结构
        /// </summary>
        Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> FixedAttributes { get; set; }

        /// <summary>
        /// 添加固定属性
        /// </summary>
        bool AddFixedAttribute(FightAttributeTypes type, ushort baseAttributeValue, ushort enhanceAttributeValue);

        /// <summary>
        /// 更新固定属性
        /// </summary>
        bool UpdateFixedAttribute(FightAttributeTypes type, ushort baseAttributeValue, ushort enhanceAttributeValue);
        /// <summary>
        /// 遗物-遗物加成属性结构
        /// </summary>
        Dictionary<string, RelicAttribute> RelicAttributes { get; set; }

        /// <summary>
        /// 添加遗物属性
        /// </summary>
        void AddRelicAttribute(string templateId, byte level, ushort attributeValue);

        /// <summary>
        /// 更新遗物属性
        /// </summary>
        void UpdateRelicAttribute(string templateId, byte level, ushort attributeValue);

        /// <summary>
        /// 清空所有遗物属性，包括属性和等急
        /// </summary>
        void ClearRelicAttributes();

        /// <summary>
        /// 宝石信息列表
        /// </summary>
        Dictionary<byte, PlayerEquipmentJewelInfo> JewelList { get; set; }
        
        /// <summary>
        /// 装备打孔
        /// </summary>
        GameErrorCode Drill(byte position);

        /// <summary>
        /// 镶嵌宝石
        /// </summary>
        GameErrorCode InlayJewel(byte position, string jewelId);

        /// <summary>
        /// 撤銷宝石
        /// </summary>
        GameErrorCode DigoutJewel(byte position);
    }
}
