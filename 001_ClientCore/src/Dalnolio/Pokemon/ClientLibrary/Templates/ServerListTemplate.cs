/*
 * Describes one entry in the server list: display name, game and chat server addresses, open time,
 * zone, tag type and numeric server id, next to its string Id.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class ServerListTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string ServerName { get; internal set; }
        public string ServerUri { get; internal set; }
        public string ChatServerUri { get; internal set; }
        public System.DateTime ServerOpenTime { get; internal set; }
        public int ServerZoneId { get; internal set; }
        public ServerTagTypes ServerType { get; internal set; }
        public int ServerId { get; internal set; }
    }
}
