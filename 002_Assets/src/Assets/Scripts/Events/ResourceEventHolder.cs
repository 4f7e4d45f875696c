/*
 * Relays resource update and template loading notifications from whoever performs them to any
 * listeners, with one On method per event. Most events follow the EventHandler pattern, with this
 * object as sender and either EventArgs.Empty or a typed args object. UpdateFailed instead passes
 * only the error value, with no sender. Each raiser checks for subscribers first, so calling it
 * with none attached does nothing.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;

namespace Assets.Scripts.Events {
    public class ResourceEventHolder: SingletonBase<ResourceEventHolder>, IResourceEventHolder, IResourceEvents {
        private ResourceEventHolder() {
        }
        #region IResourceEventHolder Members

        public event System.EventHandler BeginCheckUpdate;
        public event System.EventHandler UpdateCompleted;
        /// <summary>
        /// Unlike its neighbours this is a plain Action, so handlers get the
        /// ResourceUpdater.UpdateErrors value alone and cannot read a sender.
        /// </summary>
        public event System.Action<ResourceUpdater.UpdateErrors> UpdateFailed;
        public event System.EventHandler UpdateDownloadStarted;
        public event System.EventHandler<UpdateInfoEventArgs> CellularNetworkDownloadNotify;
        public event System.EventHandler<ProgressEventArgs> UpdateProgress;
        public event System.EventHandler TemplateLoaded;
        public event System.EventHandler<ProgressEventArgs> TemplateLoadProgress;
        public event System.EventHandler TemplateLoadStart;

        #endregion

        #region IResourceEvents Members

        public void OnBeginCheckUpdate() {
            if(BeginCheckUpdate != null)
                BeginCheckUpdate(this, System.EventArgs.Empty);
        }

        public void OnUpdateDownloadStarted() {
            if(UpdateDownloadStarted != null)
                UpdateDownloadStarted(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// The caller-built args object is forwarded as is, so the caller and every handler see one
        /// shared instance.
        /// </summary>
        public void OnCellularNetworkDownloadNotify(UpdateInfoEventArgs args) {
            if(CellularNetworkDownloadNotify != null)
                CellularNetworkDownloadNotify(this, args);
        }

        public void OnTemplateLoadStart() {
            if (TemplateLoadStart != null)
                TemplateLoadStart(this, System.EventArgs.Empty);
        }

        public void OnUpdateCompleted() {
            if(UpdateCompleted != null)
                UpdateCompleted(this, System.EventArgs.Empty);
        }

        public void OnTemplateLoaded() {
            if(TemplateLoaded != null)
                TemplateLoaded(this, System.EventArgs.Empty);
        }

        public void OnUpdateFailed(ResourceUpdater.UpdateErrors err) {
            if(UpdateFailed != null)
                UpdateFailed(err);
        }

        /// <summary>
        /// The float is wrapped in a fresh ProgressEventArgs only when someone is subscribed;
        /// nothing clamps it here, so out-of-range values reach handlers unchanged.
        /// </summary>
        public void OnUpdateProgress(float progress) {
            if(UpdateProgress != null)
                UpdateProgress(this, new ProgressEventArgs(progress));
        }

        public void OnTemplateLoadProgress(float progress) {
            if(TemplateLoadProgress != null)
                TemplateLoadProgress(this, new ProgressEventArgs(progress));
        }

        #endregion
    }
}
