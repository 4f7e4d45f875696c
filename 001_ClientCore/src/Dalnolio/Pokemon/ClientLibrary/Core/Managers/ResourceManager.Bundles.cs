/*
 * Holds the nested types the resource manager uses while loading: a per-asset record of where an
 * asset lives and which version it is, a per-bundle reference counter that decides when a bundle
 * can be unloaded, and the callback signature that delivers a loaded resource with its id,
 * version, result and caller data.
 */
using System;
using System.Threading;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Configuration;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using Object = UnityEngine.Object;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    public partial class ResourceManager
    {
        #region Inner Object

        private class AssetBundleInfo
        {
            private string _assetId;

            public string AssetId
            {
                set { _assetId = value; }
            }
            public string AssetName { get; set; }
            public string AssetPath { get; set; }
            public string BundleName { get; set; }
            public bool IsBuiltIn { get; set; }
            public string Version { get; set; }
            public ResourceListTemplate Template { get; set; }
        }

        /// <summary>
        /// Every request for the same bundle file shares one counter; AddRef and Release use
        /// Interlocked so the count changes atomically.
        /// </summary>
        private class BundleReferenceCounter
        {
            public bool Loaded = false;
            public int ReferenceCounter = 0;
            public AssetBundle Bundle { get; set; }
            public bool LoadFailed = false;

            public void AddRef()
            {
                Interlocked.Increment(ref ReferenceCounter);
            }

            public void Release()
            {
                Interlocked.Decrement(ref ReferenceCounter);
            }

            /// <summary>
            /// Unloads only when no request holds a reference; Unload(false) keeps objects already
            /// loaded from the bundle alive.
            /// </summary>
            public void TryUnload()
            {
                if (ReferenceCounter != 0)
                    return;

                Loaded = false;
                Bundle.Unload(false);
            }
        }

        #endregion

        #region Delegate

        public delegate void ResourceLoadedDelegate<in T, in TValue>(string assetId, T resource, string version, ResourceLoadResult result,
            TValue data)
            where T : UnityEngine.Object;

        #endregion
    }
}
