/*
 * Describes one player-name postfix entry: an id, the text and the gender it goes with. Only code
 * in this assembly can set its values.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class PlayerNamePostfixTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public GenderTypes Gender { get; internal set; }
    }
}
