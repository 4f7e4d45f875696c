/*
 * Holds one weighted entry by rarity, with byte MultiLowerLimit and MultiUpperLimit bounds.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class BuyGameMoneyCriticalInfo
    {
        public byte Rarity { get; internal set; }
        public int Weight { get; internal set; }
        public byte MultiLowerLimit { get; internal set; }
        public byte MultiUpperLimit { get; internal set; }
    }
}
