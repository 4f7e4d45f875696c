/*
 * Holds one recharge entry: name, code and amount, the real money counts for the base and the
 * gifts, daily gift days and counts, an extra experience rate and two RedEnvelopeTriggers values.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class RechargeTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public int Count { get; internal set; }
        public string Name { get; internal set; }
        public string Code { get; internal set; }
        public uint Amount { get; internal set; }
        public uint BaseRealMoneyCount { get; internal set; }
        public uint FirstTimeRealMoneyGift { get; internal set; }
        public uint NormalRealMoneyGift { get; internal set; }
        public OrderType Kind { get; internal set; }
        public uint DailyRealMoneyGiftDays { get; internal set; }
        public uint DailyRealMoneyGiftCount { get; internal set; }
        /// <summary>
        /// DailyItemGiftStr stays raw text, and nothing here parses it.
        /// </summary>
        public string DailyItemGiftStr { get; internal set; }
        public float ExtraExpRate { get; internal set; }
        /// <summary>
        /// RedEnvelopeType and GuildRedEnvelopeType share the RedEnvelopeTriggers type but are set
        /// independently.
        /// </summary>
        public RedEnvelopeTriggers RedEnvelopeType { get; internal set; }
        public RedEnvelopeTriggers GuildRedEnvelopeType { get; internal set; }
    }
}
