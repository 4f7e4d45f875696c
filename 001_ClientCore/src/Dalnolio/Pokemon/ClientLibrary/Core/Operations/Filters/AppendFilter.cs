/*
 * Runs the wrapped filter first, then appends extra equipment to its result, skipping any item the
 * list already contains so each added item appears once.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters
{
    public class AppendFilter : IFilter<PlayerEquipment>
    {
        private IFilter<PlayerEquipment> _filter;
        public List<PlayerEquipment> _appendEquipments;
        public AppendFilter(IFilter<PlayerEquipment> filter, List<PlayerEquipment> appendEquipments)
        {
            _filter = filter;
            // A null list is treated as empty, so Filter then just returns the wrapped filter's
            // result.
            _appendEquipments = appendEquipments ?? new List<PlayerEquipment>();
        }

        public List<PlayerEquipment> Filter(IEnumerable<PlayerEquipment> datas)
        {
            var list = _filter.Filter(datas);
            // Appended items go to the end, after any sorting done by the wrapped filter.
            foreach (var equip in _appendEquipments)
            {
                if (list.Contains(equip))
                    continue;
                list.Add(equip);
            }
            return list;
        }
    }
}
