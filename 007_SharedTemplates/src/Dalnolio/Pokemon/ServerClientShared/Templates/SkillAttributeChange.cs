/*
 * Holds a Rate and six float stat changes, is the type of PokemonSkillTemplate's SelfAttributes
 * and TargetAttributes, and yields a level-scaled copy.
 */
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

        /// <summary>
        /// The change at a skill level: each level above the first adds the level-up increase.
        /// </summary>
        public SkillAttributeChange GetEffectByLevel(byte level, float levelUpIncreasement)
        {
            // level - 1 is an int, so level 1 gives factor 1; for example, increase 0.5 and level
            // 3 give factor 2, turning Attack 0.1 into 0.2.
            var factor = 1 + levelUpIncreasement * (level - 1);
            // Returns a new object and leaves this one unchanged; Rate is copied unscaled, and
            // only the six stats are multiplied.
            return new SkillAttributeChange
            {
                Rate = Rate,
                Hp = Hp * factor,
                Attack = Attack * factor,
                Defense = Defense * factor,
                SpAtk = SpAtk * factor,
                SpDef = SpDef * factor,
                Speed = Speed * factor
            };
        }
    }
}
