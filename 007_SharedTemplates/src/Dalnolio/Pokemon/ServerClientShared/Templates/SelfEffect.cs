/*
 * Holds two floats, Leech and Recoil, and is the type of PokemonSkillTemplate.SelfEffect; no range
 * is enforced.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class SelfEffect
    {
        public float Leech { get; internal set; }
        public float Recoil { get; internal set; }
    }
}
