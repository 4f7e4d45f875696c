/*
 * Holds the game money and honor given for one rank.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class AwardByRankInfo
    {
        public int Rank { get; internal set; }
        public ulong GameMoney { get; internal set; }
        public uint Honor { get; internal set; }
    }
}
