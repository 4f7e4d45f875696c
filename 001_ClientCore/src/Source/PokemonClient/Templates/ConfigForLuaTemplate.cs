using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class ConfigForLuaTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string FileName { get; internal set; }
    }
}
