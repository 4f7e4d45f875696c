/*
 * Relays network request lifecycle notifications: callers invoke one of three On methods, and each
 * raises its matching EventHandler event. This object is the sender and EventArgs.Empty the
 * arguments. The call is skipped when no handler is attached.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.Events {
    public class NetworkEventHolder: SingletonBase<NetworkEventHolder>, INetworkEventHolder, INetworkEvents {
        private NetworkEventHolder() {
        }

        #region INetworkEventHolder Members

        public event System.EventHandler NetworkRequestStarted;
        public event System.EventHandler NetworkRequestCompleted;
        public event System.EventHandler NetworkRequestFailed;

        #endregion

        #region INetworkEvents Members

        /// <summary>
        /// Raises NetworkRequestStarted even though the method name lacks "Started", so listeners
        /// for request starts must subscribe to that event.
        /// </summary>
        public void OnNetworkRequest() {
            if (NetworkRequestStarted != null)
                NetworkRequestStarted(this, EventArgs.Empty);
        }

        public void OnNetworkRequestCompleted() {
            if (NetworkRequestCompleted != null)
                NetworkRequestCompleted(this, EventArgs.Empty);
        }

        public void OnNetworkRequestFailed() {
            if (NetworkRequestFailed != null)
                NetworkRequestFailed(this, EventArgs.Empty);
        }
        
        #endregion
    }
}
