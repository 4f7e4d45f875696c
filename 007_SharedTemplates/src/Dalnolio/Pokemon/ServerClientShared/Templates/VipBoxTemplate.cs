/*
 * Holds one VIP box: an item id, a byte VIP level requirement, a uint real money cost and a list
 * of TemplateWithCount entries.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class VipBoxTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string ItemId { get; internal set; }
        public byte RequireVipLevel { get; internal set; }
        public uint ConsumeRealMoney { get; internal set; }
        public List<TemplateWithCount> Items { get; internal set; }
    }
}
