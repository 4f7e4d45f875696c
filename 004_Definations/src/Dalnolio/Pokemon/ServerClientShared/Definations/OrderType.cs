/*
 * Top-up order kinds: fixed cost, monthly, and monthly with egg.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 充值订单类型
    /// </summary>
    public enum OrderType
    {
        FixCost,
        MonthCost,
        MonthCostWithEgg,
    }
}
