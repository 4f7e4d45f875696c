/*
 * Top-up order states: Created 0, Success 1.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 订单状态
    /// </summary>
    public enum OrderStatus : byte
    {
        Created,
        Success,
    }
}
