/*
 * One jewel hole on an equipment: its position, whether it is opened, and the jewel item set in
 * it.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 装备上的宝石孔
    /// </summary>
    public class PlayerEquipmentJewelInfo
    {
        public byte Position { get; set; }

        public bool IsOpened { get; set; }

        public string JewelItemId { get; set; }
    }
}
