/*
 * Declares the sending side of resource events. Callers report each stage through these methods:
 * update check, download start, a cellular-download notice, progress, completion and failure of
 * the update, and start, progress and completion of template loading. Progress is passed as a
 * float.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    /// <summary>
    /// 资源事件的发送者：资源更新和模板加载通过它发出事件（由 IResourceEvents 的订阅者接收）。
    /// </summary>
    public interface IResourceEventHolder {
        void OnBeginCheckUpdate();

        void OnUpdateDownloadStarted();

        void OnCellularNetworkDownloadNotify(UpdateInfoEventArgs args);

        void OnTemplateLoadStart();

        void OnUpdateCompleted();

        void OnTemplateLoaded();

        void OnUpdateFailed(ResourceUpdater.UpdateErrors err);

        void OnUpdateProgress(float progress);

        void OnTemplateLoadProgress(float progress);
    }
}
