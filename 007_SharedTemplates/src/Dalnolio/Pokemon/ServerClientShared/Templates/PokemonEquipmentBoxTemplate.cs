/*
 * Holds one equipment box entry, with a byte player level cap (0–255) and a list of
 * EquipmentBoxInfo entries, settable only within this assembly.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class PokemonEquipmentBoxTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public byte PlayerLevelUpperLimit { get; internal set; }
        public List<EquipmentBoxInfo> equipmentBoxInfos { get; internal set; }
    }
}
