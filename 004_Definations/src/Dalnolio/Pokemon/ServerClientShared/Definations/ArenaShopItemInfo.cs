/*
 * One arena shop slot: its slot index, the template sold there, and whether it was already bought.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 竞技场商店格子里的商品
    /// </summary>
    public class ArenaShopItemInfo
    {
        public byte Slot { get; set; }

        public string TemplateId { get; set; }

        public bool HaveBeenSold { get; set; }
    }
}
