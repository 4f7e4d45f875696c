/*
 * Holds one player's equipment bag, keyed by Guid, together with the bag's cell count and the
 * state of the forge (template id, random attributes, relic attributes, and the refresh time and
 * count). The constructor is private, so instances come from CreateForNet, which starts all three
 * dictionaries empty and every other field at its default. AddEquipment asks IsFull(1) before
 * inserting, and DeleteEquipment checks the key before removing. Both report their outcome as a
 * GameErrorCode instead of throwing.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class PlayerEquipmentInventoryEntity : IPlayerEquipmentInventoryEntity<PlayerEquipmentEntity>
    {
        private PlayerEquipmentInventoryEntity()
        {
            Equipments = new Dictionary<Guid, PlayerEquipmentEntity>();
            ForgeRandomAttributes = new Dictionary<FightAttributeTypes, PlayerEquipmentAttribute>();
            ForgeRelicAttributes = new Dictionary<string, RelicAttribute>();
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public Dictionary<Guid, PlayerEquipmentEntity> Equipments { get; set; }

        public GameErrorCode AddEquipment(Guid equipmentId, PlayerEquipmentEntity equipment,
            PlayerEquipmentChangeReason reason)
        {
            // IsFull(1) asks whether one more item would pass the cell count: with 20 items and 20
            // cells, 21 > 20, so the bag-full code is returned and nothing is added.
            if (IsFull(1))
                return GameErrorCode.PlayerEquipmentBagIsFull;

            // Dictionary.Add throws ArgumentException on an id that is already present, but only
            // once the capacity check has passed; on a full bag a duplicate gets the full code
            // instead.
            Equipments.Add(equipmentId, equipment);

            return GameErrorCode.Success;
        }

        public GameErrorCode DeleteEquipment(Guid equipmentId, PlayerEquipmentChangeReason reason)
        {
            // A missing id returns an error code rather than letting Remove quietly return false.
            if (!Equipments.ContainsKey(equipmentId))
                return GameErrorCode.CanNotFindPlayerEquipment;

            Equipments.Remove(equipmentId);
            return GameErrorCode.Success;
        }

        public ushort EquipmentBagCellCount { get; set; }

        public string EquipmentBagExpandId { get; set; }

        public uint FusionPoint { get; set; }

        public string ForgeTemplateId { get; set; }

        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> ForgeRandomAttributes { get; set; }

        /// <summary>
        /// 刷新锻造模板的时间
        /// </summary>
        public DateTime RefreshForgeTemplateTime { get; set; }

        /// <summary>
        /// 刷新锻造模板的次数
        /// </summary>
        public byte RefreshForgeTemplateCount { get; set; }

        /// <summary>
        /// 遗物
        /// </summary>
        public Dictionary<string, RelicAttribute> ForgeRelicAttributes { get; set; }

        public bool IsFull(int newEquipmentCount)
        {
            // Filling the bag exactly is allowed: 17 held plus 3 new against 20 cells gives 20 >
            // 20, which is false. With a cell count of 0, any positive count is full.
            return (Equipments.Count + newEquipmentCount) > EquipmentBagCellCount;
        }

        /// <summary>
        /// A fresh instance has zero cells, so IsFull(1) is true until EquipmentBagCellCount is
        /// set.
        /// </summary>
        public static PlayerEquipmentInventoryEntity CreateForNet()
        {
            return new PlayerEquipmentInventoryEntity();
        }
    }
}
