/*
 * Singleton MonoBehaviour that downloads files one at a time through Unity's WWW, grouping them
 * into queues keyed by a Guid. QueueLoadFile and QueueLoadFiles register a queue and start
 * CoProcessQueue unless it is already running. That coroutine takes the first entry the dictionary
 * yields, downloads each of its files with up to RetryCount attempts, and hands each result either
 * to the queue's callback or to _singleFileDownloadResult for GetFile. A queue's entry is removed
 * only after all its files are handled, which is what IsQueueCompleted polls for. _data, _bundle
 * and CurrentError hold the latest attempt's outcome and are read right after it, before the next
 * download overwrites them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Utilities
{
    public sealed class FileLoader : SingletonMonoBehaviourBase<FileLoader>
    {
        /// <summary>
        /// Zero means the size is unknown: Progress then reports 0, and the per-file estimate in
        /// CoDownload stays 0.
        /// </summary>
        private const uint TotalFileSizeUnknown = 0;

        public string CurrentError { get; private set; }

        /// <summary>
        /// Estimated bytes of the file now downloading, from WWW progress scaled by its declared
        /// size; reset at each attempt.
        /// </summary>
        private int _currentFileBytesDownloaded;
        /// <summary>
        /// Queue now being processed, or the last one processed; Progress reads its TotalBytes.
        /// </summary>
        private DownloadQueueInfo _currentQueue;
        private byte[] _data;
        private AssetBundle _bundle;
        /// <summary>
        /// Queues waiting or in progress; an entry is removed only after every file in it has been
        /// handled.
        /// </summary>
        private readonly Dictionary<Guid, DownloadQueueInfo> _downloadQueue = new Dictionary<Guid, DownloadQueueInfo>();

        /// <summary>
        /// Results for queues without a callback, keyed by file ID; a later download with the same
        /// ID replaces an untaken result.
        /// </summary>
        private readonly Dictionary<string, LoadedFile> _singleFileDownloadResult =
            new Dictionary<string, LoadedFile>();

        /// <summary>
        /// Actual bytes of the files finished so far in the current queue; reset when each queue
        /// starts.
        /// </summary>
        private int _totalBytesDownloaded;

        private FileLoader()
        {
        }

        /// <summary>
        /// 讀取單一個檔案。
        /// 讀取好的檔案可以透過 GetFile 取出。
        /// 若指定檔案沒有完成，此函式不會結束。
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="url"></param>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public IEnumerator CoQueueLoadSingleFile(string fileId, string url, uint fileSize = TotalFileSizeUnknown)
        {
            // A null callback makes CoProcessQueue store the result for GetFile instead.
            var queueId =
                QueueLoadFile(
                    fileId, url,
                    null, fileSize);

            // Returns once the queue entry is gone, whether the download worked or failed; a
            // failure shows only in LoadedFile.Error.
            yield return StartCoroutine(CoWaitDownloadQueueCompleted(queueId));
        }


        /// <summary>
        /// 取出指定檔案的讀取結果。
        /// 如果無法取得檔案，會傳回 null 並紀錄此 log。
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns>
        /// 1. 若完整沒有指定檔案紀錄，則回傳 null
        /// 2. 若請求的檔案正在讀取中，回傳 null。
        /// </returns>
        public LoadedFile GetFile(string fileId)
        {
            LoadedFile file;
            if (!_singleFileDownloadResult.TryGetValue(fileId, out file))
            {
                DebugLog.LogWarning("[WARN] 无法找到要载入的文件:" + fileId);
            }

            // The result is removed on read, so a second call for the same ID returns null and
            // logs the warning.
            _singleFileDownloadResult.Remove(fileId);

            return file;
        }

        public bool IsQueueCompleted(Guid queueId)
        {
            // Also true for a Guid that was never queued.
            return !_downloadQueue.ContainsKey(queueId);
        }

        /// <summary>
        /// 下載單一檔案。此函式立刻傳回，當檔案讀取成功或失敗時，會自動呼叫指定的 callback。
        /// callback 提供讀取檔案名稱(非URL)、讀取錯誤訊息、讀取結果。
        /// </summary>
        /// <param name="fileId">檔案名稱(非URL)</param>
        /// <param name="url">檔案URL</param>
        /// <param name="completeAction"></param>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public Guid QueueLoadFile(string fileId, string url, Action<string, string, byte[]> completeAction,
            uint fileSize = TotalFileSizeUnknown)
        {
            var queueId = Guid.NewGuid();
            // fileSize serves both as this file's size and as the queue total used by Progress.
            _downloadQueue.Add(queueId,
                new DownloadQueueInfo(
                    new Collection<LoadingFileInfo> {new LoadingFileInfo(fileId, url, fileSize)},
                    completeAction,
                    fileSize
                    ));

            // If a processor is already running, its loop picks up this queue, because it runs
            // while the dictionary is not empty.
            if (!IsBusy)
                StartCoroutine(CoProcessQueue());

            return queueId;
        }

        /// <summary>
        /// 讀取給定的檔案清單，下載完成的檔案會自動呼叫 
        /// </summary>
        /// <param name="files"></param>
        /// <param name="singleFileCompleteAction"></param>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public Guid QueueLoadFiles(IEnumerable<LoadingFileInfo> files,
            Action<string, string, byte[]> singleFileCompleteAction,
            uint fileSize = TotalFileSizeUnknown)
        {
            var queueId = Guid.NewGuid();
            // Here fileSize is only the queue total for Progress; each LoadingFileInfo carries its
            // own size.
            _downloadQueue.Add(queueId,
                new DownloadQueueInfo(
                    files,
                    singleFileCompleteAction,
                    fileSize
                    ));

            if (!IsBusy)
                StartCoroutine(CoProcessQueue());

            return queueId;
        }

        protected override void OnAwake()
        {
        }

        private IEnumerator CoWaitDownloadQueueCompleted(Guid queueId)
        {
            // Polls once per frame.
            while (!IsQueueCompleted(queueId))
                yield return null;
        }

        private IEnumerator CoDownload(string url, uint fileSize)
        {
            _currentFileBytesDownloaded = 0;
            using (var wwwLocatedFile = new WWW(url))
            {
                // 重試
                _data = null;
                _bundle = null;
                CurrentError = string.Empty;

                while (!wwwLocatedFile.isDone)
                {
                    // Example: fileSize 1000 and progress 0.42 give 420; Math.Min caps the
                    // estimate at fileSize.
                    _currentFileBytesDownloaded = (int) Math.Min(fileSize * wwwLocatedFile.progress, fileSize);
                    yield return null;
                }

                // error
                if (!string.IsNullOrEmpty(wwwLocatedFile.error))
                {
                    CurrentError = string.Format("[ERROR] 文件读取失败，错误{0}, URL {1}", wwwLocatedFile.error, url);
                    // On failure _data and _bundle stay null, and nothing is added to
                    // _totalBytesDownloaded.
                    yield break;
                }

                _data = wwwLocatedFile.bytes;

                // The asset bundle is read only for URLs that GamePath.IsLocalUrl accepts;
                // otherwise _bundle stays null.
                if (GamePath.IsLocalUrl(url))
                    _bundle = wwwLocatedFile.assetBundle;

                // Adds the bytes actually received, not the declared size.
                _totalBytesDownloaded += wwwLocatedFile.bytesDownloaded;
            }
        }

        private IEnumerator CoProcessQueue()
        {
            // Set before the loop, so queue calls made from callbacks inside it don't start a
            // second processor.
            IsBusy = true;
            while (_downloadQueue.Count > 0 && IsBusy)
            {
                // Progress counts only bytes from the current queue.
                _totalBytesDownloaded = 0;
                var queue = _downloadQueue.First();
                _currentQueue = queue.Value;

                // The copy lets finished files be removed without touching the queue's own
                // collection.
                var fileList = _currentQueue.Files.ToList();

                while (fileList.Count > 0)
                {
                    var file = fileList[0];

                    // Attention! Download and retry here
                    // After this section of code, retry is missed.

                    yield return StartCoroutine(CoRetryDownloadIfFailed(file.FileUrl, file.FileSize,
                        _currentQueue.RetryCount));

                    // The shared fields are read right after this file's download and before the
                    // next one overwrites them; the callback does not receive the bundle.
                    if (queue.Value.SingleFileCompletedCallback != null)
                    {
                        queue.Value.SingleFileCompletedCallback(file.FileId, CurrentError, _data);
                    }
                    else
                    {
                        _singleFileDownloadResult[file.FileId]
                            = new LoadedFile(_data, _bundle, CurrentError);
                    }

                    fileList.Remove(file);
                }

                // Removing the entry is what makes IsQueueCompleted return true for this Guid.
                _downloadQueue.Remove(queue.Key);
            }

            IsBusy = false;
        }

        private IEnumerator CoRetryDownloadIfFailed(string url, uint fileSize, int retryCount)
        {
            // With the default 3, up to three attempts run, stopping at the first with an empty
            // CurrentError; with 0 or less, no attempt is made.
            while (retryCount > 0)
            {
                yield return StartCoroutine(CoDownload(url, fileSize));

                if (string.IsNullOrEmpty(CurrentError))
                    yield break;

                retryCount--;
            }
        }

        /// <summary>
        /// One queued batch; RetryCount is always 3, because neither queue method passes a value.
        /// </summary>
        private class DownloadQueueInfo
        {
            public DownloadQueueInfo(IEnumerable<LoadingFileInfo> urls,
                Action<string, string, byte[]> callback, uint totalBytes,
                int retryCount = 3)
            {
                Files = urls;
                SingleFileCompletedCallback = callback;
                TotalBytes = totalBytes;
                RetryCount = retryCount;
            }

            public IEnumerable<LoadingFileInfo> Files { get; private set; }
            public int RetryCount { get; private set; }
            public Action<string, string, byte[]> SingleFileCompletedCallback { get; private set; }

            public uint TotalBytes { get; private set; }
        }

        /// <summary>
        /// Stored result for GetFile: Error is empty on success, and Bundle is set only for local
        /// URLs.
        /// </summary>
        public class LoadedFile
        {
            public LoadedFile(byte[] stream, AssetBundle bundle, string error)
            {
                Error = error;
                Bundle = bundle;
                Stream = stream;
            }

            public byte[] Stream { get; private set; }
            public AssetBundle Bundle { get; private set; }
            public string Error { get; private set; }
        }

        public class LoadingFileInfo
        {
            public LoadingFileInfo(string fileId, string fileUrl, uint fileSize)
            {
                FileSize = fileSize;
                // The URL goes through GamePath.GetUrlForWww here, so callers pass the raw path.
                FileUrl = GamePath.GetUrlForWww(fileUrl);
                FileId = fileId;
            }

            public string FileId { get; private set; }

            public uint FileSize { get; private set; }
            public string FileUrl { get; private set; }
        }

        #region 進度相關

        /// <summary>
        /// 下載中
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// 合計的進度
        /// </summary>
        public float Progress
        {
            get
            {
                // Example: TotalBytes 2000, 900 bytes from finished files and a current estimate
                // of 300 give 0.6.
                return _currentQueue.TotalBytes == TotalFileSizeUnknown
                    ? 0f
                    : (_totalBytesDownloaded + _currentFileBytesDownloaded)/(float) _currentQueue.TotalBytes;
            }
        }

        #endregion
    }
}
