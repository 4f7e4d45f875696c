/*
 * Holds one GenerateNum step with its level limit and real money cost.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class GenerateCountTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte GenerateNum { get; internal set; }
        public byte LevelLimited { get; internal set; }
        public uint ConsumeRealMoney { get; internal set; }
    }
}
