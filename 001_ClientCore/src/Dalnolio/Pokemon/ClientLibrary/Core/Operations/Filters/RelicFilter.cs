/*
 * Runs the wrapped filter, then splits equipment by whether it carries relic attributes: IsRelic
 * keeps items with at least one, NotRelic keeps items with none, and None keeps all.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using System.Linq;
namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters
{
    public class RelicFilter : IFilter<PlayerEquipment>
    {
        PlayerEquipmentOperations.RelicType _relicType;
        IFilter<PlayerEquipment> _filter;
        public RelicFilter(IFilter<PlayerEquipment> filter, PlayerEquipmentOperations.RelicType relicType)
        {
            _filter = filter;
            _relicType = relicType;
        }

        public List<PlayerEquipment> Filter(IEnumerable<PlayerEquipment> datas)
        {
            var list = new List<PlayerEquipment>();

            datas = _filter.Filter(datas);
            // None skips the per-item check and copies the wrapped result.
            if (_relicType == PlayerEquipmentOperations.RelicType.None)
            {
                list.AddRange(datas);
                return list;
            }
            foreach (var equipment in datas)
            {
                // Any relic type other than IsRelic or NotRelic matches neither branch, so the
                // loop then adds nothing and returns an empty list.
                if (_relicType == PlayerEquipmentOperations.RelicType.IsRelic)
                {
                    // For example, an item with two relic attributes passes IsRelic and is dropped
                    // under NotRelic.
                    if (0 < equipment.RelicAttributes.Count)
                    {
                        list.Add(equipment);
                    }
                }
                else if (_relicType == PlayerEquipmentOperations.RelicType.NotRelic)
                {
                    if (0 == equipment.RelicAttributes.Count)
                    {
                        list.Add(equipment);
                    }
                }
            }
            return list;
        }
    }
}
