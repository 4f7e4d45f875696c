/*
 * Wraps a shared ItemInventoryEntity, forwarding item operations through IItemInventoryEntity and
 * raising the client's inventory-changed event after changes. Instances come only from FromServer,
 * because the constructor is private. AddItem always raises the event, ConsumeItem raises it only
 * on success, and the two query methods raise nothing.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    using System.Collections.Generic;
    using ServerClientShared.Entities;
    using ServerClientShared.Entities.Entity;
    using ServerClientShared.Definations;
    using static ClientLibrary.Core.Events.EventSenders;
using ClientLibrary.Core.Managers;
using ClientLibrary.Core.DebugTools;
using static ServerClientShared.Core.OperatorBase;
using ClientLibrary.Core.Extensions;

    public  class ItemInventory : IEntity, IItemInventoryEntity
    {
        private ItemInventoryEntity _sharedInventoryEntity;



        private ItemInventory()
        {
        }

        public static ItemInventory FromServer(ItemInventoryEntity serverEntity)
        {
            return new ItemInventory { _sharedInventoryEntity = serverEntity};
        }
        /// <summary>
        /// 客户端实体
        /// </summary>
        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 幸运值
        /// </summary>
        public uint LevelUpJewelLuckPoint
        {
            get { return _sharedInventoryEntity.LevelUpJewelLuckPoint; }
            set { _sharedInventoryEntity.LevelUpJewelLuckPoint = value; }
        }

        /// <summary>
        /// 物品列表
        /// </summary>
        public Dictionary<string, TemplateWithCount> Items
        {
            get { return _sharedInventoryEntity.Items; }
            set { _sharedInventoryEntity.Items = value; }
        }

        public void AddItem(string templateId, int count, LogEventTypes.ItemChangeReason reason = default(LogEventTypes.ItemChangeReason))
        {
            ((IItemInventoryEntity)_sharedInventoryEntity).AddItem(templateId, count, reason);
            // Raised unconditionally, because the shared AddItem returns no result to check.
            LogicEventHolder.OnItemInventoryChanged();
        }

        public GameErrorCode ConsumeItem(string templateId, int count, LogEventTypes.ItemChangeReason reason = default(LogEventTypes.ItemChangeReason))
        {
            GameErrorCode errorCode = ((IItemInventoryEntity)_sharedInventoryEntity).ConsumeItem(templateId, count,reason);
            // The consumption is logged before its result is checked, so failed attempts are
            // logged too; listeners are notified only when the shared entity reports Success.
            DebugLog.LogDebug("Inventory Consumed {0} {1}", templateId, count);
            if (errorCode == GameErrorCode.Success)
                LogicEventHolder.OnItemInventoryChanged();
            return errorCode;
        }

        /// <summary>
        /// Read-only checks go straight to the shared entity and raise no event.
        /// </summary>
        public GameErrorCode HasEnoughItem(string templateId, int count)
        {
            return ((IItemInventoryEntity)_sharedInventoryEntity).HasEnoughItem(templateId, count);
        }

        public int GetItemCount(string templateId)
        {
            return ((IItemInventoryEntity)_sharedInventoryEntity).GetItemCount(templateId);
        }
    }
}
