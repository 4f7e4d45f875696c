/*
 * Template row describing one client asset: its id, its type, its class and its asset name. Its
 * setters are internal to this library.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class AssetInfoTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public AssetTypes AssetType { get; internal set; }
        public AssetClasses AssetClass { get; internal set; }
        public string AssetName { get; internal set; }
    }
}
