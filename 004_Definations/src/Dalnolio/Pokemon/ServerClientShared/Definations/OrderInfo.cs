/*
 * A top-up order as the server handled it: its id, its type as a string, its status, and two
 * real-money amounts.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 服务器处理过的充值订单
    /// </summary>
    public class OrderInfo
    {
        public string OrderId { get; set; }

        public string OrderType { get; set; }

        public OrderStatus Status { get; set; }

        public uint IncreaseRealMoney { get; set; }

        public uint BaseRealMoney { get; set; }
    }
}
