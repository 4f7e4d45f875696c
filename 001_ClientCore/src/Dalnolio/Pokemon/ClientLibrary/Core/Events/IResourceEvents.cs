/*
 * Declares events raised while checking for, downloading and applying resource updates and while
 * loading templates; progress events carry ProgressEventArgs and failures carry
 * ResourceUpdater.UpdateErrors.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events {
    public interface IResourceEvents {
        event EventHandler BeginCheckUpdate;

        event EventHandler UpdateCompleted;

        event Action<ResourceUpdater.UpdateErrors> UpdateFailed;

        event EventHandler UpdateDownloadStarted;

        /// <summary>
        /// Carries UpdateInfoEventArgs so a listener can react before downloading over cellular.
        /// </summary>
        event EventHandler<UpdateInfoEventArgs> CellularNetworkDownloadNotify;

        event EventHandler<ProgressEventArgs> UpdateProgress;

        event EventHandler TemplateLoaded;

        event EventHandler<ProgressEventArgs> TemplateLoadProgress;

        event EventHandler TemplateLoadStart;
    }
}
