/*
 * Holds a picture with three lower limits; the game money limit is a ulong, while the real money
 * and honor limits are uints.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ResourceIconTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public ulong GameMoneyLowerLimit { get; internal set; }
        public uint RealMoneyLowerLimit { get; internal set; }
        public uint HonorLowerLimit { get; internal set; }
        public string Picture { get; internal set; }
    }
}
