/*
 * Keeps the game's downloadable resources in step with an update server. It fetches Config.xml,
 * decides from its version numbers whether the client must be upgraded or the local config and
 * resource list replaced, then downloads each listed resource that the local cache reports missing
 * or stale. BeginCheckUpdate starts a chain of coroutines, with _error and _failedFiles carrying
 * failure state back to CoBeginCheckUpdateRoutineHelper, which reports the outcome through the
 * resource event holder. The nested LocalFileInfoList keeps per-resource timestamp, size and
 * version records in a binary cachestate.dat file, while ResourceUpdateHistory keeps in
 * PlayerPrefs the IDs downloaded since the resource list last changed. Progress is reported from
 * 0.01 up to 1.0, with the download phase filling 0.05 to 1.0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Configuration;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Definations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using Dalnolio.Utilities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Resource
{
    /// <summary>
    /// Single scene object that drives the whole update; its fields hold the state of one update
    /// run and are reset by BeginCheckUpdate rather than by scene changes.
    /// </summary>
    public class ResourceUpdater : SingletonMonoBehaviourBase<ResourceUpdater>
    {
        /// <summary>
        ///     Describes the last error when updating.
        /// </summary>
        public enum UpdateErrors
        {
            /// <summary>
            ///     Everything is OK.
            /// </summary>
            Ok,

            /// <summary>
            ///     Download config file or update list file failed.
            /// </summary>
            ConfigDownloadFailed,

            /// <summary>
            ///     Need client update.
            /// </summary>
            ClientNeedUpdate,

            /// <summary>
            ///     An exception is via.
            /// </summary>
            Exception,

            /// <summary>
            ///     None of the above :)
            /// </summary>
            UnknownError
        }

        /// <summary>
        /// 更新时的错误状态
        /// </summary>
        private UpdateErrors _error;

        /// <summary>
        ///     下载失败的文件ID列表
        /// </summary>
        private List<string> _failedFiles;

        /// <summary>
        /// 是否在更新时等待用户确认下载
        /// </summary>
        private bool _downloadWaitingUserConfirmation = true;

        /// <summary>
        ///     The last progress we reported, started from 0 while update is beginning.
        /// </summary>
        private float _lastProgress;

        /// <summary>
        /// Resource list keyed by template Id, filled in CoBeginCheckUpdateRoutine before
        /// CoCheckUpdates runs; CoCheckUpdates and OnFileDownloaded index it directly, so every
        /// downloaded id must be a key here.
        /// </summary>
        private Dictionary<string, ResourceListTemplate> _resourceList;

        /// <summary>
        /// True from BeginCheckUpdate until CoBeginCheckUpdateRoutineHelper finishes; while set,
        /// further BeginCheckUpdate calls return at once.
        /// </summary>
        private bool _updating;

        /// <summary>
        ///     The event holder.
        /// </summary>
        private static IResourceEventHolder ResourceEvents;

        /// <summary>
        /// When false, CoBeginCheckUpdateRoutineHelper skips all checking and, since _error stays
        /// Ok, goes straight to OnUpdateCompleted.
        /// </summary>
        private bool _checkUpdate = true;


        /// <summary>
        /// 用户是否确认下载
        /// </summary>
        private bool _userConfirmedDownload = false;

        /// <summary>
        /// Base address for resource downloads: server URI, server directory and full client
        /// version number, with no trailing slash; resource paths are appended after a '/'.
        /// </summary>
        private string _updateServerUri;

        private ResourceUpdater()
        {
        }

        /// <summary>
        /// Unity calls this on pause and on resume; the file records are saved only on pause, so
        /// downloads finished before the pause keep their records.
        /// </summary>
        public void OnApplicationPause(bool pausing)
        {
            if (pausing)
            {
                TrySaveLocalFileInfo();
            }
        }

        /// <summary>
        ///     Get if a resource is required to download.
        /// </summary>
        /// <param name="r">Resource</param>
        /// <returns>If the resource requires downloading.</returns>
        public bool IsNeedDownload(ResourceListTemplate r)
        {
            // Both queries need LocalFileInfoList.Instance, which exists only after
            // CoWaitForLoadLocalFileInfo has run during an update check.
            return LocalFileInfoList.Instance.IsNeedDownload(r);
        }

        /// <summary>
        ///     更新完成后调用来查询资源是否可用
        /// </summary>
        /// <param name="r">资源</param>
        /// <returns>资源是否可用</returns>
        public bool IsResourceUpdated(ResourceListTemplate r)
        {
            return LocalFileInfoList.Instance.IsDownloaded(r);
        }

        /// <summary>
        ///     Begin checking update.
        /// </summary>
        public void BeginCheckUpdate(bool checkUpdate)
        {
            // Re-entry guard: a second call during an update is ignored, not queued.
            if (_updating)
                return;

            // The event holder is fetched here, before any event is raised; every coroutine below
            // relies on it being set.
            ResourceEvents = EventSenders.ResourceEventHolder;

            //Data will not be re-initialized when the scene changed
            _updating = true;
            _checkUpdate = checkUpdate;
            _lastProgress = 0.0f;
            // Failures from an earlier run are dropped so CoDownloadNewFiles judges only this
            // run's downloads.
            _failedFiles.Clear();
            _error = UpdateErrors.Ok;

            ResourceEvents.OnBeginCheckUpdate();
            // Control returns at once; the update continues over later frames in
            // CoBeginCheckUpdateRoutineHelper.
            StartCoroutine(CoBeginCheckUpdateRoutineHelper());
        }

        /// <summary>
        ///     确认都否更新
        /// </summary>
        /// <param name="confirmed">是否确认</param>
        public void ConfirmDownload(bool confirmed)
        {
            // Ends the wait loop in CoWaitingUserConfirmation; CoShouldContinueDownloadFile reads
            // the answer once that loop exits.
            _downloadWaitingUserConfirmation = false;
            _userConfirmedDownload = confirmed;
        }

        /// <summary>
        ///     初始化变量
        /// </summary>
        protected override void OnAwake()
        {
            _updating = false;
            // _failedFiles must exist before BeginCheckUpdate clears it.
            _failedFiles = new List<string>();
        }

        public void OnDestroy()
        {
            // Persists any file records changed since the last save when the object is torn down.
            TrySaveLocalFileInfo();
        }

        private void TrySaveLocalFileInfo()
        {
            // Instance is null until local file info has been loaded, so saving is skipped before
            // the first update check.
            if (LocalFileInfoList.Instance != null)
                LocalFileInfoList.Instance.Save();
        }

        /// <summary>
        ///     加载更新配置， 更新下载配置， 检查模板和配置更新
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoCheckUpdates()
        {
            // The two PlayerPrefs timestamps decide whether a scan is needed: the defaults 0 and
            // -1 differ, so a first run scans; CoDownloadNewFiles copies the check time into
            // LastUpdateFinish on success, making them equal, so later runs skip the scan until
            // ClearUpdateHistory resets both.
            int lastUpdateCheckTime = PlayerPrefs.GetInt("LastUpdateCheckTime", 0);
            int lastUpdateFinish = PlayerPrefs.GetInt("LastUpdateFinish", -1);
            // items collects the pending downloads, and totalFileSize, the sum of their sizes in
            // bytes, decides whether the cellular prompt is needed.
            var items = new List<FileLoader.LoadingFileInfo>();
            UInt32 totalFileSize = 0;
            if (lastUpdateCheckTime != lastUpdateFinish)
            {
                // The check time is written before scanning, so a run that stops before
                // CoDownloadNewFiles completes leaves LastUpdateFinish behind and the next run
                // scans again.
                int timestamp = DateTime.Now.ToUnixTimestamp();
                PlayerPrefs.SetInt("LastUpdateCheckTime", timestamp);
                PlayerPrefs.Save();
                // IDs already in the update history were downloaded earlier for this resource list
                // and are left out.
                var updateHistory = _resourceList.Keys.Except(ResourceUpdateHistory.LoadUpdateHistory());
                int processedFiles = 0;
                foreach (string id in updateHistory)
                {
                    ResourceListTemplate resource = _resourceList[id];
                    if (!LocalFileInfoList.Instance.IsNeedDownload(resource))
                    {
                        DebugLog.LogInfo("[INFO] 资源 " + resource.LocalUri + " 无需更新...");
                        processedFiles++;
                        // Every 50 skipped files the loop yields a frame, since each
                        // IsNeedDownload call may read file sizes from disk; for example, 120
                        // up-to-date files cost two pauses.
                        if (processedFiles % 50 == 0)
                        {
                            yield return null;
                        }
                        continue;
                    }
                    // The '?r=' random query makes each URL unique, so caches between client and
                    // server cannot serve an old copy.
                    items.Add(new FileLoader.LoadingFileInfo(id,
                        string.Concat(_updateServerUri, "/", resource.RemoteUri, "?r=", ThreadSafeRandom.NextDouble()), resource.Size));
                    totalFileSize += resource.Size;
                }
            }

            // Scanning ends the 0 to 0.05 setup part of the progress; CoWaitForAllFilesDownloaded
            // maps the download onto 0.05 to 1.0.
            ResourceEvents.OnUpdateProgress(0.05f);
            this._lastProgress = 0.05f;

            yield return StartCoroutine(CoWaitForUserInputOrContinue(items, totalFileSize));
        }

        /// <summary>
        ///     等待用户确认下载
        /// </summary>
        /// <param name="items">待下载的文件</param>
        /// <param name="totalFileSize">文件大小</param>
        /// <returns></returns>
        private IEnumerator CoWaitForUserInputOrContinue(List<FileLoader.LoadingFileInfo> items, uint totalFileSize)
        {
            // With nothing to download there is no prompt, and CoDownloadNewFiles still runs to
            // record completion.
            if (totalFileSize > 0)
            {
                Coroutine<bool> coroutine = StartCoroutine<bool>(CoShouldContinueDownloadFile(totalFileSize));
                yield return coroutine.ActualCoroutine;

                // A declined download stops here: CoDownloadNewFiles is not started, so
                // LastUpdateFinish is not updated and the next check scans again.
                if (coroutine.ReturnValue == false)
                {
                    yield return false;
                    yield break;
                }
            }

            // Reached on Wi-Fi, after a confirmed cellular prompt, or when no bytes are pending.
            yield return StartCoroutine(CoDownloadNewFiles(items, totalFileSize));
        }

        /// <summary>
        ///     等待用户确认下载
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator CoWaitingUserConfirmation()
        {
            // Polled once per frame until ConfirmDownload clears the flag.
            while (_downloadWaitingUserConfirmation)
            {
                yield return null;
            }
        }

        /// <summary>
        ///     在网络状态发生变化时确认用户是否决定下载
        /// </summary>
        /// <param name="fileSize">下载的文件大小</param>
        /// <returns>用户是否继续更新</returns>
        private IEnumerator CoShouldContinueDownloadFile(UInt32 fileSize)
        {
            // Any reachability other than the carrier data network, including no connection,
            // continues without asking.
            if (!IsUsingCellularNetwork())
            {
                yield return true;
            }
            else
            {
                //更换为移动网络时确认
                ResourceEvents.OnCellularNetworkDownloadNotify(new UpdateInfoEventArgs(fileSize));

                //不能使用yield直接返回 必须有次确认过程
                yield return StartCoroutine(CoWaitingUserConfirmation());

                // Whatever ConfirmDownload last passed is returned as the decision.
                yield return _userConfirmedDownload;
            }
        }

        private bool IsUsingCellularNetwork()
        {
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }

        /// <summary>
        /// Set only by CoQueryUpgradeUrl after the server reports a newer client version; left
        /// unchanged if that query fails.
        /// </summary>
        public string UpgradeFileAddress { get; private set; }

        public UInt64 NextVersionCode { get; private set; }


        private IEnumerator CoQueryUpgradeUrl(string url, UInt64 newVer)
        {
            // The request URL is the given base, then the platform code from the platform
            // functions, then a '?t=' timestamp so each query gets a distinct address.
            WWW www =
                new WWW(url + SingletonMonoBehaviourBase<ClientApplication>.Instance.PlatformFunctions.GetRechargePlatformCode() + "?t=" +
                        DateTime.Now.ToUnixTimeTimestamp());

            try
            {
                yield return www;

                // On a network error the properties keep their previous values, and the update
                // still ends with ClientNeedUpdate.
                if (!string.IsNullOrEmpty(www.error))
                {
                    DebugLog.LogError("[ERROR] Cannot get upgrade address.Error is {0}", www.error);
                    yield break;
                }

                try
                {
                    UpgradeFileAddress = www.text;
                    NextVersionCode = newVer;
                    DebugLog.LogDebug("[DEBUG] Update package: {0}", UpgradeFileAddress);
                }
                catch (Exception ex)
                {
                    DebugLog.LogError("[ERROR] Something wrong while get upgrade address.Error is {0}.\nData {1}", ex.Message, www.text);
                }
            }
            finally
            {
                // The finally block disposes the request whether the coroutine completes or breaks
                // out early.
                if (www != null)
                    www.Dispose();
            }
        }

        /// <summary>
        ///     Check/download latest update info file and resource template file.
        /// </summary>
        /// <returns>An IEnumerator object which contains info about download progress.</returns>
        private IEnumerator CoBeginCheckUpdateRoutine()
        {
            //Get application cached info
            TemplateManager templateManager = TemplateManager.Instance;
            // Built-in templates are initialized first so the config template below can be loaded.
            yield return StartCoroutine(templateManager.CoInitializeInternalTemplates());

            // The config comes from CoLoadTemplateFromUpdatingFile when that returns any entry,
            // otherwise from CoLoadTemplateFromFile; only the first entry is used.
            var config = StartCoroutine<List<ConfigTemplate>>(TemplateManager.Instance.CoLoadTemplateFromUpdatingFile<ConfigTemplate>());

            yield return config.ActualCoroutine;

            ConfigTemplate defaultConfigTemplate;

            if (config.ReturnValue == null || config.ReturnValue.Count == 0)
            {
                var configs = StartCoroutine<List<ConfigTemplate>>(TemplateManager.Instance.CoLoadTemplateFromFile<ConfigTemplate>());

                yield return configs.ActualCoroutine;

                defaultConfigTemplate = configs.ReturnValue[0];
            }
            else
            {
                defaultConfigTemplate = config.ReturnValue[0];
            }

            // Config.xml is fetched from the current config's server and checked for the expected
            // XML header before it is written to the temporary template folder.
            string configUri = defaultConfigTemplate.UpdateServerUri + defaultConfigTemplate.UpdateServerDir + "Config.xml";

            yield return StartCoroutine(CoDownloadTempConfig(configUri, "Config.xml", true));

            // A failed or malformed Config.xml stops the routine; yielding false hands the failure
            // to the waiting helper.
            if (_error != UpdateErrors.Ok)
            {
                yield return false;
                yield break;
            }

            ResourceEvents.OnUpdateProgress(0.02f);

            {
                var templates = StartCoroutine<List<ConfigTemplate>>(TemplateManager.Instance.CoLoadTemplateFromUpdatingFile<ConfigTemplate>());

                yield return templates.ActualCoroutine;

                // Single throws unless exactly one config template is loaded.
                ConfigTemplate tempConfig = templates.ReturnValue.Single();

                // A server Version above this client's full version number means resources cannot
                // be updated in place: the upgrade address is fetched and the routine stops with
                // ClientNeedUpdate.
                if (tempConfig.Version > ConstantConfig.GetFullClientVersionNumber())
                {
                    _error = UpdateErrors.ClientNeedUpdate;
                    yield return StartCoroutine(CoQueryUpgradeUrl(tempConfig.UpgradeAddressUri, tempConfig.Version));
                    yield return false;
                    yield break;
                }
                //如果服务器配置版本比本地高 则升级配置

                bool updateConfig = !(tempConfig.Version < defaultConfigTemplate.Version ||
                                    (tempConfig.Version == defaultConfigTemplate.Version &&
                                     (defaultConfigTemplate.ConfigVersion > tempConfig.ConfigVersion ||
                                      defaultConfigTemplate.ConfigVersion == tempConfig.ConfigVersion &&
                                      defaultConfigTemplate.ResourceListVersion >= tempConfig.ResourceListVersion)));
                //Clear update cache if needed.
                if (updateConfig)
                {
                    // updateConfig is true only when the server is ahead: higher Version, or equal
                    // Version and higher ConfigVersion, or both equal and higher
                    // ResourceListVersion. For example, local (5, 2, 7) against server (5, 2, 8)
                    // updates, while against (5, 2, 7) it does not. On update the cache is
                    // cleared, paths reinitialized and the new Config.xml moved into place.
                    GameManager.ClearUpdateCache(true, true);
                    GamePath.Initialize();
                    MoveTemporaryTemplateToCurrent("Config.xml");
                }
                else
                {
                    // Otherwise the downloaded copy is discarded and the local config stays
                    // current.
                    DeleteTemporaryTemplate("Config.xml");
                }

                //If there is a new resource list we download it.
                bool resourceListUpdated = updateConfig;

                // The resource list still on disk is loaded here only to build the local file
                // records on a first run, before a new list may replace it.
                var resource = StartCoroutine<List<ResourceListTemplate>>(TemplateManager.Instance.CoLoadTemplateFromFile<ResourceListTemplate>());
                yield return resource.ActualCoroutine;
                // Blocks until LocalFileInfoList.Instance exists.
                yield return StartCoroutine(CoWaitForLoadLocalFileInfo(resource.ReturnValue));

                string configUpdateUri;

                if (resourceListUpdated)
                {
                    // The update list sits under a directory named after the full client version
                    // number, so each client version reads its own list.
                    configUpdateUri = tempConfig.UpdateServerUri + tempConfig.UpdateServerDir +
                                      ConstantConfig.GetFullClientVersionNumber() + "/" + tempConfig.UpdateConfigUri;
                    // Unlike Config.xml, this list is not checked for the XML header.
                    yield return StartCoroutine(CoDownloadTempConfig(configUpdateUri, tempConfig.UpdateConfigLocalName, false));
                    if (_error != UpdateErrors.Ok)
                    {
                        yield return false;
                        yield break;
                    }

                    // A new resource list invalidates the download history and resets both
                    // timestamps, so CoCheckUpdates scans every resource against it.
                    ResourceUpdateHistory.ClearUpdateHistory();
                    MoveTemporaryTemplateToCurrent(tempConfig.UpdateConfigLocalName);
                }
                else
                {
                    // With no new list the temporary copy is deleted, if present.
                    DeleteTemporaryTemplate(tempConfig.UpdateConfigLocalName);
                }

                ResourceEvents.OnUpdateProgress(0.03f);

                //Load resource list
                resource = StartCoroutine<List<ResourceListTemplate>>(TemplateManager.Instance.CoLoadTemplateFromFile<ResourceListTemplate>());
                yield return resource.ActualCoroutine;

                // ToDictionary throws if two entries share an Id.
                _resourceList = resource.ReturnValue.ToDictionary(x => x.Id, x => x);

                // Must be set before CoCheckUpdates builds download URLs from it.
                _updateServerUri = tempConfig.UpdateServerUri + tempConfig.UpdateServerDir + ConstantConfig.GetFullClientVersionNumber();

                yield return StartCoroutine(CoCheckUpdates());

                // Saved after CoCheckUpdates returns, whether downloads were made, failed or
                // declined.
                LocalFileInfoList.Instance.Save(); //如果成功则保存信息 ^^
                yield return true;
            }
        }

        /// <summary>
        ///     Load local info file.
        /// </summary>
        /// <param name="res">File list template</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator CoWaitForLoadLocalFileInfo(IEnumerable<ResourceListTemplate> res)
        {
            // cachestate.dat is read on a thread-pool thread so the main thread keeps running
            // frames; the loop below polls Instance each frame until the worker publishes it.
            ThreadPool.QueueUserWorkItem(o => LoadLocalFileInfoWorker(res));

            while (LocalFileInfoList.Instance == null)
            {
                yield return null;
            }
        }

        /// <summary>
        ///     Loads the local file information worker.
        /// </summary>
        private static void LoadLocalFileInfoWorker(IEnumerable<ResourceListTemplate> res)
        {
            // Load leaves Instance null only when cachestate.dat does not exist; that case builds
            // first-run records from the current resource list.
            LocalFileInfoList.Load();
            if (LocalFileInfoList.Instance == null)
                LocalFileInfoList.OnFirstRun(res);
        }

        /// <summary>
        ///     The routine executed when update is completed.
        /// </summary>
        private void OnUpdateCompleted()
        {
            // Listeners hear of completion before TemplateManager starts reinitializing from the
            // updated files.
            ResourceEvents.OnUpdateCompleted();

            StartCoroutine(TemplateManager.Instance.CoInitialize());
        }

        /// <summary>
        ///     对ResourceUpdater.BeginUpdate()使用的协同程序的Helper函数
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoBeginCheckUpdateRoutineHelper()
        {
            // 0.01 marks the start; later stages report 0.02, 0.03, 0.05 and then download
            // progress up to 1.0.
            ResourceEvents.OnUpdateProgress(0.01f);

            if (_checkUpdate)
            {
                // Coroutine<bool> wraps the routine so its yielded result can be read after it
                // finishes.
                Coroutine<bool> coroutine = StartCoroutine<bool>(CoBeginCheckUpdateRoutine());
                yield return coroutine.ActualCoroutine;

                try
                {
                    DebugLog.LogDebug("[DEBUG] Update status: {0} {1}", _error, coroutine.ReturnValue);
                }
                catch (Exception e)
                {
                    DebugLog.LogFatal("[FATAL] 更新失败，异常: {0}", e + e.StackTrace);
                    _error = UpdateErrors.Exception;
                }
            }

            // Cleared before events fire, so a failure handler may call BeginCheckUpdate again.
            _updating = false;

            // Only _error decides the outcome here; the routine's yielded bool is logged but not
            // tested.
            if (_error != UpdateErrors.Ok)
            {
                DebugLog.LogDebug("[DEBUG] 更新失败 {0}", _error);
                ResourceEvents.OnUpdateFailed(_error);

                yield return false;
            }
            else
            {
                OnUpdateCompleted();
            }
        }

        /// <summary>
        ///     下载单个文件 阻塞下载
        /// </summary>
        /// <param name="template">File info.</param>
        /// <returns>IEnumerator</returns>
        public IEnumerator CoDownloadFile(ResourceListTemplate template)
        {
            // Unlike batch downloads, no '?r=' query is appended to this URL.
            yield return StartCoroutine(SingletonMonoBehaviourBase<FileLoader>.Instance.CoQueueLoadSingleFile(template.Id,
                string.Concat(_updateServerUri, "/", template.RemoteUri), template.Size));
            FileLoader.LoadedFile file = SingletonMonoBehaviourBase<FileLoader>.Instance.GetFile(template.Id);

            // Any AssetBundle the loader built from the data is unloaded together with its loaded
            // objects, since only the raw bytes are saved.
            if (file.Bundle != null)
            {
                file.Bundle.Unload(true);
            }

            // Saving, history and failure tracking go through the same callback as batch
            // downloads.
            OnFileDownloaded(template.Id, file.Error, file.Stream);
        }

        /// <summary>
        ///     开始批量下载
        /// </summary>
        /// <param name="items">下载列表</param>
        /// <param name="totalFileSize">文件大小</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator CoDownloadNewFiles(List<FileLoader.LoadingFileInfo> items, uint totalFileSize)
        {
            // With an empty list no download starts, but the save and completion steps below still
            // run.
            if (items.Count > 0)
            {
                ResourceEvents.OnUpdateDownloadStarted();

                // The loader calls OnFileDownloaded for each file; the returned id is polled for
                // queue completion.
                Guid id = SingletonMonoBehaviourBase<FileLoader>.Instance.QueueLoadFiles(items, OnFileDownloaded, totalFileSize);
                yield return StartCoroutine(CoWaitForAllFilesDownloaded(id));
            }

            // Records are saved even when some files failed, so successful downloads are not
            // fetched again.
            TrySaveLocalFileInfo();
            // Any failed file leaves LastUpdateFinish unchanged, so the next check rescans; files
            // already in the history are skipped then.
            if (_failedFiles.Count > 0)
            {
                DebugLog.LogDebug("[DEBUG] 部分或全部文件下载失败");
                yield return false;
                yield break;
            }

            // Throttled progress reporting may stop short of 1, so 1.0 is sent once here.
            if (_lastProgress < 1)
            {
                ResourceEvents.OnUpdateProgress(1.0f);
            }

            int lastUpdateCheckTime = PlayerPrefs.GetInt("LastUpdateCheckTime", 0);

            // Copying the check time marks this scan as finished; CoCheckUpdates skips scanning
            // while the two values match.
            PlayerPrefs.SetInt("LastUpdateFinish", lastUpdateCheckTime);

            _updating = false;
            yield return true;
        }

        /// <summary>
        ///     Download config file and store it into /sdcard/Android/data/.../files/TemporaryConfig
        /// </summary>
        /// <param name="url">Url.</param>
        /// <param name="localFileName">Local file name.</param>
        /// <param name="checkContent">If set to <c>true</c> expect the file content is an XML doc and check it.</param>
        private IEnumerator CoDownloadTempConfig(string url, string localFileName, bool checkContent)
        {
            // The random query keeps caches from serving an old copy; the full URL doubles as the
            // loader's file id, so each call gets a fresh id.
            url += "?r=" + ThreadSafeRandom.NextDouble(); //防止缓存

            yield return StartCoroutine(SingletonMonoBehaviourBase<FileLoader>.Instance.CoQueueLoadSingleFile(url, url, 0));
            FileLoader.LoadedFile file = SingletonMonoBehaviourBase<FileLoader>.Instance.GetFile(url);

            // Any loader error marks the config download as failed; the caller checks _error
            // afterwards.
            if (!string.IsNullOrEmpty(file.Error))
            {
                _error = UpdateErrors.ConfigDownloadFailed;
                DebugLog.LogDebug("[DEBUG] Update download error: {0}", file.Error);
            }
            else
            {
                if (checkContent)
                {
                    string txt = Encoding.UTF8.GetString(file.Stream);
                    // The header test is an exact prefix match including a CRLF line break and a
                    // <Root> element, so an LF-only file fails it; the bytes are still written
                    // below and the caller stops on the error.
                    if (!txt.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Root>"))
                        _error = UpdateErrors.ConfigDownloadFailed;
                }
                SaveTemporaryTemplate(localFileName, file.Stream);
            }
        }

        /// <summary>
        ///     等待文件下载完毕 期间报告文件下载进度
        /// </summary>
        /// <param name="id">文件资源ID 用于查询资源下载情况</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator CoWaitForAllFilesDownloaded(Guid id)
        {
            while (!SingletonMonoBehaviourBase<FileLoader>.Instance.IsQueueCompleted(id))
            {
                // Loader progress 0..1 is mapped onto 0.05..1.0; for example, loader progress 0.5
                // gives 0.525.
                float progress = SingletonMonoBehaviourBase<FileLoader>.Instance.Progress * 0.95f + 0.05f;
                float last = _lastProgress;
                _lastProgress = progress;
                // An event goes out only when the whole percentage rises: from 0.054 to 0.057 both
                // floor to 5 and nothing is sent, while 0.061 floors to 6 and is reported.
                if (Math.Floor(_lastProgress * 100) > Math.Floor(last * 100))
                    ResourceEvents.OnUpdateProgress(_lastProgress);

                yield return null;
            }
        }

        /// <summary>
        ///     删除临时配置中的模板文件
        /// </summary>
        /// <param name="fileName">文件</param>
        private static void DeleteTemporaryTemplate(string fileName)
        {
            // File.Delete returns without throwing when the file does not exist, so discarding a
            // template that was never downloaded is harmless.
            string dest = GamePath.TemporaryTemplatePath + "/" + fileName;
            File.Delete(dest);
        }

        /// <summary>
        ///     将下载的临时配置文件替换到当前的配置文件中
        /// </summary>
        /// <param name="fileName">临时配置文件</param>
        private static void MoveTemporaryTemplateToCurrent(string fileName)
        {
            string src = GamePath.TemporaryTemplatePath + "/" + fileName;
            string dest = GamePath.TemplatePath + "/" + fileName;
            // Without a downloaded source nothing changes and the current file stays.
            if (File.Exists(src))
            {
                // The destination is deleted first because File.Move throws when the target
                // already exists.
                File.Delete(dest);
                File.Move(src, dest);
            }
        }

        /// <summary>
        ///     文件下载完成的回调 保存资源
        /// </summary>
        /// <param name="fileId">下载的文件ID</param>
        /// <param name="err">错误信息</param>
        /// <param name="bytes">数据</param>
        private void OnFileDownloaded(string fileId, string err, byte[] bytes)
        {
            // A null or empty error means success.
            if (string.IsNullOrEmpty(err))
            {
                //Save info
                ResourceUpdateHistory.AddUpdateHistory(fileId);

                // The id must be a key of _resourceList; the dictionary indexer throws otherwise.
                var template = _resourceList[fileId];

                // The file is written before its record is added with isDownloaded true, which
                // also marks the record list as needing a save.
                SaveResource(template.LocalUri,  template.FileType, bytes);
                LocalFileInfoList.Instance.AddFileInfo(fileId, template.LastUpdate, template.Size, template.FileVersion, true);
            }
            else
            {
                //下载失败后必须能网络连接恢复后重新下载
                DebugLog.LogError("[ERROR] 文件{0}下载失败 {1}", fileId, err);
                // Failed ids make CoDownloadNewFiles report failure once the queue finishes.
                _failedFiles.Add(fileId);
            }
        }

        /// <summary>
        ///     Saves the resource.
        /// </summary>
        /// <param name="localPath">Local path.</param>
        /// <param name="type">File type.</param>
        /// <param name="content">File content.</param>
        private static void SaveResource(string localPath, FileTypes type, byte[] content)
        {
            // The folder comes from the file type, and File.WriteAllBytes throws if that folder,
            // or any subfolder in the local URI, does not exist.
            string path = GetFilePathByType(type) + "/" + localPath;
            DebugLog.LogDebug("[DEBUG] 保存文件至 {0}", path);
            File.WriteAllBytes(path, content);
        }

        /// <summary>
        /// 通过下载文件类型获得本地储存文件夹
        /// </summary>
        /// <param name="type">文件类型</param>
        /// <returns>本地储存文件夹</returns>
        private static string GetFilePathByType(FileTypes type)
        {
            // Types other than the three below give an empty folder, so the resulting path is '/'
            // followed by the local URI.
            string path = string.Empty;
            switch (type)
            {
                case FileTypes.Template:
                    path = GamePath.TemplatePath;
                    break;
                case FileTypes.AssetBundle:
                    path = GamePath.AssetBundlePath;
                    break;
                case FileTypes.GameLua:
                    path = GamePath.GameLuaPath;
                    break;
                default:
                    break;
            }
            return path;
        }

        /// <summary>
        ///     将文件保存到临时配置文件夹中
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="content">文件内容</param>
        private static void SaveTemporaryTemplate(string fileName, byte[] content)
        {
            // Overwrites any earlier temporary copy with the same name.
            string path = GamePath.TemporaryTemplatePath + "/" + fileName;
            File.WriteAllBytes(path, content);
        }

        /// <summary>
        ///     用来缓存资源文件信息
        /// </summary>
        private class LocalFileInfo
        {
            /// <summary>
            /// Used only by LoadFrom, which fills the properties from the stream.
            /// </summary>
            private LocalFileInfo()
            {
            }

            public LocalFileInfo(string resourceId, int lastUpdate, uint size, string fileVersion, bool isDownloaded)
            {
                Size = size;
                LastUpdate = lastUpdate;
                ResourceId = resourceId;
                FileVersion = fileVersion;
                IsDownloaded = isDownloaded;
            }

            /// <summary>
            ///     是否已下载
            /// </summary>
            public bool IsDownloaded { get; private set; }

            /// <summary>
            ///     Gets the resource identifier.
            /// </summary>
            public string ResourceId { get; private set; }
            /// <summary>
            /// 文件上次更新时间
            /// </summary>
            public int LastUpdate { get; private set; }

            /// <summary>
            /// 文件验证码
            /// </summary>
            public string FileVersion { get; private set; }

            /// <summary>
            ///     资源大小 单位B
            /// </summary>
            public uint Size { get; private set; }

            /// <summary>
            ///     保存资源信息到文件
            /// </summary>
            /// <param name="stream">Stream.</param>
            public void SaveTo(Stream stream)
            {
                //资源ID和版本的UTF8长度不能超过255字节

                byte[] idBytes = Encoding.UTF8.GetBytes(ResourceId);
                byte[] verBytes = Encoding.UTF8.GetBytes(FileVersion);
                byte[] lastUpdateBytes = BitConverter.GetBytes(LastUpdate);
                byte[] sizeBytes = BitConverter.GetBytes(Size);

                // Each string's length is stored in a single byte, so more than 255 UTF-8 bytes
                // cannot be represented.
                if (idBytes.Length > 255)
                    throw new Exception("Resource id too long");
                if (verBytes.Length > 255)
                    throw new Exception("Ver too long");

                // The 4-byte block size counts both strings plus 4 for LastUpdate, 4 for Size, 2
                // for the two length bytes and 1 for the downloaded flag; for example, id 'abc'
                // and version 'v1' give 3+2+4+4+2+1 = 16.
                byte[] blockSizeBytes = BitConverter.GetBytes(idBytes.Length + verBytes.Length + 4 + 4 + 2 + 1);
                stream.Write(blockSizeBytes, 0, blockSizeBytes.Length);
                // Record layout after the block size: id length, id, version length, version,
                // LastUpdate, Size, flag; LoadFrom reads them in the same order.
                stream.WriteByte((byte) idBytes.Length);
                stream.Write(idBytes, 0, idBytes.Length);
                stream.WriteByte((byte) verBytes.Length);
                stream.Write(verBytes, 0, verBytes.Length);
                // BitConverter uses the machine's byte order, and LoadFrom decodes with
                // BitConverter too.
                stream.Write(lastUpdateBytes, 0, lastUpdateBytes.Length);
                stream.Write(sizeBytes, 0, sizeBytes.Length);
                stream.WriteByte(IsDownloaded ? (byte) 1 : (byte) 0);
            }

            /// <summary>
            ///     Load from stream.
            /// </summary>
            /// <param name="stream">Stream.</param>
            /// <returns>缓存信息</returns>
            public static LocalFileInfo LoadFrom(Stream stream)
            {
                LocalFileInfo result = new LocalFileInfo();

                try
                {
                    var buffer = new byte[4];
                    // A short read of the block size or body throws here and is caught below, so a
                    // truncated record yields null.
                    if (stream.Read(buffer, 0, 4) != 4)
                        throw new Exception();
                    int size = BitConverter.ToInt32(buffer, 0);
                    buffer = new byte[size];
                    if (stream.Read(buffer, 0, size) != size)
                        throw new Exception();

                    // Offsets follow SaveTo: for id 'abc' and version 'v1' in a 16-byte block,
                    // buffer[0] is 3 and the id is bytes 1-3, buffer[4] is 2 and the version is
                    // bytes 5-6, LastUpdate starts at 3+2+2 = 7, Size at 11, and the flag is byte
                    // 15, the last one.
                    result.ResourceId = Encoding.UTF8.GetString(buffer, 1, buffer[0]);
                    result.FileVersion = Encoding.UTF8.GetString(buffer, 2 + buffer[0], buffer[1 + buffer[0]]);
                    result.LastUpdate = BitConverter.ToInt32(buffer, buffer[0] + buffer[1 + buffer[0]] + 2);
                    result.Size = BitConverter.ToUInt32(buffer, buffer[0] + buffer[1 + buffer[0]] + 2 + 4);
                    
                    result.IsDownloaded = (buffer[size - 1] == 1);
                }
                catch (Exception e)
                {
                    DebugLog.LogFatal("[FATAL] Load update info failed: {0}.", e);
                    return null;
                }
                return result;
            }
        }

        /// <summary>
        ///     用来缓存整个资源文件信息
        /// </summary>
        [System.Reflection.DefaultMember("Item")]
        private class LocalFileInfoList : IEnumerable<LocalFileInfo>
        {
            /// <summary>
            /// Set from the worker thread in Load or OnFirstRun and read on the main thread; null
            /// until the first load completes.
            /// </summary>
            private static LocalFileInfoList _instance;

            private bool _loaded;
            /// <summary>
            /// True while the in-memory list matches the file on disk; AddFileInfo clears it, and
            /// Save returns early while it is set.
            /// </summary>
            private bool _saved;
            private readonly Dictionary<string, LocalFileInfo> _list = new Dictionary<string, LocalFileInfo>();

            private LocalFileInfoList()
            {
            }

            /// <summary>
            ///     单例
            /// </summary>
            public static LocalFileInfoList Instance
            {
                get { return _instance; }

                private set { _instance = value; }
            }

            private bool Loaded
            {
                set { _loaded = value; }
            }

            /// <summary>
            ///     Gets the enumerator.
            /// </summary>
            /// <returns>IEnumerator</returns>
            public IEnumerator<LocalFileInfo> GetEnumerator()
            {
                return _list.Values.GetEnumerator();
            }

            /// <summary>
            ///     Gets the enumerator.
            /// </summary>
            /// <returns>IEnumerator.</returns>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            ///     Save local file info list to disk.
            /// </summary>
            public void Save()
            {
                // Nothing has changed since the last load or save, so the file is not rewritten.
                if (_saved)
                    return;

                string filename = GetFileName();
                try
                {
                    // FileMode.Create truncates an existing file, so the whole list is rewritten:
                    // a 4-byte count followed by one SaveTo record per entry.
                    using (var fs = new FileStream(filename, FileMode.Create))
                    {
                        var countbytes = BitConverter.GetBytes(_list.Count);
                        fs.Write(countbytes, 0, countbytes.Length);
                        foreach (LocalFileInfo i in this)
                            i.SaveTo(fs);
                        fs.Flush();
                    }
                    _saved = true;
                }
                catch (Exception e)
                {
                    DebugLog.LogFatal("[FATAL] Save update info failed: {0}.", e);
                    // The exception is rethrown after logging, so callers such as OnDestroy and
                    // TrySaveLocalFileInfo receive it.
                    throw;
                }
            }

            /// <summary>
            ///     Gets the name of the file.
            /// </summary>
            /// <returns>The file name.</returns>
            private static string GetFileName()
            {
                return GamePath.TemplatePath + "/cachestate.dat";
            }

            /// <summary>
            ///     Constructs the local info file list that mimics which resources requires to be downloaded.
            /// </summary>
            /// <param name="templates">Templates.</param>
            public static void OnFirstRun(IEnumerable<ResourceListTemplate> templates)
            {
                // On a first run each template-stage resource, and each resource whose file on
                // disk already has the listed size, gets a record with isDownloaded false, so
                // IsNeedDownload treats it as present while IsDownloaded still reports false.
                var result = new LocalFileInfoList();

                foreach (ResourceListTemplate template in templates)
                {
                    if (template.BundleStage == ClientLibrary.Definations.ClientAssets.BundleStages.Template || GetDownloadedFileSize(template) == template.Size)
                    {
                        result.AddFileInfo(template.Id, template.LastUpdate, template.Size, template.FileVersion, false);
                    }
                }

                // Saved at once so the next start finds cachestate.dat and takes the Load path.
                result.Save();
                result.Loaded = true;
                // Instance is set last, after the save, which ends the wait in
                // CoWaitForLoadLocalFileInfo.
                Instance = result;
            }

            /// <summary>
            ///     Load local info file list from disk.
            /// </summary>
            public static void Load()
            {
                var result = new LocalFileInfoList();
                string filename = GetFileName();

                // A missing file leaves Instance untouched; LoadLocalFileInfoWorker then builds
                // first-run records because Instance is still null.
                if (!File.Exists(filename))
                    return;

                try
                {
                    using (var fs = new FileStream(filename, FileMode.Open))
                    {
                        var data = new byte[4];
                        if (fs.Read(data, 0, 4) != 4)
                            throw new FileNotFoundException("File size too small.");
                        int n = BitConverter.ToInt32(data, 0);
                        // n records are read in order; a record that fails to parse is skipped,
                        // and a duplicate id makes Dictionary.Add throw, which the catch below
                        // logs.
                        for (int i = 0; i < n; i++)
                        {
                            LocalFileInfo file = LocalFileInfo.LoadFrom(fs);
                            if (file != null)
                                result._list.Add(file.ResourceId, file);
                        }
                    }
                    result._saved = true;
                    result.Loaded = true;
                }
                catch (Exception e)
                {
                    DebugLog.LogError("[FATAL] Load update info failed: {0}.", e);
                }
                // Instance is set even after a caught error, keeping the records read before it.
                Instance = result;
            }

            /// <summary>
            ///     添加文件信息
            /// </summary>
            /// <param name="resourceTemplateId">资源模板ID</param>
            /// <param name="lastUpdate">上个版本更新时间</param>
            /// <param name="size">文件大小</param>
            /// <param name="version">文件版本</param>
            /// <param name="isDownloaded">是否已下载</param>
            public void AddFileInfo(string resourceTemplateId, int lastUpdate, uint size, string version, bool isDownloaded)
            {
                var file = new LocalFileInfo(resourceTemplateId, lastUpdate, size, version, isDownloaded);
                // Indexer assignment replaces any earlier record for the same id.
                _list[resourceTemplateId] = file;
                _saved = false;
            }

            /// <summary>
            ///     是否已经下载更新了资源
            /// </summary>
            public bool IsDownloaded(ResourceListTemplate template)
            {
                // A resource with no record is reported as not available.
                if (!_list.ContainsKey(template.Id))
                {
                    DebugLog.LogDebug("[DEBUG] No local file record for file {0}.", template.Id);
                    return false;
                }

                return _list[template.Id].IsDownloaded;
            }

            /// <summary>
            ///     是否需要更新
            /// </summary>
            /// <param name="template">资源模板</param>
            /// <returns>是否需要更新</returns>
            public bool IsNeedDownload(ResourceListTemplate template)
            {
                // A resource with no record always needs downloading.
                if (!_list.ContainsKey(template.Id))
                {
                    DebugLog.LogDebug("[DEBUG] No local file record for file {0}, need to be downloaded.", template.Id);
                    return true;
                }

                //如果本地有文件可能需要更新
                if (_list[template.Id].LastUpdate > template.LastUpdate)
                    return false;

                // A record newer than the listed LastUpdate was already returned as current above;
                // an older one needs a new copy.
                if (_list[template.Id].LastUpdate < template.LastUpdate)
                {
                    DebugLog.LogDebug("[DEBUG] Local file record is older than remote for file {0}, need to be downloaded.", template.Id);
                    return true;
                }

                //以下Case处理LastUpdate相等的情况
                uint localSize = _list[template.Id].Size;
                // For equal timestamps, a template-stage resource with the recorded size counts as
                // current without checking the disk.
                if (template.BundleStage == ClientLibrary.Definations.ClientAssets.BundleStages.Template && localSize == template.Size)
                {
                    //模板文件更新时间相等则认为没有必要下载
                    return false;
                }

                // Otherwise the actual file size decides: a missing file gives 0, so any non-zero
                // recorded size triggers a download.
                int fileSize = GetDownloadedFileSize(template);
                if (fileSize != localSize)
                {
                    DebugLog.LogDebug("[DEBUG] Local file size {0} is different to remote {1}, need to be downloaded.", localSize, fileSize);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// 获取当前下载文件大小
            /// </summary>
            /// <param name="n">资源</param>
            /// <returns>文件大小 不存在返回0</returns>
            private static int GetDownloadedFileSize(ResourceListTemplate n)
            {
                // The path is built the same way as in SaveResource, so it points at the file a
                // download would write.
                string path = GetFilePathByType(n.FileType) + "/" + n.LocalUri;
                var fileInfo = new FileInfo(path);
                // Length is cast to int; a missing file reports 0.
                return fileInfo.Exists ? (int)fileInfo.Length : 0;
            }
        }

        /// <summary>
        ///     Records the history of downloaded resource updates
        /// </summary>
        private static class ResourceUpdateHistory
        {
            /// <summary>
            ///     Adds the update history.
            /// </summary>
            /// <param name="downloadResourceId">Download resource identifier.</param>
            public static void AddUpdateHistory(string downloadResourceId)
            {
                // History is a single comma-joined PlayerPrefs string; each id is appended and
                // saved at once, so it persists even if the app stops before the batch ends.
                string history = PlayerPrefs.GetString("UpdatedResourceKeys");
                history += String.IsNullOrEmpty(history) ? downloadResourceId : "," + downloadResourceId;
                PlayerPrefs.SetString("UpdatedResourceKeys", history);
                PlayerPrefs.Save();
            }

            /// <summary>
            ///     Clears the update history.
            /// </summary>
            public static void ClearUpdateHistory()
            {
                // Resetting the timestamps to 0 and -1 makes them differ, so the next
                // CoCheckUpdates scans.
                PlayerPrefs.SetString("UpdatedResourceKeys", "");
                
                PlayerPrefs.SetInt("LastUpdateCheckTime", 0);
                PlayerPrefs.SetInt("LastUpdateFinish", -1);
                PlayerPrefs.Save();
            }

            /// <summary>
            ///     Downloaded resource update history.
            /// </summary>
            /// <returns>An array containing resource id.</returns>
            public static IEnumerable<string> LoadUpdateHistory()
            {
                string history = PlayerPrefs.GetString("UpdatedResourceKeys");
                // PlayerPrefs.GetString returns an empty string for a missing key, and
                // RemoveEmptyEntries turns that into no ids.
                return history.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
