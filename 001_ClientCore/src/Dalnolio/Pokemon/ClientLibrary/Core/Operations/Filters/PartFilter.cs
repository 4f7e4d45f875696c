/*
 * Runs the wrapped filter, then keeps only equipment whose template's Part equals the configured
 * part, preserving order.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations.Filters
{
    public class PartFilter : IFilter<PlayerEquipment>
    {
        private IFilter<PlayerEquipment> _filter;
        private PlayerEquipmentPart _part;
        public PartFilter(IFilter<PlayerEquipment> filter, PlayerEquipmentPart part)
        {
            _filter = filter;
            _part = part;
        }

        public List<PlayerEquipment> Filter(IEnumerable<PlayerEquipment> datas)
        {
            var list = new List<PlayerEquipment>();

            datas = _filter.Filter(datas);

            // None means no part restriction: everything from the wrapped filter passes.
            if(_part == PlayerEquipmentPart.None)
            {
                list.AddRange(datas);
                return list;
            }

            foreach(var equip in datas)
            {
                // The part is read from each item's template, fetched by TemplateId from the
                // template manager's cache, one lookup per item.
                var template = TemplateManager.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(equip.TemplateId);

                // Items whose template names any other part are skipped.
                if (_part != template.Part) continue;

                list.Add(equip);
            }

            return list;
        }
    }
}
