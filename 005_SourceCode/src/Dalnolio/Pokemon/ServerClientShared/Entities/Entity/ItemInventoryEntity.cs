using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
  /// <summary>
  /// Entity holds information of items in player's inventory.
  /// </summary>
  public class ItemInventoryEntity : IEntity, IItemInventoryEntity
  {
    #region Private members

    private uint _levelUpJewelLuckPoint;
    /// <summary>
    /// Keyed by template id. Entries added here carry their key as TemplateId.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, TemplateWithCount> _items;
    private bool _isClientEntity;

    #endregion

    #region Public members

    public uint LevelUpJewelLuckPoint { get { return _levelUpJewelLuckPoint; } set { _levelUpJewelLuckPoint = value; } }

    public System.Collections.Generic.Dictionary<string, TemplateWithCount> Items { get { return _items; } set { _items = value; } }

    public bool IsClientEntity
    {
      get { return _isClientEntity; }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Private constructor. Only CreateForNet creates Items, and every method below throws if Items
    /// is null.
    /// </summary>
    private ItemInventoryEntity() { }

    #endregion

    #region Unit methods

    /// <summary>
    /// Add specified item to the player's inventory
    /// </summary>
    public void AddItem(string templateId, int count, LogEventTypes.ItemChangeReason reason = default(LogEventTypes.ItemChangeReason))
    {
      // count is applied as given. A negative count lowers the stored value, and an entry brought
      // to zero or below is kept. Only ConsumeItem removes entries.
      if (Items.ContainsKey(templateId))
      {
        Items[templateId].Count += count;
      }
      else
      {
        Items.Add(templateId, new TemplateWithCount { TemplateId = templateId, Count = count });
      }
    }

    /// <summary>
    /// Consume item if this item exists and has enought count.
    /// </summary>
    /// <param name="templateId">Template id of item to consume.</param>
    /// <param name="count">Count of item to consume.</param>
    public GameErrorCode ConsumeItem(string templateId, int count, LogEventTypes.ItemChangeReason reason)
    {
      // A missing item gives NotExisted here. HasEnoughItem reports the same case as NotEnough.
      if (!Items.ContainsKey(templateId))
        return GameErrorCode.PlayerInventoryItemNotExisted;
      // Checked before subtracting, so a failed call leaves the inventory unchanged. Example: with
      // 3 held, consuming 4 returns NotEnough and 3 remain.
      if (Items[templateId].Count < count)
        return GameErrorCode.PlayerInventoryItemNotEnough;

      Items[templateId].Count -= count;
      // An emptied entry is dropped. Consuming 3 of 3 removes the key, and a later AddItem creates
      // a new TemplateWithCount.
      if (Items[templateId].Count == 0)
        Items.Remove(templateId);

      return GameErrorCode.None;
    }

    /// <summary>
    /// Check if inventory has enough amount of specified item.
    /// </summary>
    public GameErrorCode HasEnoughItem(string templateId, int count)
    {
      // A missing item is always NotEnough, even when count is 0 or negative.
      if (!Items.ContainsKey(templateId)) return GameErrorCode.PlayerInventoryItemNotEnough;
      if (Items[templateId].Count < count) return GameErrorCode.PlayerInventoryItemNotEnough;
      return GameErrorCode.None;
    }

    /// <summary>
    /// Check how many amount of a specified item does the player have.
    /// 0 means the item is not existed.
    /// </summary>
    public int GetItemCount(string templateId)
    {
      // An absent item reads as 0, the same as an entry whose count fell to 0 through AddItem.
      if (Items.ContainsKey(templateId))
      {
        return Items[templateId].Count;
      }
      else
      {
        return 0;
      }
    }

    #endregion

    #region Static methods

    public static ItemInventoryEntity CreateForNet()
    {
      // The luck point starts at 0 and IsClientEntity stays false.
      ItemInventoryEntity i= new ItemInventoryEntity();
      i.Items = new System.Collections.Generic.Dictionary<string, TemplateWithCount>();
      return i;
    }

    #endregion
  }
}
