/*
 * Holds one weekday award: the weekday number, the item and count given, and a description.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class AwardsWeekDay
    {
        public int WeekDay { get; internal set; }
        public string ItemId { get; internal set; }
        public int ItemCount { get; internal set; }
        public string Description { get; internal set; }
    }
}
