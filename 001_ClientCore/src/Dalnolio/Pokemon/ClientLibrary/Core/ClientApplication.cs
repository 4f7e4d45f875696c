/*
 * Starts the Unity client and runs its top-level application state machine. Initialize stores the
 * platform, sets the state to Initialize, installs ClientOperatorLogger as OperatorBase.Logger,
 * caches the manager singletons and initialises camera, audio and network. It then starts a
 * coroutine that loads the current language, binds event listeners and raises the
 * game-initializing event. Startup then moves forward through events: TemplateLoaded starts
 * resource initialisation, whose callback initialises GameManager and UIManager, and
 * UIManagerReady moves the state to Login. SetApplicationState is the single place where the
 * current state moves to previous and per-state actions run; MainMenu registers repeating
 * server-timer events that OnApplicationPause later pauses and resumes.
 */
using System;
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Configuration;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Core;

namespace Dalnolio.Pokemon.ClientLibrary.Core
{
    public class ClientApplication : SingletonMonoBehaviourBase<ClientApplication>
    {
        /// <summary>
        /// Measured in minutes. It sets both the repeat period of the clear-assets timer and the
        /// minimum gap that ClearUnusedAssets checks.
        /// </summary>
        private const int ClearAssetsTimeSpan = 10; // Minute

        /// <summary>
        /// Current and previous state change together only in Initialize and SetApplicationState,
        /// so PreviousApplicationState always holds the state from just before the last change.
        /// </summary>
        private ApplicationState _currentApplicationState;
        private ApplicationState _previousApplicationState;

        private DebugInfoHUD _debugInfoHud;
        private ResourceManager _resourceManager;
        private NetworkManager _networkManager;
        private SceneManager _sceneManager;
        private CameraManager _cameraManager;
        private AudioManager _audioManager;
        private UIManager _uiManager;
        private GameManager _gameManager;
        private TemplateManager _templateManager;

        /// <summary>
        /// Holds the id of the repeating status-update timer so OnApplicationPause can cancel it.
        /// Each registration overwrites the id.
        /// </summary>
        private Guid _statusUpdateEventId;
        /// <summary>
        /// Starts at the DateTime default value, so the first ClearUnusedAssets call always passes
        /// the gap check.
        /// </summary>
        private DateTime _lastClearAssetsTime;

        #region Properties

        private ClientApplication()
        {
        }

        public IPlatformFunctions PlatformFunctions { get; set; }
        public User CurrentUser { get; set; }

        public Player CurrentPlayer { get; set; }

        #endregion

        #region unity lifecycle methods

        protected override void OnAwake()
        {
        }

        public NetworkManager GetNetworkManager()
        {
            return _networkManager;
        }

        public ApplicationState CurrentApplicationState
        {
            get { return _currentApplicationState; }
        }

        public ApplicationState PreviousApplicationState
        {
            get { return _previousApplicationState; }
        }

        #endregion

        #region Initialize methods

        /// <summary>
        /// Entry point for the client. Call it once before anything uses the managers. localMode is
        /// passed on to NetworkManager.Init.
        /// </summary>
        public void Initialize(IPlatformFunctions platform, bool localMode = false)
        {
            PlatformFunctions = platform;

            // The fields are set directly rather than through SetApplicationState, so
            // OnApplicationStateChanged does not run for the Initialize state.
            _previousApplicationState = ApplicationState.None;
            _currentApplicationState = ApplicationState.Initialize;

            OperatorBase.Logger = new ClientOperatorLogger();

            InitializeManagers(localMode);

            StartCoroutine(CoInitialize());
        }

        private IEnumerator CoInitialize()
        {
            // Listeners are bound only after the current language has finished loading. UI or
            // resource events raised before that point are not handled here.
            yield return StartCoroutine(I10N.Instance.CoLoadLanguage(I10N.CurrentLanguage));

            BindEventListeners();
            // Raised only after the listeners are attached, so handlers for the later steps of
            // startup are already in place.
            LogicEventHolder.OnGameInitializing();
        }

        /// <summary>
        /// Each call adds the handlers again with +=. It runs once for each CoInitialize, so
        /// calling Initialize twice would make each handler fire twice.
        /// </summary>
        private void BindEventListeners()
        {
            EventCenter.UiEvents.UIManagerReady += OnUIManagerInitComplete;
            EventCenter.UiEvents.EnterGame += UiEvents_EnterGame;
            EventCenter.ResourceEvents.TemplateLoaded += OnTemplateLoaded;
        }

        private void UiEvents_EnterGame()
        {
            SetApplicationState(ApplicationState.LoadPlayer);
        }

        /// <summary>
        /// GamePath is initialised before any manager. Only camera, audio and network managers are
        /// initialised here; GameManager and UIManager are initialised later in
        /// OnResourceManagerInitCompleted.
        /// </summary>
        private void InitializeManagers(bool localMode)
        {
            GamePath.Initialize();

            _resourceManager = ResourceManager.Instance;
            _networkManager = NetworkManager.Instance;
            _sceneManager = SceneManager.Instance;
            _cameraManager = CameraManager.Instance;
            _audioManager = AudioManager.Instance;
            _uiManager = UIManager.Instance;
            _gameManager = GameManager.Instance;
            _templateManager = TemplateManager.Instance;

            _cameraManager.Init();
            _audioManager.Init();
            _networkManager.Init(localMode);
            AttachDebugHud();
        }

        #endregion

        #region ApplicationState methods

