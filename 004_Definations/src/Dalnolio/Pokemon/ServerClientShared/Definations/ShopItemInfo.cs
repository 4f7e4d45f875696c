/*
 * One shop slot's goods: the slot number, the template id and whether it is already sold.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 商店格子里的商品
    /// </summary>
    public class ShopItemInfo
    {
        public byte Slot { get; set; }

        public string TemplateId { get; set; }

        public bool HaveBeenSold { get; set; }
    }
}
