/*
 * Signed changes per stat between two attribute sets, as produced by PokemonAttribute's minus
 * operator. An instance can be copied stat by stat or added to another.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 属性变化量
    /// </summary>
    public class PokemonAttributeChanges
    {
        public PokemonAttributeChanges()
        {
        }

        /// <summary>
        /// Copies all eight stats from other, which must not be null; the copy and the source
        /// change independently afterwards.
        /// </summary>
        public PokemonAttributeChanges(PokemonAttributeChanges other)
        {
            Hp = other.Hp;
            Attack = other.Attack;
            Defense = other.Defense;
            SpAtk = other.SpAtk;
            SpDef = other.SpDef;
            Speed = other.Speed;
            Critical = other.Critical;
            AvoidCritical = other.AvoidCritical;
        }

        public int Hp { get; set; }

        public int Attack { get; set; }

        public int Defense { get; set; }

        public int SpAtk { get; set; }

        public int SpDef { get; set; }

        public int Speed { get; set; }

        public int Critical { get; set; }

        public int AvoidCritical { get; set; }

        /// <summary>
        /// Adds stat by stat into a new instance and leaves both operands unchanged; Attack -50
        /// plus Attack 20 gives -30. An int sum past int.MaxValue wraps around in the default
        /// unchecked context.
        /// </summary>
        public static PokemonAttributeChanges operator +(PokemonAttributeChanges left, PokemonAttributeChanges right)
        {
            return new PokemonAttributeChanges
            {
                Hp = left.Hp + right.Hp,
                Attack = left.Attack + right.Attack,
                Defense = left.Defense + right.Defense,
                SpAtk = left.SpAtk + right.SpAtk,
                SpDef = left.SpDef + right.SpDef,
                Speed = left.Speed + right.Speed,
                Critical = left.Critical + right.Critical,
                AvoidCritical = left.AvoidCritical + right.AvoidCritical
            };
        }
    }
}
