using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class BuyGameMoneyTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte BuyGameMoneyCount { get; internal set; }
        public uint RealMoneyCost { get; internal set; }
        public List<BuyGameMoneyCriticalInfo> CriticalInfos { get; internal set; }

        /// <summary>
        /// The id of the template for the <paramref name="buyCount"/>-th purchase of the day.
        /// </summary>
        public static string GetTemplateIdByBuyCount(byte buyCount)
        {
            // The count is appended in decimal with no padding. For example, 3 gives
            // "BuyGameMoney3" and 12 gives "BuyGameMoney12".
            return "BuyGameMoney" + buyCount;
        }
    }
}
