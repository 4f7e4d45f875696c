/*
 * Holds a numbered text line tagged with a SexTypes value; its SerialNumber is a uint, unlike the
 * ushort and int serial numbers in other templates.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class SloganTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public uint SerialNumber { get; internal set; }
        public string Content { get; internal set; }
        public SexTypes SexType { get; internal set; }
    }
}
