/*
 * Template row that maps an id to a FileName. Both setters are internal to this library.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class ConfigForLuaTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string FileName { get; internal set; }
    }
}
