/*
 * Keeps the client's equipment bag: a dictionary of PlayerEquipment by Id, plus a second index of
 * the same objects grouped by their template's part. It also holds bag capacity and forge-related
 * values from the server. AddEquipment and DeleteEquipment are the public mutators; both keep the
 * two collections in step, then raise logic and UI events. FromServer instead fills the bag
 * through AddEquipmentInternal and raises no equipment events. Capacity drives a backpack-full tip
 * in the main menu, shown or hidden when the count crosses EquipmentBagCellCount or when the
 * capacity itself is set.
 */
#region using

using System;
using System.Collections.Generic;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

#endregion

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class PlayerEquipmentInventory : IPlayerEquipmentInventoryEntity<PlayerEquipment>, IEntity
    {
        public bool IsClientEntity { get { return true; } }

        private Dictionary<Guid, PlayerEquipment> _equipments;

        public Dictionary<Guid, PlayerEquipment> Equipments { get => _equipments; set => _equipments = value; }
            
        /// <summary>
        /// Secondary index keyed by equipment part; every equipment in Equipments is also in the
        /// list for its template's part, kept that way by AddEquipmentInternal and DeleteEquipment.
        /// </summary>
        private readonly Dictionary<PlayerEquipmentPart, List<PlayerEquipment>> _equipmentsByPart = new Dictionary<PlayerEquipmentPart, List<PlayerEquipment>>();

        #region Add&Delete Equipments

        /// <summary>
        /// Rejects the add when the bag is already at or above capacity, showing the full tip.
        /// Otherwise it adds, raises the inventory-changed event with true, and shows the tip if
        /// this add filled the bag. With capacity 50: at 49 items the add succeeds, the count
        /// reaches 50 and the tip is shown; at 50 items the call returns INVENTORY_FULL and nothing
        /// is added.
        /// </summary>
        public GameErrorCode AddEquipment(Guid equipmentId, PlayerEquipment equipment,
            LogEventTypes.PlayerEquipmentChangeReason reson = default(LogEventTypes.PlayerEquipmentChangeReason))
        {
            if (Equipments.Count >= EquipmentBagCellCount)
            {
                UIEventHolder.OnShowHideBackpackTipInMainMenu(true);
                return GameErrorCode.G_ERROR_CODE_PLAYER_EQUIPMENT_INVENTORY_FULL;
            }

            AddEquipmentInternal(equipment);

            LogicEventHolder.OnPlayerEquipmentInventroyChanged(equipment, true);

            if (Equipments.Count >= EquipmentBagCellCount)
            {
                UIEventHolder.OnShowHideBackpackTipInMainMenu(true);
            }
            
            return GameErrorCode.Success;
        }

        /// <summary>
        /// Writes to both collections with no capacity check and no event. A duplicate Id makes
        /// Dictionary.Add throw before the part index is touched, and equipment.Template must be
        /// non-null because its Part is read.
        /// </summary>
        private void AddEquipmentInternal(PlayerEquipment equipment)
        {
            Equipments.Add(equipment.Id, equipment);

            var eqPart = equipment.Template.Part;
            if (!_equipmentsByPart.ContainsKey(eqPart))
                _equipmentsByPart.Add(eqPart, new List<PlayerEquipment>());

            _equipmentsByPart[eqPart].Add(equipment);
        }

        /// <summary>
        /// Returns NOT_FOUND for an unknown id. Otherwise removes the item from both collections,
        /// hides the full tip if the count is now below capacity, and raises the inventory-changed
        /// event with false after the removal.
        /// </summary>
        public GameErrorCode DeleteEquipment(Guid equipmentId,
            LogEventTypes.PlayerEquipmentChangeReason reson)
        {
            if (!Equipments.ContainsKey(equipmentId))
            {
                return GameErrorCode.G_ERROR_CODE_PLAYER_EQUIPMENT_INVENTORY_NOT_FOUND;
            }

            var eq = Equipments[equipmentId];

            Equipments.Remove(equipmentId);

            var eqPart = eq.Template.Part;
            if (_equipmentsByPart.ContainsKey(eqPart))
                _equipmentsByPart[eqPart].Remove(eq);

            if (Equipments.Count < EquipmentBagCellCount)
            {
                UIEventHolder.OnShowHideBackpackTipInMainMenu(false);
            }
            
            LogicEventHolder.OnPlayerEquipmentInventroyChanged(eq, false);

            return GameErrorCode.Success;
        }

        #endregion

        /// <summary>
        /// Returns the live list from the index, creating and storing an empty one for a part not
        /// seen before. Callers therefore see later adds and deletes, and editing the list
        /// themselves would make the index drift from Equipments.
        /// </summary>
        internal List<PlayerEquipment> GetPlayerEquipmentByPart(PlayerEquipmentPart part)
        {
            if (!_equipmentsByPart.ContainsKey(part))
                _equipmentsByPart.Add(part, new List<PlayerEquipment>());

            return _equipmentsByPart[part];
        }

        #region Properties

        public ushort EquipmentBagCellCount
        {
            get { return _equipmentBagCellCount; }
            // Setting the capacity re-evaluates the full tip against the current count; while
            // Equipments is still null, as inside the FromServer initializer, no event is raised.
            set
            {
                _equipmentBagCellCount = value;

                if (Equipments != null)
                    UIEventHolder.OnShowHideBackpackTipInMainMenu((Equipments.Count >= _equipmentBagCellCount));
            }
        }

        private string _equipmentBagExpandId;
        private uint _fusionPoint;
        private string _forgeTemplateId;

        public string EquipmentBagExpandId { get => _equipmentBagExpandId; set => _equipmentBagExpandId = value; }

        public uint FusionPoint { get => _fusionPoint; set => _fusionPoint = value; }
        public string ForgeTemplateId { get => _forgeTemplateId; set => _forgeTemplateId = value; }
        public Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> ForgeRandomAttributes
        {
            get => _forgeRandomAttributes;
            set { _forgeRandomAttributes = value;}
        }
        private Dictionary<FightAttributeTypes, PlayerEquipmentAttribute> _forgeRandomAttributes;

        private ushort _equipmentBagCellCount;

        public Dictionary<string, RelicAttribute> ForgeRelicAttributes
        {
            get { return _forgeRelicAttributes; }
            set { _forgeRelicAttributes = value; }
        }
        private Dictionary<string, RelicAttribute> _forgeRelicAttributes;

        private DateTime _refreshForgeTemplateTime;
        private byte _refreshForgeTemplateCount;

        public DateTime RefreshForgeTemplateTime { get => _refreshForgeTemplateTime; set => _refreshForgeTemplateTime = value; }
        public byte RefreshForgeTemplateCount { get => _refreshForgeTemplateCount; set => _refreshForgeTemplateCount = value; }

        #endregion

        #region IPlayerEquipmentInventoryEntity

        /// <summary>
        /// Full means the items would exceed capacity: with capacity 50 and 48 items, adding 2
        /// gives 50, not full, while adding 3 gives 51, full.
        /// </summary>
        bool IPlayerEquipmentInventoryEntity<PlayerEquipment>.IsFull(int newEquipmentCount)
        {
            return Equipments.Count + newEquipmentCount > EquipmentBagCellCount;
        }

        #endregion

        #region FromServer

        public static PlayerEquipmentInventory FromServer(PlayerEquipmentInventoryEntity serverEntity)
        {
            // The initializer assigns EquipmentBagCellCount before Equipments, so the capacity
            // setter sees a null Equipments and raises no tip while loading.
            var inventory = new PlayerEquipmentInventory
            {
                EquipmentBagCellCount = serverEntity.EquipmentBagCellCount,
                EquipmentBagExpandId = serverEntity.EquipmentBagExpandId,
                FusionPoint = serverEntity.FusionPoint,
                ForgeTemplateId = serverEntity.ForgeTemplateId,
                RefreshForgeTemplateCount = serverEntity.RefreshForgeTemplateCount,
                RefreshForgeTemplateTime = serverEntity.RefreshForgeTemplateTime,
                Equipments = new Dictionary<Guid, PlayerEquipment>()
            };

            // Goes through AddEquipmentInternal so the part index is built as well, with no
            // capacity check and no inventory-changed events.
            foreach (var serverEquipmentEntity in serverEntity.Equipments.Values)
            {
                inventory.AddEquipmentInternal(PlayerEquipment.FromServer(serverEquipmentEntity));
            }

            return inventory;
        }

        #endregion

    }
}
