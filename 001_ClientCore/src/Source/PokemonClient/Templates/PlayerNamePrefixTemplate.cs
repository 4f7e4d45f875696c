using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class PlayerNamePrefixTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
    }
}