        /// <summary>
        /// Returns false and does nothing when the state is unchanged. This keeps a repeated
        /// MainMenu request from registering the timers twice. Otherwise current becomes previous
        /// and the state actions run; for example, going from MainMenu to Battle leaves Previous
        /// equal to MainMenu.
        /// </summary>
        public bool SetApplicationState(ApplicationState state)
        {
            if (state == CurrentApplicationState) return false;
            _previousApplicationState = _currentApplicationState;
            _currentApplicationState = state;
            OnApplicationStateChanged();
            return true;
        }

        /// <summary>
        /// Unity pause callback. It acts only while in MainMenu. Pausing cancels the status-update
        /// timer. Resuming registers it again, starting at the current server time and repeating
        /// every 30 s, without the 30 s delay used when MainMenu is entered. The clear-assets timer
        /// is not touched.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (_currentApplicationState != ApplicationState.MainMenu) return;
            if (pauseStatus)
            {
                _gameManager.ServerTimerLogic.CancelEvent(_statusUpdateEventId);
            }
            else
            {
                _statusUpdateEventId = _gameManager.ServerTimerLogic.RegisterServerTimerEvent(
                    _gameManager.ServerTimerLogic.GetCaculatedServerTime(), new TimeSpan(0, 0, 30), _gameManager.PlayerLogic.UpdatePlayerStatus);
            }
        }

        /// <summary>
        /// Runs the side effects for the newly set state. Several states do nothing here. A value
        /// outside the listed cases throws ArgumentOutOfRangeException.
        /// </summary>
        private void OnApplicationStateChanged()
        {
            switch (_currentApplicationState)
            {
                case ApplicationState.None:
                    break;
                case ApplicationState.Initialize:
                    break;
                case ApplicationState.Update:
                    break;
                case ApplicationState.Login:
                    StartCoroutine(_uiManager.CoShowUI("UI_Login"));
                    break;
                case ApplicationState.LoadPlayer:
                    _gameManager.PlayerLogic.GetPlayerList();
                    break;
                case ApplicationState.CreatePlayer:
                    StartCoroutine(_uiManager.CoShowUI("UI_CreatePlayer"));
                    GameManager.Instance.PlayerLogic.IsNewPlayer = true;
                    break;
                case ApplicationState.MainMenu:
                    //注册定时向服务端发送状态正常的信息
                    _statusUpdateEventId = _gameManager.ServerTimerLogic.RegisterServerTimerEvent(
                        _gameManager.ServerTimerLogic.GetCaculatedServerTime().AddSeconds(30), new TimeSpan(0, 0, 30),
                        _gameManager.PlayerLogic.UpdatePlayerStatus);
                    // The clear-assets timer starts at the current server time and repeats every
                    // ClearAssetsTimeSpan minutes. Its id is not stored, so pausing does not
                    // cancel it.
                    _gameManager.ServerTimerLogic.RegisterServerTimerEvent(_gameManager.ServerTimerLogic.GetCaculatedServerTime(),
                        new TimeSpan(0, ClearAssetsTimeSpan, 0), ClearUnusedAssets);
                    StartCoroutine(_uiManager.CoShowUI("UI_MainMenu"));
                    break;
                case ApplicationState.Staff:
                    break;
                case ApplicationState.Battle:
                    break;
                case ApplicationState.Exit:
                    break;
                case ApplicationState.Halt:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The gap is measured with local DateTime.Now, not server time. For example, if assets
        /// were last cleared at minute 0, a call at minute 9 returns because 9 &lt; 10, and a call
        /// at minute 10 unloads.
        /// </summary>
        private void ClearUnusedAssets()
        {
            if (DateTime.Now.Subtract(_lastClearAssetsTime).TotalMinutes < ClearAssetsTimeSpan) return;

            _lastClearAssetsTime = DateTime.Now;
            // UnloadUnusedAssets runs asynchronously, and its AsyncOperation is not awaited.
            Resources.UnloadUnusedAssets();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Passed as the callback to ResourceManager.CoInitialize in OnTemplateLoaded. GameManager
        /// is initialised before the UI manager coroutine starts.
        /// </summary>
        private void OnResourceManagerInitCompleted()
        {
            _gameManager.Init();
            StartCoroutine(UIManager.Instance.CoInit());
        }

        private void OnUIManagerInitComplete(object sender, EventArgs args)
        {
            SetApplicationState(ApplicationState.Login);
        }

        private void OnTemplateLoaded(object sender, EventArgs args)
        {
            // Gives OperatorBase the template manager before resource initialisation starts.
            OperatorBase.TemplateManager = TemplateManager.Instance;
            StartCoroutine(_resourceManager.CoInitialize(OnResourceManagerInitCompleted));
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// The HUD is fetched only when CompileTimeConfig.IsDevelopmentBuild is true. Getting
        /// Instance is all that is needed here; the field only keeps the reference.
        /// </summary>
        private void AttachDebugHud()
        {
            if (CompileTimeConfig.IsDevelopmentBuild)
            {
                _debugInfoHud = DebugInfoHUD.Instance;
            }
        }

        #endregion

        /// <summary>
        /// Only writes a debug log line. No state or manager is reset.
        /// </summary>
        internal void ReStart()
        {
            DebugLog.LogDebug("ReStart");
        }

        /// <summary>
        /// Writes PlayerPrefs to disk when this object is destroyed.
        /// </summary>
        public void OnDestroy()
        {
            PlayerPrefs.Save();
        }
    }
}
