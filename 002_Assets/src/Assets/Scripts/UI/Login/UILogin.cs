/*
 * Drives the login screen: it wires the prefab's controls, picks a game server, and logs the
 * player in with an SDK login or a name/password login before raising the enter-game event.
 * `_state` is a LoginUIState flags value whose WaitingResponse bit marks a request in flight. The
 * click handlers check that bit and ignore input until a callback resets the state to Normal.
 * Enter Game either fires the event at once after an earlier successful login, reuses the stored
 * SDK uid and token, or restarts the SDK login so that SDKLoginCallback finishes it. LoginCallback
 * reads the EnterGame bit to choose between entering the game and only refreshing the panel. One
 * popup window is reused for the login, register, bind and message modes, while the server list
 * splits zones into sections of five shown in five fixed slots.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Assets.Scripts.ThirdPartySDK;
using Assets.Scripts.UI;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.UI.Login
{
    /// <summary>
    /// A single live instance is exposed through Instance. It is set in InitializeComponents and
    /// cleared in OnDestroyInternal, so Instance is null before the screen initializes and after it
    /// is destroyed.
    /// </summary>
    class UILogin : FirstLevelUIBase
    {
        /// <summary>
        /// Hex colour without a leading '#', passed to CommonUtility.GetColoredTextString for
        /// titles and server names.
        /// </summary>
        const string GoldenColor = "f4d447";

        /// <summary>
        /// Taken from GameManager.Instance.UserLogic during InitializeComponents. Every login,
        /// bind, server lookup and local-user call goes through it, so it must be set before
        /// LoadServerInfo and LoadAndSetLastLoginUserName run.
        /// </summary>
        UserOperations _userOperations;

        /// <summary>
        /// Set true only when a login finishes without the EnterGame bit. The next Enter Game click
        /// then raises the event directly, with no further request.
        /// </summary>
        bool _alreadyLogin = false;

        LoginUIState _state;

        /// <summary>
        /// The account shown on the panel. It is loaded from local storage at start and replaced by
        /// ClientApplication.Instance.CurrentUser after any successful login. Its HasUserNameBound
        /// property decides the guest label and the register warning.
        /// </summary>
        User _loginUser;
        /// <summary>
        /// Built fresh for each register attempt in OnRegisterClicked and handed to Login.
        /// </summary>
        User _registerUser;

        /// <summary>
        /// Once set by OnPlayAsGuestClicked, it makes SetCurrentUserLabel show the not-logged-in
        /// text even when the loaded user has a bound name.
        /// </summary>
        bool _loginAsGuest;
        bool _createGuest
        {
            get { return _createGuest1; }
            set { _createGuest1 = value; }
        }

        public ServerListItem ServerListPrefab;

        /// <summary>
        /// Chooses which buttons and which inner window the shared popup shows. Unspecified only
        /// hides every button group when the popup is opened.
        /// </summary>
        enum PopUpTypes
        {
            Unspecified = 0,
            Login = 1,
            Register = 2,
            Bind = 3,
            OKCancelDialog = 4,
            OKOnlyDialog = 5
        }
        /// <summary>
        /// Run by OnPopupOKClicked after the popup is hidden.
        /// </summary>
        System.Action _popupConfirmCallback;
        /// <summary>
        /// Run by OnPopupCancelClicked after the popup is hidden. The Bind mode sets it to
        /// SendEnterGameEvent, so closing the bind window still enters the game.
        /// </summary>
        System.Action _popupCancelCallback;

        bool _isFirstLogin;
        /// <summary>
        /// Start zone of the section last passed to listButton_Clicked.
        /// </summary>
        int _serverListSectionIndex;

        static UILogin _instance;
        public static UILogin Instance
        {
            get { return _instance; }
        }

        protected override void OnDestroyInternal()
        {
            _instance = null;
        }

        #region 调试菜单

        private float _pressStartTime = 0;
        /// <summary>
        /// Handler for the logo's press events. Pressing stores the time, and releasing compares
        /// against it, so holding the logo for more than 5 seconds reveals the debug menu.
        /// timeSinceLevelLoad is used for both readings, so both come from the same clock.
        /// </summary>
        private void HiddenLongPressFunctions(GameObject go, bool press)
        {
            if (press)
            {
                _pressStartTime = Time.timeSinceLevelLoad;
            }
            else
            {
                float duration = Time.timeSinceLevelLoad - _pressStartTime;
                if (duration > 5)
                {
                    _debugMenu.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Debug menu action. It forgets the stored login user and the recent server, which affects
        /// the values loaded the next time this screen initializes.
        /// </summary>
        public void OnClearUserRecordClicked()
        {
            UserOperations.ClearLocalUserLogin();
            UserOperations.ClearRecentLoginServer();
        }

        /// <summary>
        /// Debug menu action. It removes the cache state file under the template path, when
        /// present, and resets the UpdatedResourceKeys preference to an empty string.
        /// </summary>
        public void OnClearUpdateRecordClicked()
        {
            var path = GamePath.TemplatePath;
            path += "/cachestate.dat";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            PlayerPrefs.SetString("UpdatedResourceKeys", string.Empty);
        }

        public void OnClearUpdateCacheClicked()
        {
            GameManager.ClearUpdateCache(false, false);
        }

        /// <summary>
        /// Overload with the UIEventListener click signature, so the clear-cache link can call the
        /// same logic as the public button handler.
        /// </summary>
        void OnClearUpdateCacheClicked(GameObject go)
        {
            OnClearUpdateCacheClicked();
        }

        public void OnCloseDebugMenuClicked()
        {
            _debugMenu.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Hierarchy paths must match the prefab exactly. Find returns null for a missing child,
        /// and the chained GetComponent or gameObject then throws. The order at the end matters:
        /// the operations object is fetched before the server and user data load, and the popup is
        /// hidden once all its parts are found. The SDK login request is made last, after every
        /// label it might update already exists.
        /// </summary>
        protected override void InitializeComponents()
        {
            _instance = this;

            //初始化调试菜单
            _debugMenu = transform.Find("DebugMenu").gameObject;
            _debugMenu.SetActive(false);
            // the handlers the screen's prefab wired
            transform.Find("DebugMenu/btnClearUserRecord").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClearUserRecordClicked));
            transform.Find("DebugMenu/btnClearUpdateRecord").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClearUpdateRecordClicked));
            transform.Find("DebugMenu/btnClose").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnCloseDebugMenuClicked));
            var clearCache = transform.Find("lnkClearCache").gameObject;
            UIEventListener.Get(clearCache).onClick = OnClearUpdateCacheClicked;
            transform.Find("lnkClearCache/lblClearCache").GetComponent<UILabel>().text = ("清除缓存")._();

            // Single() throws unless exactly one ConfigTemplate is cached. Its ResourceListVersion
            // is appended to the version label.
            var configs = TemplateManager.Instance.FindTemplateFromCache<ConfigTemplate>().Single();
            transform.Find("lblVersion").GetComponent<UILabel>().text = "Ver 1.3.27." + configs.ResourceListVersion;
            var logo = transform.Find("Logo").GetComponent<UIEventListener>();
            logo.onPress += HiddenLongPressFunctions;

            //快速登录
            _lblCurrentServer = transform.Find("FastLogin/lblCurrentServer").GetComponent<UILabel>();
            transform.Find("FastLogin/btnChangeServer").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnChangeServerClicked));

            //进入游戏
            var btnEnterGame = transform.Find("FastLogin/btnEnterGame").GetComponent<UIButton>();
            btnEnterGame.onClick.Add(new EventDelegate(OnEnterGameClicked));
            _lblEnterGameButton = btnEnterGame.transform.Find("Label").GetComponent<UILabel>();

            //正常登陆
            _normalLoginPanel = transform.Find("FastLogin/NormalLogin").GetComponent<UIPanel>();
            _lblCurrentUser = transform.Find("FastLogin/NormalLogin/lblCurrentUser").GetComponent<UILabel>();
            transform.Find("FastLogin/NormalLogin/btnChangeUser").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnChangeUserClicked));

            //首次登录提示
            _firstLoginPanel = transform.Find("FastLogin/FirstLogin").GetComponent<UIPanel>();
            _firstLoginPanel.transform.Find("btnFirstLoginRegister").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnGoToRegisterClicked));
            _firstLoginPanel.transform.Find("btnFirstLoginLogin").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnGoToLoginClicked));

            //登录/注册
            _lblErrorMessage = transform.Find("LoginRegister/LoginWindow/Container/lblErrorMessage").GetComponent<UILabel>();
            _lblTitle = transform.Find("LoginRegister/LoginWindow/Container/lblTitle").GetComponent<UILabel>();
            _messageWindow = transform.Find("LoginRegister/LoginWindow/Container/MessageWindow").GetComponent<UIWidget>();
            _lblMessage = _messageWindow.transform.Find("lblMessage").GetComponent<UILabel>();

            _popupWindow = transform.Find("LoginRegister").GetComponent<UIPanel>();
            _loginWindow = transform.Find("LoginRegister/LoginWindow/Container/LoginRegisterWindow").GetComponent<UIWidget>();
            _registerButtons = transform.Find("LoginRegister/LoginWindow/Container/RegisterWindowButtons").GetComponent<UIWidget>();
            _loginButtons = transform.Find("LoginRegister/LoginWindow/Container/LoginWindowButtons").GetComponent<UIWidget>();
            _bindButtons = transform.Find("LoginRegister/LoginWindow/Container/BindWindowButtons").GetComponent<UIWidget>();
            _messageButtons = transform.Find("LoginRegister/LoginWindow/Container/MessageWindowButtons").GetComponent<UIWidget>();

            _btnOK = transform.Find("LoginRegister/LoginWindow/Container/MessageWindowButtons/btnOK").GetComponent<UIButton>();
            _btnCancel = transform.Find("LoginRegister/LoginWindow/Container/MessageWindowButtons/btnCancel").GetComponent<UIButton>();

            _txtUserName = _loginWindow.transform.Find("UserNameInputZone/txtUserName").GetComponent<UIInput>();
            _txtPassword = _loginWindow.transform.Find("PasswordInputZone/txtPassword").GetComponent<UIInput>();
            _passwordVerifyZone = _loginWindow.transform.Find("PasswordVerifyZone").GetComponent<UIWidget>();
            _txtPassword2 = _loginWindow.transform.Find("PasswordVerifyZone/txtPassword2").GetComponent<UIInput>();

            _registerButtons.transform.Find("btnRegister").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnRegisterClicked));
            _registerButtons.transform.Find("btnGuestLoginReg").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnPlayAsGuestClicked));

            _loginButtons.transform.Find("btnRegisterL").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnGoToRegisterClicked));
            _loginButtons.transform.Find("btnGuestLoginL").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnPlayAsGuestClicked));
            _loginButtons.transform.Find("btnLogin").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnLoginClicked));

            _bindButtons.transform.Find("btnBind").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBindClicked));

            // One delegate is shared by the bind close button, the window close button and the
            // message Cancel button, so all three hide the popup and run _popupCancelCallback.
            var popCancelDelegate = new EventDelegate(OnPopupCancelClicked);
            _bindButtons.transform.Find("btnClose").GetComponent<UIButton>().onClick.Add(popCancelDelegate);
            _popupWindow.transform.Find("LoginWindow/Container/btnClose").GetComponent<UIButton>().onClick.Add(popCancelDelegate);

            _messageButtons.transform.Find("btnOK").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnPopupOKClicked));
            _messageButtons.transform.Find("btnCancel").GetComponent<UIButton>().onClick.Add(popCancelDelegate);

            //服务器列表
            _serverListPanel = transform.Find("ServerList").GetComponent<UIPanel>();
            transform.Find("ServerList/Blank").GetComponent<UIButton>().onClick.Add(new EventDelegate(CloseServerList));

            _list = _serverListPanel.transform.Find("WindowZone/LeftPanel/ServerList/Scroll View/Grid").GetComponent<UIGrid>();

            // The recent-server item and the five section slots all route clicks to
            // ServerSelected, which receives a zone id.
            _recentServerItem = _serverListPanel.transform.Find("WindowZone/RightPanel/RecentServerItem").GetComponent<SingleServerItem>();
            _recentServerItem.Clicked += ServerSelected;

            // Five slots, one for each zone of a section. listButton_Clicked fills them in order
            // and hides the rest.
            _serverListItems[0] = _serverListPanel.transform.Find("WindowZone/RightPanel/SingleServerItem0").GetComponent<SingleServerItem>();
            _serverListItems[0].Clicked += this.ServerSelected;
            _serverListItems[1] = _serverListPanel.transform.Find("WindowZone/RightPanel/SingleServerItem1").GetComponent<SingleServerItem>();
            _serverListItems[1].Clicked += this.ServerSelected;
            _serverListItems[2] = _serverListPanel.transform.Find("WindowZone/RightPanel/SingleServerItem2").GetComponent<SingleServerItem>();
            _serverListItems[2].Clicked += this.ServerSelected;
            _serverListItems[3] = _serverListPanel.transform.Find("WindowZone/RightPanel/SingleServerItem3").GetComponent<SingleServerItem>();
            _serverListItems[3].Clicked += this.ServerSelected;
            _serverListItems[4] = _serverListPanel.transform.Find("WindowZone/RightPanel/SingleServerItem4").GetComponent<SingleServerItem>();
            _serverListItems[4].Clicked += this.ServerSelected;

            _userOperations = GameManager.Instance.UserLogic;
            LoadServerInfo();
            LoadAndSetLastLoginUserName();
            ShowHidePopup(false);

            SdkProvider.Instance.Login();
        }


        /// <summary>
        /// The screen finishes loading only after the server status query coroutine completes.
        /// </summary>
        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield return StartCoroutine(GameLogic.UserLogic.CoQueryServerStatus());
        }

        #region Common Method
        /// <summary>
        /// Marks the MessageBox bit, then shows the shared UIManager message box, which uses its
        /// own OK/Cancel texts and callbacks.
        /// </summary>
        void ShowMessageBox(string title, string message, bool isOKOnly = false, System.Action confirmCallback = null, System.Action cancelCallback = null)
        {
            _state |= LoginUIState.MessageBox;
            UIManager.Instance.ShowMessageBox(title, message, ("确定")._(), ("取消")._(), isOKOnly, false, false, confirmCallback, cancelCallback);
        }
        #endregion

        #region Popup StateMachine
        /// <summary>
        /// Hiding returns before the switch, so _currentPopupType keeps the last shown mode.
        /// Showing picks the inner window from the mode, records the mode, and then rebuilds the
        /// controls. That order matters because SetUpPopupControls reads _currentPopupType.
        /// </summary>
        void ShowHidePopup(bool show, PopUpTypes popUpType = PopUpTypes.Unspecified)
        {
            _popupWindow.gameObject.SetActive(show);
            if (!show)
            {
                return;
            }

            switch (popUpType)
            {
                case PopUpTypes.Bind:
                case PopUpTypes.Login:
                case PopUpTypes.Register:
                    ShowMessageWindowOrLoginRegisterWindow(false);
                    break;
                case PopUpTypes.OKCancelDialog:
                    ShowMessageWindowOrLoginRegisterWindow(true);
                    break;
                case PopUpTypes.OKOnlyDialog:
                    ShowMessageWindowOrLoginRegisterWindow(true, true);
                    break;
            }

            _currentPopupType = popUpType;
            SetUpPopupControls();
        }

        /// <summary>
        /// Toggles between the message window and the name/password window. For OK-only dialogs,
        /// the Cancel button is hidden and OK is moved from x=198 to x=15.
        /// </summary>
        void ShowMessageWindowOrLoginRegisterWindow(bool showMessage, bool okOnly = false)
        {
            _messageWindow.gameObject.SetActive(showMessage);
            _loginWindow.gameObject.SetActive(!showMessage);

            if (okOnly)
            {
                _btnOK.transform.localPosition = new Vector3(15, 0, 0);
                _btnCancel.gameObject.SetActive(false);
            }
            else
            {
                _btnCancel.gameObject.SetActive(true);
                _btnOK.transform.localPosition = new Vector3(198, 0, 0);
            }
        }

        /// <summary>
        /// Clears all four button groups, the labels and the three inputs on every call, so each
        /// opening of the popup starts with empty fields. It then enables only the group and title
        /// for the current mode. Login hides the second password field, while Register and Bind
        /// show it.
        /// </summary>
        void SetUpPopupControls()
        {
            //reset
            _registerButtons.gameObject.SetActive(false);
            _loginButtons.gameObject.SetActive(false);
            _bindButtons.gameObject.SetActive(false);
            _messageButtons.gameObject.SetActive(false);

            _lblErrorMessage.text = string.Empty;
            _lblMessage.text = string.Empty;
            _lblTitle.text = string.Empty;
            _txtUserName.value = string.Empty;
            _txtPassword.value = string.Empty;
            _txtPassword2.value = string.Empty;

            switch (_currentPopupType)
            {
                case PopUpTypes.Login:
                    _lblTitle.text = CommonUtility.GetColoredTextString(("帐号登录")._(), GoldenColor);
                    _passwordVerifyZone.gameObject.SetActive(false);
                    _loginButtons.gameObject.SetActive(true);
                    break;
                case PopUpTypes.Register:
                    _lblTitle.text = CommonUtility.GetColoredTextString(("注册帐号")._(), GoldenColor);
                    _passwordVerifyZone.gameObject.SetActive(true);
                    _registerButtons.gameObject.SetActive(true);
                    break;
                case PopUpTypes.Bind:
                    _bindButtons.gameObject.SetActive(true);
                    _lblTitle.text = CommonUtility.GetColoredTextString(("绑定帐号")._(), GoldenColor);
                    _passwordVerifyZone.gameObject.SetActive(true);
                    _popupCancelCallback = SendEnterGameEvent;
                    break;
                case PopUpTypes.OKCancelDialog:
                    _messageButtons.gameObject.SetActive(true);
                    break;
                case PopUpTypes.OKOnlyDialog:
                    _messageButtons.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Hides the popup and clears the MessageBox bit before running the confirm callback. The
        /// callback can therefore reopen the popup without the state still claiming a box is shown.
        /// </summary>
        void OnPopupOKClicked()
        {
            ShowHidePopup(false);
            _state &= ~LoginUIState.MessageBox;
            if (_popupConfirmCallback != null)
            {
                _popupConfirmCallback();
            }
        }

        void OnPopupCancelClicked()
        {
            ShowHidePopup(false);
            _state &= ~LoginUIState.MessageBox;
            if (_popupCancelCallback != null)
            {
                _popupCancelCallback();
            }
        }

        #endregion

        #region Login StateMachine
        void OnChangeUserClicked()
        {
            SwitchSDKUser();
        }

        /// <summary>
        /// Ignored while a request is in flight. Otherwise it does one of three things: it enters
        /// directly after a previous login, logs in with the cached SDK uid and token, or restarts
        /// the SDK login. In the last two cases the state carries EnterGame, so LoginCallback or
        /// SDKLoginCallback continues into the game on success.
        /// </summary>
        void OnEnterGameClicked()
        {
            if (_state.HasFlag(LoginUIState.WaitingResponse))
            {
                return;
            }

            if (_alreadyLogin)
            {
                SendEnterGameEvent();
            }
            else
            {
                _state = LoginUIState.WaitingResponse | LoginUIState.EnterGame;

                if(_sdkAlreadyLogin)
                {
                    _userOperations.SDKLogin(_sdkLoginUid, _sdkLoginToken, SDKConfigHelper.GetConfig().SdkType, LoginCallback);
                }
                else
                {
                    SwitchSDKUser();
                }
            }
        }

        /// <summary>
        /// The bind uses the trimmed name and password. BindCallback resets the state to Normal
        /// whatever the outcome.
        /// </summary>
        void OnBindClicked()
        {
            if(!BindOrRegisterCheck())
            {
                return;
            }

            var userName = _txtUserName.value.Trim();
            var password = _txtPassword.value.Trim();

            _state = LoginUIState.BindWaitingResponse;
            _userOperations.Bind(userName, password, BindCallback);
        }

        /// <summary>
        /// On success it enters the game. On failure it shows the error text and keeps the popup as
        /// it is.
        /// </summary>
        void BindCallback(GameErrorCode err)
        {
            _state = LoginUIState.Normal;
            if (err == GameErrorCode.Success)
            {
                SendEnterGameEvent();
            }
            else
            {
                ShowErrorMessageOnPopup(err);
            }
        }

        /// <summary>
        /// Returns false while a request is pending or the inputs fail a check. The two password
        /// fields are compared untrimmed, and the mismatch message goes into the popup's error
        /// label. The trimmed name and password are then checked by CheckUserNameAndPasswordInput.
        /// </summary>
        bool BindOrRegisterCheck()
        {
            if (_state.HasFlag(LoginUIState.WaitingResponse))
            {
                return false;
            }

            if (_txtPassword.value != _txtPassword2.value)
            {
                _lblErrorMessage.text = ("两次输入的密码不一致，请检查后重新输入。")._();
                return false;
            }

            if (!CheckUserNameAndPasswordInput())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the trimmed name and password onto the current _loginUser before the request.
        /// LoginWaitingResponse has no EnterGame bit, so a successful login only refreshes the
        /// panel and sets _alreadyLogin.
        /// </summary>
        void OnLoginClicked()
        {
            if (_state.HasFlag(LoginUIState.WaitingResponse))
            {
                return;
            }

            if (!CheckUserNameAndPasswordInput())
            {
                return;
            }

            _state = LoginUIState.LoginWaitingResponse;

            var userName = _txtUserName.value.Trim();
            var password = _txtPassword.value.Trim();
            _loginUser.UserName = userName;
            _loginUser.Password = password;

            _userOperations.Login(_loginUser, false, false, LoginCallback);
        }

        /// <summary>
        /// The EnterGame bit is read before _state is reset to Normal, because the reset would
        /// erase it. On success, a guest account going into the game is offered a Register option,
        /// which opens the bind popup, while Cancel enters anyway. A bound account enters straight
        /// away. Without EnterGame, the popup closes and the labels refresh. On failure the SDK
        /// login is forgotten, so the next Enter Game restarts it, and AccountNotBinded is not
        /// shown as an error.
        /// </summary>
        void LoginCallback(GameErrorCode err)
        {
            var isEnterGame = _state.HasFlag(LoginUIState.EnterGame);

            _state = LoginUIState.Normal;
            if (err == GameErrorCode.Success)
            {
                //登录成功
                _loginUser = ClientApplication.Instance.CurrentUser;
                _isFirstLogin = false;

                if (isEnterGame)
                {
                    if (!_loginUser.HasUserNameBound)
                    {
                        //试玩账号
                        Manager.ShowMessageBox( 
                            ("友情提示")._(),
                            ("您当前使用的是试玩账号\n建议注册并绑定为正式账号，以免数据丢失。")._(),
                            ("注册")._(),
                            ("取消")._(),
                            false, 
                            false, 
                            false, 
                            new System.Action(ShowBindPopup),
                            new System.Action(SendEnterGameEvent));

                    }
                    else
                    {
                        //源生账号 or 已绑定账号
                        SendEnterGameEvent();
                    }
                }
                else
                {
                    ShowHidePopup(false);
                    UpdateLoginPanelControlsOnUserStatusChange();
                    _alreadyLogin = true;
                }
            }
            else
            {
                _sdkAlreadyLogin = false;
                if (err != GameErrorCode.AccountNotBinded)
                {
                    ShowErrorMessageOnPopup(err);
                }
            }
        }

        void ShowBindPopup()
        {
            ShowHidePopup(true, PopUpTypes.Bind);
        }

        /// <summary>
        /// Saves the selected server id as the recent server before raising the event, so the next
        /// start can preselect it.
        /// </summary>
        void SendEnterGameEvent()
        {
            _userOperations.SetRecentLoginServer(_selectedServerId);
            UIEventHolder.OnEnterGame();
        }

        /// <summary>
        /// Shows nothing when GetGameErrorCodeString returns null or empty for the code. Otherwise
        /// it opens an OK-only error box.
        /// </summary>
        void ShowErrorMessageOnPopup(GameErrorCode err)
        {
            string msg = GameManager.Instance.GetGameErrorCodeString(err);
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            ShowMessageBox(("错误")._(), msg, true);
        }

        /// <summary>
        /// When the current local user has no bound name, the switch to the register form goes
        /// through a confirmation box whose OK runs OnGoToRegisterConfirmed. A bound user goes
        /// straight to the form.
        /// </summary>
        void OnGoToRegisterClicked()
        {
            if (_state.HasFlag(LoginUIState.WaitingResponse))
            {
                return;
            }

            if (!_loginUser.HasUserNameBound)
            {
                ShowMessageBox(("注册确认")._(), ("如果注册新帐号，试玩账号的资料将丢失，如果要绑定试玩账号，请返回登录试玩帐号后操作。")._(), false, OnGoToRegisterConfirmed);
            }
            else
            {
                OnGoToRegisterConfirmed();
            }

        }
        void OnGoToRegisterConfirmed()
        {
            ShowHidePopup(true, PopUpTypes.Register);
        }

        void OnGoToLoginClicked()
        {
            if (_state.HasFlag(LoginUIState.WaitingResponse))
            {
                return;
            }

            ShowHidePopup(true, PopUpTypes.Login);
        }
        /// <summary>
        /// Records in _createGuest whether the current user has a bound name, clears _alreadyLogin,
        /// and marks guest mode. The user label then switches to the not-logged-in text and the
        /// next Enter Game starts a new login.
        /// </summary>
        void OnPlayAsGuestClicked()
        {
            if (_state.HasFlag(LoginUIState.WaitingResponse))
            {
                return;
            }

            _createGuest = _loginUser.HasUserNameBound;
            _alreadyLogin = false;
            _loginAsGuest = true;

            SetCurrentUserLabel();
            ShowHidePopup(false);
        }

        /// <summary>
        /// The new user is created with an empty Guid and the trimmed name and password, with the
        /// name passed twice. It is sent through Login with the second argument true, and the reply
        /// is handled by the shared LoginCallback.
        /// </summary>
        void OnRegisterClicked()
        {
            if (!BindOrRegisterCheck())
            {
                return;
            }

            var userName = _txtUserName.value.Trim();
            var password = _txtPassword.value.Trim();

            _state = LoginUIState.RegisterWaitingResponse;
            _registerUser = User.Create(System.Guid.Empty, userName, password, userName);//立即注册

            _userOperations.Login(_registerUser, true, false, LoginCallback);//立即注册
        }


        /// <summary>
        /// Validation is done by CheckRegisterArgs on the trimmed values. The result is always
        /// passed to ShowErrorMessageOnPopup, so whether a Success code shows a box depends on its
        /// text being empty.
        /// </summary>
        bool CheckUserNameAndPasswordInput()
        {
            var userName = _txtUserName.value.Trim();
            var password = _txtPassword.value.Trim();
            var err = _userOperations.CheckRegisterArgs(userName, password);

            ShowErrorMessageOnPopup(err);
            return (err == GameErrorCode.Success);
        }

        /// <summary>
        /// The argument is a zone id, since each list slot is given its zone. A zone that is
        /// missing or whose pair flag is false falls back to _recommendedServer, so a closed server
        /// cannot be selected.
        /// </summary>
        void ServerSelected(int index)
        {
            ServerListTemplate selectedServer = null;
            var server = _userOperations.GetServerByZoneId(index);
            if (server != null)
            {
                selectedServer = server.Key;
            }
            if (server == null || !server.Value)
            {
                DebugLog.LogDebug("[DEBUG] Selected a closed server?");
                selectedServer = _recommendedServer;
            }

            SelectServer(selectedServer);
            ShowHideServerList(false);
        }

        void CloseServerList()
        {
            ShowHideServerList(false);
        }

        void ShowHideServerList(bool show)
        {
            _serverListPanel.gameObject.SetActive(show);
        }

        void OnChangeServerClicked()
        {
            ShowHideServerList(true);
        }

        /// <summary>
        /// The server must not be null. Its id is stored for SetRecentLoginServer, its label is
        /// updated, and NetworkManager switches its connection target to it.
        /// </summary>
        private void SelectServer(ServerListTemplate server)
        {
            _selectedServerId = server.Id;
            ChangeCurrentServerLabelText(server.ServerZoneId, server.ServerName, _userOperations.GetServerTag(server));
            NetworkManager.Instance.ChangeServer(server);
        }

        /// <summary>
        /// Shows the recent server as "zone + name" in gold, with its tag in green when open and
        /// red when closed.
        /// </summary>
        void UpdateRecentServerInfo(int serverZone, string serverName, ServerTagTypes serverTag, bool open)
        {
            var tag = GetServerTagString(serverTag);
            var name = string.Format(("{0}服{1}")._(), serverZone, serverName);
            var fullName = CommonUtility.GetColoredTextString(name, GoldenColor);
            var coloredTag = CommonUtility.GetColoredTextString(tag, open ? "00FF00" : "FF0000");
            _recentServerItem.SetNameAndTag(serverZone, fullName, coloredTag, open);
        }

        /// <summary>
        /// GetRecentOrRecommendServer returns a template with an open flag. An open result becomes
        /// the recommended server, otherwise the first online server does. When either value is
        /// null, the first entry of GetAllServers is used, so that list must not be empty. The
        /// recent item may still show a closed server, but the server actually selected is always
        /// the recommended one.
        /// </summary>
        void LoadServerInfo()
        {
            ShowHideServerList(false);
            var pair = _userOperations.GetRecentOrRecommendServer();
            _recommendedServer = pair.Value ? pair.Key : _userOperations.GetFirstOnlineServer();
            var svrList = _userOperations.GetAllServers();
            if (pair.Key == null)
            {
                pair = svrList[0];
            }
            if (_recommendedServer == null)
            {
                _recommendedServer = svrList[0].Key;
            }
            UpdateRecentServerInfo(pair.Key.ServerZoneId, pair.Key.ServerName, _userOperations.GetServerTag(pair.Key), pair.Value);

            SelectServer(_recommendedServer);

            // The highest zone id bounds the sections. Sections start at 1, 6, 11, and so on, and
            // a button is made only for a section with at least one existing zone. For example,
            // with a highest zone of 12, the buttons read 1-5, 6-10 and 11-12.
            int maxserverzone = 0;
            foreach (var p in svrList)
            {
                if (p.Key.ServerZoneId > maxserverzone)
                {
                    maxserverzone = p.Key.ServerZoneId;
                }
            }

            // Start of the first section that contains any server. It stays 0 when no zone in
            // 1..max is found.
            int firstShow = 0;

            for (int i = 1; i <= maxserverzone; i += 5)
            {
                var serverCount = 0;
                for (var j = 0; j < 5; j++)
                {
                    var server = _userOperations.GetServerByZoneId(i + j);
                    if (server != null)
                    {
                        serverCount++;
                    }
                    if (server != null && firstShow == 0)
                    {
                        firstShow = i;
                    }
                }
                if (serverCount > 0)
                {
                    var show = (ServerListItem)GameObject.Instantiate(ServerListPrefab);
                    show.SetCaptionAndValue(string.Format(("{0}-{1}区")._(), i, System.Math.Min(maxserverzone, i + 4)), i);
                    show.Clicked = listButton_Clicked;
                    _list.AddChild(show.transform);
                    show.transform.localScale = Vector3.one;
                }
            }

            // Opens the section holding the recommended zone. For zone 8, (8-1)/5*5+1 = 6, so
            // zones 6 to 10 are shown. Max keeps the start from falling below the first populated
            // section.
            listButton_Clicked(System.Math.Max(firstShow, ((_recommendedServer.ServerZoneId - 1) / 5) * 5 + 1));
        }

        /// <summary>
        /// Fills the slots in order with the existing zones from index to index+4, skipping gaps,
        /// and then hides the unused slots. For example, index 6 with zones 6, 7 and 9 fills slots
        /// 0 to 2 and hides slots 3 and 4. The tag is green for an open server and red for a closed
        /// one.
        /// </summary>
        void listButton_Clicked(int index)
        {
            var visible = 0;
            _serverListSectionIndex = index;
            for (var i = index; i < index + 5; i++)
            {
                var server = _userOperations.GetServerByZoneId(i);
                if (server == null) //不许显示该服务器
                {
                    continue;
                }
                _serverListItems[visible].gameObject.SetActive(true);
                var name = string.Format(("{0}服 {1}")._(), server.Key.ServerZoneId, server.Key.ServerName);
                var tag = GetServerTagString(_userOperations.GetServerTag(server.Key));
                _serverListItems[visible].SetNameAndTag(i, CommonUtility.GetColoredTextString(name, "FFFFFF"), CommonUtility.GetColoredTextString(tag, server.Value ? "00FF00" : "FF0000"), server.Value);
                visible ++;
            }
            for (var i = visible; i < 5; i++)
            {
                _serverListItems[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The current-server label always colours the tag green, whatever the server's open state.
        /// </summary>
        void ChangeCurrentServerLabelText(int serverZone, string serverName, ServerTagTypes serverTag)
        {
            var tag = GetServerTagString(serverTag);
            _lblCurrentServer.text = string.Format(("{0}服 {1} {2}")._(), serverZone, serverName, CommonUtility.GetColoredTextString(tag, "00FF00"));
        }

        /// <summary>
        /// Returns an empty string for any tag outside the four listed, so untagged servers show no
        /// tag text.
        /// </summary>
        string GetServerTagString(ServerTagTypes serverTag)
        {
            switch (serverTag)
            {
                case ServerTagTypes.Hot:
                    return ("火爆")._();
                case ServerTagTypes.Recommend:
                    return ("推荐")._();
                case ServerTagTypes.New:
                    return ("新服")._();
                case ServerTagTypes.Maintain:
                    return ("维护")._();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Loads the saved local user or creates a new one. It then refreshes the first-login
        /// panel, the button text and the user label from whatever value _isFirstLogin holds at
        /// that point.
        /// </summary>
        void LoadAndSetLastLoginUserName()
        {
            _isFirstLogin = !_userOperations.HasLastUser();
            _isFirstLogin = false;
            _createGuest = _isFirstLogin;

            _loginUser = _userOperations.LoadLocalUserOrCreateNew();
            UpdateLoginPanelControlsOnUserStatusChange();
        }

        /// <summary>
        /// The first-login panel and the normal login panel are mutually exclusive, and the Enter
        /// button text follows the same flag.
        /// </summary>
        void UpdateLoginPanelControlsOnUserStatusChange()
        {
            ShowHideFirstLoginPanel(_isFirstLogin);
            SetEnterGameButtonText(_isFirstLogin);
            SetCurrentUserLabel();
        }

        void SetEnterGameButtonText(bool isFirstLogin)
        {
            var buttonText = isFirstLogin ? ("进入试玩")._() : ("进入游戏")._();
            _lblEnterGameButton.text = CommonUtility.GetColoredTextString(buttonText, "000000");
        }

        void ShowHideFirstLoginPanel(bool show)
        {
            _firstLoginPanel.gameObject.SetActive(show);
            _normalLoginPanel.gameObject.SetActive(!show);
        }
        /// <summary>
        /// A guest or unbound user shows the not-logged-in text. Otherwise the nickname is cut at
        /// its first '@', so "abc@host" shows as "abc", and a nickname without '@' is shown whole.
        /// </summary>
        void SetCurrentUserLabel()
        {
            if (!_loginUser.HasUserNameBound || _loginAsGuest)
            {
                ChangeCurrentUserLabelText(("尚未登录")._());
            }
            else
            {
                var index = _loginUser.NickName.IndexOf('@');
                string userName = index >= 0 ? _loginUser.NickName.Substring(0, index) : _loginUser.NickName;
                ChangeCurrentUserLabelText(userName);
            }
        }

        void ChangeCurrentUserLabelText(string userName)
        {
            _lblCurrentUser.text = string.Format(("当前账号 {0}")._(), CommonUtility.GetColoredTextString(userName, "00FF00"));
        }

        #endregion

        protected override void OnEnableInternal()
        {
        }

        protected override void OnStartInternal(IUIParameter param)
        {
            this.SetMusicState();
        }

        /// <summary>
        /// Needs an AudioSource on this object. The volume is set to 1 or 0 from the music setting
        /// and playback starts in both cases, so muted music still plays silently.
        /// </summary>
        private void SetMusicState()
        {
            var src = this.gameObject.GetComponent<AudioSource>();
            int volume = 1;
            if (AudioManager.Instance.GetMusicIsOpen())
            {
                volume = 1;
            }
            else
            {
                volume = 0;
            }
            src.volume = volume;
            src.Play();
        }

        protected override void OnDisableInternal()
        {

        }

        private UILabel _lblCurrentServer;
        private UILabel _lblEnterGameButton;

        private UIPanel _normalLoginPanel;
        private UILabel _lblCurrentUser;
        private UIPanel _firstLoginPanel;

        /// <summary>
        /// Id of the server chosen by SelectServer. It is saved as the recent server when entering
        /// the game.
        /// </summary>
        string _selectedServerId;

        /// <summary>
        /// Fallback target for closed or missing selections and the starting selection.
        /// LoadServerInfo never leaves it null when the server list has entries.
        /// </summary>
        ServerListTemplate _recommendedServer;
        PopUpTypes _currentPopupType;
        UIPanel _popupWindow;
        UILabel _lblErrorMessage;
        UILabel _lblTitle;
        UILabel _lblMessage;
        UIWidget _messageWindow;
        UIWidget _loginWindow;
        UIWidget _registerButtons;
        UIWidget _loginButtons;
        UIWidget _bindButtons;
        UIWidget _messageButtons;
        UIInput _txtUserName;
        UIInput _txtPassword;
        UIWidget _passwordVerifyZone;
        UIInput _txtPassword2;
        UIButton _btnOK;
        UIButton _btnCancel;

        private UIPanel _serverListPanel;
        private UIGrid _list;
        private SingleServerItem _recentServerItem;
        private GameObject _debugMenu;

        /// <summary>
        /// Exactly five slots, matching the five zones per section used by LoadServerInfo and
        /// listButton_Clicked.
        /// </summary>
        private SingleServerItem[] _serverListItems = new SingleServerItem[5] { null, null, null, null, null };

        private bool _createGuest1;

        #region SDK登录
        /// <summary>
        /// Credentials from the last successful SDK login. They are reused by OnEnterGameClicked
        /// while _sdkAlreadyLogin stays true.
        /// </summary>
        string _sdkLoginUid;
        string _sdkLoginToken;
        bool _sdkAlreadyLogin = false;

        /// <summary>
        /// Logs out of the SDK and requests a fresh login. The new result comes back through
        /// SdkLoginCallback.
        /// </summary>
        void SwitchSDKUser()
        {
            SdkProvider.Instance.Logout();
            SdkProvider.Instance.Login();
        }

        /// <summary>
        /// Cancel only resets the state. A reported failure, or a result where both id and token
        /// are empty, shows a 2-second tip and resets the state. Anything else is forwarded with
        /// the configured SDK type.
        /// </summary>
        public void SdkLoginCallback(bool success, bool canceled, string userId, string accessToken)
        {
            if (canceled)
            {
                _state = LoginUIState.Normal;
                return;
            }

            if (!success || (string.IsNullOrEmpty(userId) && string.IsNullOrEmpty(accessToken)))
            {
                Manager.ShowTipBox(("登录失败，请重试")._(), 2f);
                _state = LoginUIState.Normal;
                return;
            }
            SDKLoginCallback(SDKConfigHelper.GetConfig().SdkType, userId, accessToken);
        }

        /// <summary>
        /// Stores the credentials first, so later Enter Game clicks can reuse them. While a request
        /// is pending, it continues only an Enter Game flow, otherwise it leaves the pending
        /// request alone. With nothing pending, it starts a background login without the EnterGame
        /// bit, so success just marks the user as logged in.
        /// </summary>
        public void SDKLoginCallback(Dalnolio.Pokemon.ServerClientShared.Definations.LoginSdkTypes sdkType, string uid, string accessToken)
        {
            _sdkLoginToken = accessToken;
            _sdkLoginUid = uid;
            _sdkAlreadyLogin = true;

            if (_state.HasFlag(LoginUIState.WaitingResponse))
            {
                if (_state.HasFlag(LoginUIState.EnterGame))
                {
                    _userOperations.SDKLogin(uid, accessToken, sdkType, LoginCallback);
                }
                return;
            }

            _state = LoginUIState.WaitingResponse | LoginUIState.LoginWaitingResponse;

            _userOperations.SDKLogin(uid, accessToken, sdkType, LoginCallback);
        }
        #endregion

        #region
        /// <summary>
        /// Bit flags. WaitingResponse is int.MinValue, the sign bit, so every ...WaitingResponse
        /// combination tests true for HasFlag(WaitingResponse), while Normal (1) clears it.
        /// AllState is -1, every bit set.
        /// </summary>
        enum LoginUIState
        {
            Normal = 1,
            Register = 2,
            Login = 4,
            MessageBox = 8,
            EnterGame = 16,
            Bind = 32,
            WaitingResponse = int.MinValue,
            AllState = -1,
            RegisterWaitingResponse = Register | WaitingResponse,
            BindWaitingResponse = Bind | WaitingResponse,
            LoginWaitingResponse = Login | WaitingResponse | WaitingResponse,
        }
        #endregion
    }
}
