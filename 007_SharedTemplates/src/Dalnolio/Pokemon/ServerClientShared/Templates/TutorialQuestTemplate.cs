/*
 * Holds an int SerialNumber and two event strings, TriggerEvent and CompleteEvent, kept as raw
 * text that nothing here interprets.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class TutorialQuestTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public int SerialNumber { get; internal set; }
        public string TriggerEvent { get; internal set; }
        public string CompleteEvent { get; internal set; }
    }
}
