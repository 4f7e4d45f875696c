/*
 * Holds the arena daily reward for a rank range, with real money, honor and per-weekday awards.
 */
using System;
using System.Linq;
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

        /// <summary>
        /// The award of each day of the week (WeekDay 0 is Sunday).
        /// </summary>
        public Dictionary<DayOfWeek, AwardsWeekDay> DailyAwardDictionary
        {
            // Builds a new dictionary on each read. ToDictionary throws if two awards share a
            // WeekDay, and casting to DayOfWeek never checks the range.
            get { return AwardsByWeekDay.ToDictionary(award => (DayOfWeek)award.WeekDay); }
        }
    }
}
