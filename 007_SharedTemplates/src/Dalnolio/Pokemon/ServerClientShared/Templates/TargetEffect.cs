/*
 * Holds eight float values, one per status, where SpecialEffect holds bools; Flinch appears only
 * here. No range is enforced on any value.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class TargetEffect
    {
        public float Confused { get; internal set; }
        public float Paralysis { get; internal set; }
        public float Sleep { get; internal set; }
        public float Flinch { get; internal set; }
        public float Burn { get; internal set; }
        public float Freeze { get; internal set; }
        public float Poison { get; internal set; }
        public float Infatuated { get; internal set; }
    }
}
