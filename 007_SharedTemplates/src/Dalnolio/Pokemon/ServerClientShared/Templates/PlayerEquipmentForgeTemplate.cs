/*
 * Holds forge options up to a level limit: the normal and honor forge list strings and the double
 * relic rate of an honor forge.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PlayerEquipmentForgeTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte LevelUpperLimit { get; internal set; }
        public string NormalForgeStr { get; internal set; }
        public string HonorForgestr { get; internal set; }
        public float HonorForgeDoubleRelicRate { get; internal set; }

        /// <summary>
        /// The equipment templates an honor forge can give, listed in HonorForgestr.
        /// </summary>
        public List<string> HonorForgeTemplateIds
        {
            // Splits HonorForgestr with TemplateLists.Split into a new list on each read.
            get { return TemplateLists.Split(HonorForgestr).ToList(); }
        }
    }
}
