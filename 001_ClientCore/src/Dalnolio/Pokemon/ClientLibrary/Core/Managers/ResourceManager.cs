/*
 * Resolves asset ids to assets and hands them to callbacks, loading each from an AssetBundle with
 * Resources as the fallback. CoInitialize must run first: it builds the asset-id table from the
 * resource list templates, and every load checks for it. A request checks the shared cache and
 * downloads the bundle file if the updater asks for it. It then waits in FIFO queues, so bundles
 * are opened one at a time and Resources loads run one at a time. Per-bundle reference counts plus
 * a one-second delayed unload let requests that arrive close together reuse an open bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Configuration;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Object = UnityEngine.Object;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    public partial class ResourceManager : SingletonMonoBehaviourBase<ResourceManager>
    {
        #region Fields

        /// <summary>
        /// Keyed by full bundle file path, so every asset in one bundle shares one counter.
        /// </summary>
        private readonly Dictionary<string, BundleReferenceCounter> _bundleReferenceCounters =
            new Dictionary<string, BundleReferenceCounter>();

        private bool _needInit = true;

        private readonly List<Object> _dontDestroyObjects = new List<Object>();
        private readonly Dictionary<string, AssetBundleInfo> _bundleInfoByAssetId = new Dictionary<string, AssetBundleInfo>();

        /// <summary>
        /// FIFO of asset ids; only the id at the head may call Resources.LoadAsync.
        /// </summary>
        private Queue<string> _loadFromResourceQueue = new Queue<string>();
        /// <summary>
        /// Bundle paths in arrival order, each enqueued only if not already present; only the head
        /// bundle is opened and read, and it is popped when its asset queue empties.
        /// </summary>
        private Queue<string> _bundleQueue = new Queue<string>();
        /// <summary>
        /// Per bundle path, the asset ids waiting to be read from that bundle, in arrival order.
        /// </summary>
        private Dictionary<string, Queue<string>> _bundleAssetQueue = new Dictionary<string, Queue<string>>();
        /// <summary>
        /// Paths whose file is currently being opened; other requests for the same path wait until
        /// it is removed.
        /// </summary>
        private readonly HashSet<string> _loadingBundles = new HashSet<string>();

        #endregion

        private ResourceManager()
        {
        }

        #region Properties

        public ResourceCache Cache
        {
            get { return SingletonMonoBehaviourBase<ResourceCache>.Instance; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The body runs only on the first call; later calls do nothing and do not invoke
        /// completeCallback. _needInit is cleared right after the asset table is built, before the
        /// configs are set up.
        /// </summary>
        public IEnumerator CoInitialize(Action completeCallback)
        {
            if (_needInit)
            {
                yield return StartCoroutine(CoCacheResourceTemplates());

                _needInit = false;

                var playerLevelUpTemplates = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PlayerLevelUpTemplate>()
                    .ToList();
                PlayerConfig.SetPlayerConfig(playerLevelUpTemplates);

                var pokemonLevelUpTemplates =
                    SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonLevelUpTemplate>().ToList();
                PokemonConfig.SetPokemonConfig(pokemonLevelUpTemplates);
                GenerateCountConfig.SetGenerateCountConfig(SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<GenerateCountTemplate>().ToList());

                completeCallback();
            }
        }

        public IEnumerator CoLoadResource<TResource, TCallbackParameter>(string assetId, ResourceLoadedDelegate<TResource, TCallbackParameter> callback,
            bool useCache = true, bool dontInstantiate = false, bool forceInstantiate = false, TCallbackParameter data = default(TCallbackParameter), bool cancalOnUIClose = false)
            where TResource : Object
        {
            // Throws InvalidOperationException until CoInitialize has built the asset table.
            CheckIfInitCompleteOrThrowException();

            var info = GetBundleInfo(assetId);
            var result = ResourceLoadResult.Failure;

            var version = string.Empty;

            // Unknown id: the callback still runs, with a null resource and a Failure result.
            if (info == null)
            {
                yield return false;
                callback(assetId, null, version, result, data);
                yield break;
            }

            Object loadedAsset = null;
            
            Coroutine<bool> loadCoroutine = null;

            version = info.Version;

            // A cache hit skips loading and counts as Success; the cached asset still goes through
            // TryInstantiate, so a cached prefab yields a fresh clone.
            loadedAsset = Cache.GetResource(assetId);
            if (loadedAsset == null)
            {
                if (SingletonMonoBehaviourBase<ResourceUpdater>.Instance.IsNeedDownload(info.Template))
                    yield return StartCoroutine(SingletonMonoBehaviourBase<ResourceUpdater>.Instance.CoDownloadFile(info.Template));

                var success = false;

                // Development builds skip the bundle and go straight to Resources when the updater
                // reports it not updated. Otherwise the bundle is tried first, and its coroutine's
                // final yield, the success flag, is read through ReturnValue.
                if (!(CompileTimeConfig.IsDevelopmentBuild && !SingletonMonoBehaviourBase<ResourceUpdater>.Instance.IsResourceUpdated(info.Template)))
                {
                    loadCoroutine = StartCoroutine<bool>(CoLoadFromBundle(assetId, info, x => loadedAsset = x));
                    yield return loadCoroutine.ActualCoroutine;

                    try
                    {
                        success = loadCoroutine.ReturnValue;
                    }
                    catch (Exception e)
                    {
                        DebugLog.LogWarning("[WARN] 资源加载失败，异常: {0}", e);
                    }
                }

                // A failed or throwing bundle load falls back to Resources, replacing
                // loadCoroutine so the result below reflects the fallback.
                if (!success)
                {
                    loadCoroutine = StartCoroutine<bool>(CoLoadFromResource(assetId, info, x => loadedAsset = x));
                    yield return loadCoroutine.ActualCoroutine;
                }

                try
                {
                    // Only a successful, non-null load is cached, and only when useCache is set; a
                    // false flag maps to NotFound, an exception here to Failure.
                    if (loadCoroutine.ReturnValue && useCache && loadedAsset != null)
                    {
                        Cache.CacheResource(assetId, loadedAsset);
                    }
                    result = loadCoroutine.ReturnValue ? ResourceLoadResult.Success : ResourceLoadResult.NotFound;
                }
                catch (Exception e)
                {
                    result = ResourceLoadResult.Failure;
                    DebugLog.LogFatal("[FATAL] 资源加载失败，异常: {0}", e);
                }
            }
            else
            {
                result = ResourceLoadResult.Success;
            }

            TResource instantiated = null;
            if (result == ResourceLoadResult.Success)
            {
                instantiated = TryInstantiate<TResource>(loadedAsset, dontInstantiate, forceInstantiate);
            }

            callback(assetId, instantiated, version, result, data);
        }

        /// <summary>
        /// A loaded prefab is instantiated into the scene (unless told not to), other assets only when forced.
        /// </summary>
        private static TResource TryInstantiate<TResource>(Object loadedAsset, bool dontInstantiate, bool forceInstantiate)
            where TResource : Object
        {
            // forceInstantiate is tested first, so it wins over dontInstantiate; a non-GameObject
            // with neither flag is returned as-is, and a type mismatch gives null from the as
            // cast.
            if (forceInstantiate || (!dontInstantiate && loadedAsset is GameObject))
                return Instantiate(loadedAsset) as TResource;
            return loadedAsset as TResource;
        }

        private IEnumerator CoLoadFromResource(string assetId, AssetBundleInfo info, Action<Object> callback)
        {
            // The id is enqueued before waiting and dequeued only after the load, so the next
            // queued Resources load starts only when this one finishes.
            _loadFromResourceQueue.Enqueue(assetId);

            yield return CoWaitForQueue(_loadFromResourceQueue, assetId);

            // For example AssetPath "Prefabs/UI" and AssetName "Window" give "Prefabs/UI/Window",
            // relative to a Resources folder.
            var path = info.AssetPath + "/" + info.AssetName;
            var loadAssetAsync = Resources.LoadAsync(path);

            yield return loadAssetAsync;

            var loadedAsset = loadAssetAsync.asset;

            _loadFromResourceQueue.Dequeue();

            callback(loadedAsset);

            yield return (loadedAsset != null);
        }

        private IEnumerator CoLoadFromBundle(string assetId, AssetBundleInfo info, Action<Object> callback)
        {
            var path = GetBundlePath(info);
            // The reference is registered before any waiting, so a delayed unload scheduled by an
            // earlier request sees a non-zero count and keeps the bundle open.
            if (!_bundleReferenceCounters.ContainsKey(path))
            {
                _bundleReferenceCounters.Add(path, new BundleReferenceCounter());
            }

            var counter = _bundleReferenceCounters[path];

            counter.AddRef();

            if (!_bundleQueue.Contains(path))
                _bundleQueue.Enqueue(path);
            if (!_bundleAssetQueue.ContainsKey(path))
            {
                _bundleAssetQueue.Add(path, new Queue<string>());
            }

            _bundleAssetQueue[path].Enqueue(assetId);

            // Waits until this bundle reaches the head of the bundle queue, then until no other
            // request is opening the same file.
            yield return CoWaitForQueue(_bundleQueue, path);

            while (_loadingBundles.Contains(path))
                yield return null;

            // Opens the file when it is not open yet or an earlier open failed, so a failed bundle
            // is retried on the next request.
            if (!counter.Loaded || counter.LoadFailed)
            {
                _loadingBundles.Add(path);
                yield return StartCoroutine(CoLoadBundle(path, counter));
                _loadingBundles.Remove(path);
            }

            Object loadedAsset = null;

            if (counter.Loaded)
            {
                var bundle = counter.Bundle;

                // Assets of one bundle are read one at a time in request order; when the last
                // queued asset is done, the bundle leaves the bundle queue and the next bundle may
                // proceed.
                yield return CoWaitForQueue(_bundleAssetQueue[path], assetId);

                var request = bundle.LoadAsync(info.AssetName, typeof(Object));
                yield return request;

                loadedAsset = request.asset;
                _bundleAssetQueue[path].Dequeue();
                if (_bundleAssetQueue[path].Count == 0)
                    _bundleQueue.Dequeue();
            }

            // Drops this request's reference, then checks one second later whether any remain
            // before unloading.
            counter.Release();
            StartCoroutine(CoDelayedUnload(counter));

            callback(loadedAsset);

            yield return (loadedAsset != null);
        }

        private IEnumerator CoDelayedUnload(BundleReferenceCounter counter)
        {
            yield return new WaitForSeconds(1);

            counter.TryUnload();
        }

        /// <summary>
        /// Polls once per frame until waitFor is at the head of q, giving FIFO order among callers
        /// that enqueued into q.
        /// </summary>
        private IEnumerator CoWaitForQueue(Queue<string> q, string waitFor)
        {
            while (q.Peek() != waitFor)
                yield return null;
        }

        #endregion

        #region Public Methods

        public void DestroyCachedResource(Object resource)
        {
            TryDestroy(resource);
        }

        public void DestroyResource(Object resource)
        {
            TryDestroy(resource);
        }

        #endregion

        #region Inner Methods

        protected override void OnAwake()
        {
        }

        private void CheckIfInitCompleteOrThrowException()
        {
            if (_needInit)
                throw new InvalidOperationException("使用ResourceManager前，需要先调用CoInitialize");
        }

        /// <summary>
        /// Only AssetBundle-type templates are indexed. When an id appears in several templates,
        /// the entry with the ordinally greater version string wins, and an equal version is
        /// overwritten by the later template; for example, a stored "1.2" compared with a new
        /// "1.10" is greater, so "1.2" is kept.
        /// </summary>
        private IEnumerator CoCacheResourceTemplates()
        {
            var templates = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<ResourceListTemplate>().ToList();
            
            foreach (var template in templates)
            {
                if (template.FileType != FileTypes.AssetBundle)
                {
                    continue;
                }
                foreach (var asset in template.Assets)
                {
                    if (_bundleInfoByAssetId.ContainsKey(asset.AssetId) && string.CompareOrdinal(_bundleInfoByAssetId[asset.AssetId].Version, asset.AssetVersion) > 0)
                        continue;
                    
                    _bundleInfoByAssetId[asset.AssetId] = new AssetBundleInfo
                    {
                        AssetId = asset.AssetId,
                        AssetName = asset.Name,
                        AssetPath = asset.AssetPath,
                        BundleName = template.BundleName,
                        IsBuiltIn = asset.IsBuiltIn,
                        Template = template,
                        Version = asset.AssetVersion
                    };
                }
            }

            yield return null;
        }

        private static string GetBundlePath(AssetBundleInfo info)
        {
            // Built-in bundles come from the streaming-assets path, others from the downloaded
            // bundle path; BundleName "ui" becomes "<root>/ui.unity3d".
            return (info.IsBuiltIn
                ? GamePath.StreamingAssetPath
                : GamePath.AssetBundlePath) + "/" + info.BundleName + ".unity3d";
        }

        private AssetBundleInfo GetBundleInfo(string assetId)
        {
            AssetBundleInfo result;
            // An unknown id is logged and yields null, which the caller reports as Failure.
            if (!_bundleInfoByAssetId.TryGetValue(assetId, out result))
                DebugLog.LogError("[ERROR] 资源未找到 {0}", assetId);

            return result;
        }

        private IEnumerator CoLoadBundle(string filePath, BundleReferenceCounter counter)
        {
            // A fresh GUID key per call keeps concurrent loads from reading each other's file from
            // the FileLoader.
            var key = Guid.NewGuid().ToString();
            yield return StartCoroutine(FileLoader.Instance.CoQueueLoadSingleFile(key, filePath));

            var file = FileLoader.Instance.GetFile(key);

            if (!String.IsNullOrEmpty(file.Error) || file.Bundle == null)
            {
                DebugLog.LogError("[ERROR] 未能载入 Assetbundle {0}", filePath);

                // Failure sets both flags; the LoadFailed check in CoLoadFromBundle then reopens
                // the file on the next request.
                counter.LoadFailed = true;
                counter.Loaded = true;
            }
            else
            {
                counter.Loaded = true;
                counter.Bundle = file.Bundle;
            }
        }

        private static bool ShouldInstantiate(Type objectType)
        {
            return objectType == typeof(GameObject);
        }

        private void TryDestroy(Object o)
        {
            // Only GameObjects are destroyed. An object in the keep list survives this call but is
            // removed from the list, so a second call destroys it.
            var shouldDestroy = o is GameObject && !_dontDestroyObjects.Contains(o);

            _dontDestroyObjects.Remove(o);

            if (shouldDestroy)
                Destroy(o);
        }
        #endregion
    }
}
