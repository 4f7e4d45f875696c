/*
 * Holds one tutorial entry: a position, a stage id, int experience, long game money, three loot
 * strings kept as raw text, and a list of TutorialRandomLootInfo. GameMoney is signed here, unlike
 * the unsigned money fields in other templates.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class TutorialTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Position { get; internal set; }
        public string StageId { get; internal set; }
        public int Exp { get; internal set; }
        public long GameMoney { get; internal set; }
        public string ItemLootStr { get; internal set; }
        public string PokemonLootStr { get; internal set; }
        public string PlayerEquipmentLootStr { get; internal set; }
        public List<TutorialRandomLootInfo> RandomLoots { get; internal set; }
    }
}
