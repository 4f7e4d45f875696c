/*
 * Holds a destiny tower pass award: a probability, a count and an item list string.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PassDestinyTowerAward
    {
        public float Probability { get; internal set; }
        public byte Count { get; internal set; }
        public string ItemsStr { get; internal set; }
    }
}
