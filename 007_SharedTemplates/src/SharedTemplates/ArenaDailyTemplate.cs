using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ArenaDailyTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public int ArenaRankLowerLimit { get; internal set; }
        public int ArenaRankUpperLimit { get; internal set; }
        public uint RealMoney { get; internal set; }
        public uint Honor { get; internal set; }
        public List<AwardsWeekDay> AwardsByWeekDay { get; internal set; }
    }
}
