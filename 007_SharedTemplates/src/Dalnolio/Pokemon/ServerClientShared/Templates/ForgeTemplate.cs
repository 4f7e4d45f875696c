/*
 * Holds one forge level: the rate of double attributes and the list of equipment info for that
 * level.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class ForgeTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte Level { get; internal set; }
        public float DoubleAttributesRate { get; internal set; }
        public List<ForgeEquipmentInfo> ForgeInfos { get; internal set; }
    }
}
