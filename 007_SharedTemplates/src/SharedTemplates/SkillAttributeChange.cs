using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class SkillAttributeChange
    {
        public float Rate { get; internal set; }
        public float Hp { get; internal set; }
        public float Attack { get; internal set; }
        public float Defense { get; internal set; }
        public float SpAtk { get; internal set; }
        public float SpDef { get; internal set; }
        public float Speed { get; internal set; }
    }
}
