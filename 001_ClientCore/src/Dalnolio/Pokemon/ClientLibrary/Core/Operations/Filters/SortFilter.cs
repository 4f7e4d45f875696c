/*
 * Runs the wrapped filter and sorts its result in place by BaseFightPoint, ascending or
 * descending.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters
{
    public class SortFilter : IFilter<PlayerEquipment>
    {
        private bool _isAsc;
        private IFilter<PlayerEquipment> _filter;

        public SortFilter(IFilter<PlayerEquipment> filter, bool isAsc)
        {
            _isAsc = isAsc;
            _filter = filter;
        }

        public List<PlayerEquipment> Filter(IEnumerable<PlayerEquipment> datas)
        {
            var list = _filter.Filter(datas);

            if(_isAsc)
            {
                list.Sort((x, y) => x.BaseFightPoint.CompareTo(y.BaseFightPoint));
            }
            else
            {
                // Negating the comparison reverses the order: points 10, 30, 20 come out 30, 20,
                // 10. List.Sort is unstable, so items with equal points may swap.
                list.Sort((x, y) => -x.BaseFightPoint.CompareTo(y.BaseFightPoint));
            }

            return list;
        }
    }
}
