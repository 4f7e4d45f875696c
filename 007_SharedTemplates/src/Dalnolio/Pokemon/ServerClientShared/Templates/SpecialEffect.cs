/*
 * Holds nine independent bool flags. The same status names appear in TargetEffect as floats, while
 * here each is only on or off, and nothing keeps two flags from being set together.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class SpecialEffect
    {
        public bool Confused { get; internal set; }
        public bool Critical { get; internal set; }
        public bool Paralysis { get; internal set; }
        public bool Infatuated { get; internal set; }
        public bool Sleep { get; internal set; }
        public bool Burn { get; internal set; }
        public bool Freeze { get; internal set; }
        public bool Poison { get; internal set; }
        public bool OneHitKo { get; internal set; }
    }
}
