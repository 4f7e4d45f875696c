/*
 * Holds a LootStr with an int Count; TutorialTemplate.RandomLoots holds a list of these.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Templates
{
    public class TutorialRandomLootInfo
    {
        public string LootStr { get; internal set; }
        public int Count { get; internal set; }
    }
}
