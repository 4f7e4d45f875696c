/*
 * Describes one downloadable resource: where it lives remotely and locally, its file type, size,
 * version, update stamp and compression flag. For an asset bundle it also gives the bundle's name,
 * its stage and the assets packed in it. All setters are internal, so only this client library
 * fills these entries.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets;

namespace Dalnolio.Pokemon.ClientLibrary.Templates
{
    public class ResourceListTemplate : ITemplate
    {
        public string Id { get; internal set; }
        public string RemoteUri { get; internal set; }
        public string LocalUri { get; internal set; }
        public FileTypes FileType { get; internal set; }
        public uint Size { get; internal set; }
        public string FileVersion { get; internal set; }
        public int LastUpdate { get; internal set; }
        public int IsCompressed { get; internal set; }
        public string BundleName { get; internal set; }
        public BundleStages BundleStage { get; internal set; }
        public List<ResourceListTemplate.BundleAssetInfo> Assets { get; internal set; }

        /// <summary>
        /// One asset inside the bundle, with its own id, name, path and version, plus a flag
        /// marking it as built in.
        /// </summary>
        public class BundleAssetInfo
        {
            public string AssetId { get; internal set; }
            public string Name { get; internal set; }
            public string AssetPath { get; internal set; }
            public string AssetVersion { get; internal set; }
            public bool IsBuiltIn { get; internal set; }
        }
    }
}
