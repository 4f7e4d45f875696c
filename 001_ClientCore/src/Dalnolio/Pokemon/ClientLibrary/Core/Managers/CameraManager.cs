/*
 * Tracks the scene's main camera and the UI camera for other managers. Init subscribes to scene
 * initialization, which captures Camera.main and announces it through MainCameraReady, where
 * AudioManager listens. It also subscribes to the UI-manager-ready event, which looks up the UI
 * camera by its hierarchy path.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    public class CameraManager : SingletonMonoBehaviourBase<CameraManager>
    {
        public Camera MainCamera;
        public Camera UICamera;
        /// <summary>
        /// A plain delegate field rather than an event, so any caller can overwrite it as well as
        /// add handlers to it.
        /// </summary>
        public Action<object> MainCameraReady;

        private CameraManager()
        {
        }

        protected override void OnAwake()
        {

        }

        internal void Init()
        {
            EventCenter.UiEvents.UIManagerReady += UiEvents_UIManagerReady;
            SceneManager.Instance.SceneInitializing += Instance_SceneInitializing;
        }

        void Instance_SceneInitializing(IScene sender)
        {
            // Camera.main is null when the scene has no enabled camera tagged MainCamera, and that
            // null is still passed to the handlers.
            MainCamera = Camera.main;
            var handler = MainCameraReady;
            if (handler != null)
                handler(MainCamera);
        }

        void UiEvents_UIManagerReady(object sender, EventArgs e)
        {
            GameObject uiCamera = GameObject.Find("UIManager/Camera");
            // If the object is not found, UICamera keeps whatever it held before.
            if (uiCamera == null) return;
            UICamera = uiCamera.GetComponent<Camera>();
        }
    }
}
