/*
 * Base of a filter chain: returns a new copy of the input, unchanged, so wrapping filters can
 * modify it.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters
{
    public class EmptyFilter : IFilter<PlayerEquipment>
    {
        public List<PlayerEquipment> Filter(IEnumerable<PlayerEquipment> datas)
        {
            return new List<PlayerEquipment>(datas);
        }
    }
}
