/*
 * Template row of client configuration. It holds URIs for the update server, upgrade address,
 * server status and update config, plus an update server directory and a local file name for the
 * update config. It also holds resource-list, config and overall version numbers and a Developer
 * flag. All setters are internal to this library.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class ConfigTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string UpdateServerUri { get; internal set; }
        public string UpgradeAddressUri { get; internal set; }
        public string UpdateServerDir { get; internal set; }
        public string ServerStatusUri { get; internal set; }
        public string UpdateConfigUri { get; internal set; }
        public string UpdateConfigLocalName { get; internal set; }
        public int ResourceListVersion { get; internal set; }
        public bool Developer { get; internal set; }
        public int ConfigVersion { get; internal set; }
        public ulong Version { get; internal set; }
    }
}
