/*
 * Holds one row per attacking attribute: a float coefficient for each of fire, water, grass, light
 * and darkness, plus an advantage attribute and a disadvantage attribute.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class AttributeTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public PokemonAttributes AttackAttribute { get; internal set; }
        public float FireCoefficient { get; internal set; }
        public float WaterCoefficient { get; internal set; }
        public float GrassCoefficient { get; internal set; }
        public float LightCoefficient { get; internal set; }
        public float DarknessCoefficient { get; internal set; }
        public PokemonAttributes AdvantageAttribute { get; internal set; }
        public PokemonAttributes DisadvantageAttribute { get; internal set; }
    }
}
