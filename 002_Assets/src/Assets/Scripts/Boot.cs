using Assets.Scripts.Events;
using Assets.Scripts.Platform;
using Assets.Scripts.ThirdPartySDK;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The start component of the boot scene: it joins the event holders, initialises the channel SDK,
    /// and when the SDK has answered (Callbacks.OnInitResult) starts the client application,
    /// whose GameInitializing starts the update check.
    /// </summary>
    public class Boot : MonoBehaviour
    {
        public static Boot Instance { get; private set; }

        private void Awake()
        {
            // Set in Awake so that Callbacks.OnInitResult can reach Init through Instance.
            Instance = this;
        }

        private void Start()
        {
            // Both senders and the center get the same four holders, and they do so before
            // SDKInit, whose answer arrives through Callbacks.
            EventSenders.Init(NetworkEventHolder.Instance, ResourceEventHolder.Instance, UIEventHolder.Instance, LogicEventHolder.Instance);
            EventCenter.Init(NetworkEventHolder.Instance, ResourceEventHolder.Instance, UIEventHolder.Instance, LogicEventHolder.Instance);
            TalkingDataHandler.OnGameStart();
            PlatformFunctions.Instance.SDKInit();
        }

        public void Init()
        {
            // Hooked before Initialize so the handler is in place if Initialize raises the event.
            // Each call to Init adds one more handler.
            EventCenter.LogicEvents.GameInitializing += () => ResourceUpdater.Instance.BeginCheckUpdate(true);
            ClientApplication.Instance.Initialize(PlatformFunctions.Instance);
        }

        private void OnApplicationQuit()
        {
            TalkingDataHandler.OnGameEnd();
        }
    }
}
