/*
 * Has the same three properties and types as RefreshByGameMoneyTemplate but is kept as a separate
 * type; the range bounds are ints, and nothing here checks their order.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class RefreshByRealMoneyTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public uint EffortUpperLimit { get; internal set; }
        public int ChangeLowerLimit { get; internal set; }
        public int ChangeUpperLimit { get; internal set; }
    }
}
