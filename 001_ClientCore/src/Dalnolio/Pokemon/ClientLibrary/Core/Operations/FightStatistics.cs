/*
 * Holds two fight counters: an overall count and a round count.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class FightStatistics
    {
        public int FightAllCount { get; set; }

        public int FightRoundCount { get; set; }
    }
}
