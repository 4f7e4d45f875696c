/*
 * Holds one step of equipment bag expansion: the new bag limit, its real money cost and NextId
 * naming the following step.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class EquipmentBagExpandTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public ushort BagTopLimit { get; internal set; }
        public uint ConsumeRealMoney { get; internal set; }
        public string NextId { get; internal set; }
    }
}
