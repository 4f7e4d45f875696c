/*
 * Item counts keyed by template id, with add, consume, check and count operations; every change
 * carries an ItemChangeReason.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IItemInventoryEntity : IEntity
    {
        uint LevelUpJewelLuckPoint { get; set; }

        Dictionary<string, TemplateWithCount> Items { get; set; }

        /// <summary>
        /// AddItem returns nothing, while ConsumeItem and HasEnoughItem return a GameErrorCode, so
        /// only removals and checks can report a failure to the caller.
        /// </summary>
        void AddItem(string templateId, int count, ItemChangeReason reason);

        GameErrorCode ConsumeItem(string templateId, int count, ItemChangeReason reason);

        GameErrorCode HasEnoughItem(string templateId, int count);

        int GetItemCount(string templateId);
    }
}
