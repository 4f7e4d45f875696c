/*
 * A pokemon's aptitude for each of the six base stats, as doubles; Critical and AvoidCritical have
 * no aptitude.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 宝可梦资质
    /// </summary>
    public class PokemonAptitudeAttribute
    {
        public double Hp { get; set; }

        public double Attack { get; set; }

        public double Defense { get; set; }

        public double SpAtk { get; set; }

        public double SpDef { get; set; }

        public double Speed { get; set; }
    }
}
