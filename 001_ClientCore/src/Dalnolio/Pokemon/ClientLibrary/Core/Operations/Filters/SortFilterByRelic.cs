/*
 * Runs the wrapped filter and sorts its result in place by each item's template Rarity, ascending
 * when isAsc is true, otherwise descending.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters
{
    public class SortFilterByRelic : IFilter<PlayerEquipment>
    {
        private bool _isAsc;
        private IFilter<PlayerEquipment> _filter;

        public SortFilterByRelic(IFilter<PlayerEquipment> filter, bool isAsc)
        {
            _isAsc = isAsc;
            _filter = filter;
        }

        public List<PlayerEquipment> Filter(IEnumerable<PlayerEquipment> datas)
        {
            var list = _filter.Filter(datas);

            if(_isAsc)
            {
                list.Sort((x, y) => x.Template.Rarity.CompareTo(y.Template.Rarity));
            }
            else
            {
                // The negated comparison puts higher rarity first; items of equal rarity keep no
                // guaranteed order, since List.Sort is unstable.
                list.Sort((x, y) => -x.Template.Rarity.CompareTo(y.Template.Rarity));
            }

            return list;
        }
    }
}
