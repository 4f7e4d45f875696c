/*
 * Holds one countdown gift row of an activity: its activity, a second count, the template and
 * count given, a picture and a relic count. All setters are internal.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ActivityCountdownGiftTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public ActivityType Type { get; internal set; }
        public int SerialNumber { get; internal set; }
        public string ActivityUniqueId { get; internal set; }
        public int SecondCount { get; internal set; }
        public string TemplateId { get; internal set; }
        public int Count { get; internal set; }
        public string Picture { get; internal set; }
        public int RelicCount { get; internal set; }
    }
}
