namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    /// <summary>
    /// 一次购买金币的结果
    /// </summary>
    public class BuyGameMoneyRecord
    {
        /// <summary>
        /// 暴击倍数
        /// </summary>
        public byte CriticalCount { get; set; }

        /// <summary>
        /// Held as a ulong, which is wider than the uint real money spent below.
        /// </summary>
        public ulong GameMoneyIncrease { get; set; }

        public uint RealMoneyDecrease { get; set; }
    }
}
