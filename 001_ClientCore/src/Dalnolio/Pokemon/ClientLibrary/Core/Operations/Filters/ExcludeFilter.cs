/*
 * Runs the wrapped filter, then drops equipment whose Id is in the exclude set, keeping the
 * remaining items in their order.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters
{
    public class ExcludeFilter : IFilter<PlayerEquipment>
    {
        private IFilter<PlayerEquipment> _filter;
        private HashSet<Guid> _excludeSet;
        public ExcludeFilter(IFilter<PlayerEquipment> filter, HashSet<Guid> excludeSet)
        {
            _filter = filter;
            _excludeSet = excludeSet;
        }

        public List<PlayerEquipment> Filter(IEnumerable<PlayerEquipment> datas)
        {
            var list = new List<PlayerEquipment>();

            datas = _filter.Filter(datas);

            // A null or empty set excludes nothing, so the wrapped result is copied through as is.
            if(_excludeSet == null || _excludeSet.Count == 0)
            {
                list.AddRange(datas);
                return list;
            }

            foreach(var equip in datas)
            {
                // For example, with the set holding A's Id, input A, B yields B.
                if (_excludeSet.Contains(equip.Id))
                    continue;

                list.Add(equip);
            }

            return list;
        }
    }
}
