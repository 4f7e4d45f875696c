/*
 * Drives account login, account binding and server selection for the client, and keeps the last
 * account and last chosen server in PlayerPrefs. Init must run first, because it builds the
 * zone-id lookup that the server queries read. Server availability comes only from the id set that
 * CoQueryServerStatus fills over HTTP, so until that has run every server reads as offline. Login
 * checks the current server's tag, then a coroutine may send a hello, logs in, saves the account
 * locally and raises login events before calling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Definations.Templates;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class UserOperations : OperationsBase
    {
        /// <summary>
        /// Server ids reported online by the last successful status query; it starts empty and is
        /// cleared before each new parse, and a failed request leaves it untouched.
        /// </summary>
        private readonly HashSet<int> _onlineServers = new HashSet<int>();
        private Dictionary<int, ServerListTemplate> _serverByZoneId;

        internal override void Init()
        {
            base.Init();
            // ToDictionary throws if two ServerListTemplate entries share a ServerZoneId.
            _serverByZoneId = TemplateManager.Instance.FindTemplateFromCache<ServerListTemplate>().ToDictionary(x => x.ServerZoneId, x => x);
        }

        public GameErrorCode CheckRegisterArgs(string userName, string password)
        {
            return UserOperator.CheckRegisterArgs(userName, password);
        }

        public bool HasLastUser()
        {
            string lastUserId = PlayerPrefs.GetString("LastUserId");
            return !string.IsNullOrEmpty(lastUserId);
        }

        /// <summary>
        /// With no saved id this returns a blank user with Guid.Empty; otherwise the saved fields
        /// are rebuilt, and new Guid throws on a saved id that is not a valid Guid string.
        /// </summary>
        public User LoadLocalUserOrCreateNew()
        {
            string lastUserId = PlayerPrefs.GetString("LastUserId");
            if (string.IsNullOrEmpty(lastUserId)) return User.Create(Guid.Empty, string.Empty, string.Empty, string.Empty);

            string lastUserName = PlayerPrefs.GetString("LastUserName");
            string lastPassword = PlayerPrefs.GetString("LastPassword");
            string lastNickName = PlayerPrefs.GetString("LastNickName");
            int isGuestUser = PlayerPrefs.GetInt("IsGuestUser");
            int isThirdParty = PlayerPrefs.GetInt("IsThirdParty");

            var userId = (!string.IsNullOrEmpty(lastUserId)) ? new Guid(lastUserId) : new Guid();
            var user = User.Create(userId, lastUserName, lastPassword, lastNickName);
            // The IsGuestUser key holds HasUserNameBound as 1 or 0, matching how
            // SaveLocalUserLogin writes it, so the flag round-trips.
            user.HasUserNameBound = isGuestUser == 1;
            user.IsThirdParty = isThirdParty == 1;

            return user;
        }

        /// <summary>
        /// User name and password are persisted only for a bound account; an unbound one is saved
        /// with both empty, so LoadLocalUserOrCreateNew restores it by id and nick name alone.
        /// </summary>
        private void SaveLocalUserLogin(User user)
        {
            PlayerPrefs.SetString("LastUserId", user.Id.ToString());
            PlayerPrefs.SetString("LastUserName", user.HasUserNameBound ? user.UserName : string.Empty);
            PlayerPrefs.SetString("LastNickName", user.NickName);
            PlayerPrefs.SetString("LastPassword", user.HasUserNameBound ? user.Password : string.Empty);
            PlayerPrefs.SetInt("IsGuestUser", user.HasUserNameBound ? 1 : 0);
            PlayerPrefs.SetInt("IsThirdParty", user.IsThirdParty ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Also deletes SessionId, which SaveLocalUserLogin never writes, and clears the live
        /// network session, so the next start has neither saved credentials nor a session.
        /// </summary>
        public static void ClearLocalUserLogin()
        {
            PlayerPrefs.DeleteKey("LastUserId");
            PlayerPrefs.DeleteKey("LastUserName");
            PlayerPrefs.DeleteKey("LastPassword");
            PlayerPrefs.DeleteKey("LastNickName");
            PlayerPrefs.DeleteKey("IsGuestUser");
            PlayerPrefs.DeleteKey("SessionId");
            PlayerPrefs.DeleteKey("IsThirdParty");
            PlayerPrefs.Save();

            NetworkManager.Instance.ClearSession();
        }

        public ServerTagTypes GetServerTag(ServerListTemplate server)
        {
            // Any server absent from the status set is reported as Maintenance whatever its
            // configured type; otherwise the template's ServerType is returned.
            if (!_onlineServers.Contains(server.ServerId)) return ServerTagTypes.Maintenance;
            return server.ServerType;
        }

        /// <summary>
        /// Returns null for an unknown zone; the pair's Value is true only when the server's id is
        /// in the status set.
        /// </summary>
        public KeyValuePairClass<ServerListTemplate, bool> GetServerByZoneId(int zoneId)
        {
            var server = _serverByZoneId.ContainsKey(zoneId) ? _serverByZoneId[zoneId] : null;
            if (server == null) return null;

            return new KeyValuePairClass<ServerListTemplate, bool>(server, _onlineServers.Contains(server.ServerId));
        }

        public List<KeyValuePairClass<ServerListTemplate, bool>> GetAllServers()
        {
            var result = new List<KeyValuePairClass<ServerListTemplate, bool>>();
            // Newest ServerOpenTime comes first, and this order also decides which server
            // GetFirstOnlineServer picks.
            var orderByDateDescending = _serverByZoneId.Values.OrderByDescending(x => x.ServerOpenTime);
            foreach (var entry in orderByDateDescending)
                result.Add(new KeyValuePairClass<ServerListTemplate, bool>(entry, _onlineServers.Contains(entry.ServerId)));

            return result;
        }

        public KeyValuePairClass<ServerListTemplate, bool> GetRecentOrRecommendServer()
        {
            string lastServerTemplateId = PlayerPrefs.GetString("RecentServer#1");

            // A stored recent server is returned with its real online flag, even when it is
            // offline.
            ServerListTemplate serverTemplate = TemplateManager.Instance.FindTemplateFromCache<ServerListTemplate>(lastServerTemplateId);
            if (serverTemplate != null)
            {
                return new KeyValuePairClass<ServerListTemplate, bool>(serverTemplate, _onlineServers.Contains(serverTemplate.ServerId));
            }

            // The fallback is flagged true without a check, and its Key is null when no server is
            // online.
            return new KeyValuePairClass<ServerListTemplate, bool>(GetFirstOnlineServer(), true);
        }

        public ServerListTemplate GetFirstOnlineServer()
        {
            List<KeyValuePairClass<ServerListTemplate, bool>> serverList = GetAllServers();
            foreach (KeyValuePairClass<ServerListTemplate, bool> entry in serverList)
            {
                if (entry.Value) return entry.Key;
            }
            return null;
        }

        public void Login(User loginUser, bool createUser, bool createGuest, Action<GameErrorCode> callback)
        {
            // A null user becomes a blank one with Guid.Empty, so the network login always
            // receives an object.
            if (loginUser == null) loginUser = User.Create(Guid.Empty, string.Empty, string.Empty, string.Empty);

            Login(loginUser, LoginSdkTypes.FuYao, createUser, createGuest, callback);
        }

        public void SDKLogin(string uid, string token, LoginSdkTypes sdk, Action<GameErrorCode> callback)
        {
            // For SDK logins the uid travels as the user name and the token as the password, and
            // no account is ever created.
            var loginUser = User.Create(Guid.Empty, uid, token, string.Empty);
            Login(loginUser, sdk, false, false, callback);
        }

        private void Login(User loginUser, LoginSdkTypes sdk, bool createUser, bool createGuest, Action<GameErrorCode> callback)
        {
            // In maintenance the callback runs at once with ServerMaintenance and a status refresh
            // starts, so a retry can see fresh availability; otherwise the callback runs later
            // from the coroutine.
            if (GetServerTag(Network.CurrentServerTemplate) == ServerTagTypes.Maintenance)
            {
                UIManager.Instance.ShowMessageBox(
                    ExtendedMonoBehaviour._("服务器维护中"), ExtendedMonoBehaviour._("所选择的服务器当前正在维护，请稍后再试。"), ExtendedMonoBehaviour._("确定"),
                    string.Empty, true, true, false, null, null);
                StartCoroutine(CoQueryServerStatus());
                callback(GameErrorCode.ServerMaintenance);
            }
            else StartCoroutine(CoLoginToServer(loginUser, sdk, createUser, createGuest, callback));
        }

        public void Bind(string userName, string password, Action<GameErrorCode> callback)
        {
            StartCoroutine(CoSendBindToServer(userName, password, callback));
        }

        public void SetRecentLoginServer(string serverTemplateId)
        {
            string lastServerTemplateId = PlayerPrefs.GetString("RecentServer#1");
            // Writes and saves only when the id changes.
            if (serverTemplateId == lastServerTemplateId) return;

            PlayerPrefs.SetString("RecentServer#1", serverTemplateId);
            PlayerPrefs.Save();
        }

        public static void ClearRecentLoginServer()
        {
            PlayerPrefs.DeleteKey("RecentServer#1");
            PlayerPrefs.Save();
        }

        public IEnumerator CoQueryServerStatus()
        {
            // Single throws unless exactly one ConfigTemplate is cached.
            ConfigTemplate config = TemplateManager.Instance.FindTemplateFromCache<ConfigTemplate>().Single();
            // The URL is the configured status URI plus the platform code, with the current
            // timestamp as the t parameter, so each request uses a different URL.
            using (WWW www = new WWW(config.ServerStatusUri + Client.PlatformFunctions.GetRechargePlatformCode() + "?t=" + DateTime.Now.ToTimestamp()))
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    DebugLog.LogError("[ERROR] Cannot get server status." +
                        "Error is {0}", www.error);
                    yield break;
                }

                try
                {
                    // Clearing before parsing means an exception part way leaves only the ids read
                    // so far.
                    _onlineServers.Clear();
                    string textLines = www.text;
                    using (var r = new StringReader(textLines))
                    {
                        string textLine;
                        while ((textLine = r.ReadLine()) != null)
                        {
                            int serverId;
                            // The response is one integer id per line; lines that do not parse are
                            // logged and skipped rather than ending the read.
                            if (int.TryParse(textLine, out serverId))
                            {
                                _onlineServers.Add(serverId);
                            }
                            else
                            {
                                DebugLog.LogWarning(
                                    "[WARN] Wrong server id format : {0}", textLine);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.LogError("[ERROR] Something wrong while get server status." +
                        "Error is {0}.\nData {1}", ex.Message, www.text);
                }
            }
        }

        /// <summary>
        /// Runs the network hello and handles its error code, then yields that code last so the
        /// caller's wrapper reads it as ReturnValue.
        /// </summary>
        private IEnumerator CoSendHelloToServer()
        {
            var sendHelloCoroutine = StartCoroutine<GameErrorCode>(Network.ClientApplication.CoHello());
            yield return sendHelloCoroutine.ActualCoroutine;

            ProcessGameErrorCode(sendHelloCoroutine.ReturnValue);

            yield return sendHelloCoroutine.ReturnValue;
        }

        private IEnumerator CoLoginToServer(User loginUser, LoginSdkTypes sdk, bool createUser, bool createGuest, Action<GameErrorCode> callback)
        {
            // The hello and the allow-connect check happen only when the settings-provider server
            // differs from the game server; a failed hello or a blocked server ends the login with
            // a callback and no login attempt.
            if (Network.CoreSettingProviderServerId != Network.GameServerId)
            {
                var sendHelloCoroutine = StartCoroutine<GameErrorCode>(CoSendHelloToServer());
                yield return sendHelloCoroutine.ActualCoroutine;
                if (sendHelloCoroutine.ReturnValue != GameErrorCode.NoError)
                {
                    callback(sendHelloCoroutine.ReturnValue);
                    yield break;
                }

                if (!Network.IsCurrentServerAllowConnect)
                {
                    callback(GameErrorCode.ServerMaintenance);
                    yield break;
                }
            }

            // The LoginSdkTypes value that the public Login passes uses the
            // create-user/create-guest overload; any other SDK uses the uid/token overload.
            var loginCoroutine = sdk == LoginSdkTypes.FuYao ? StartCoroutine<GameErrorCode>(Network.User.CoLogin(loginUser, createUser, createGuest)) : StartCoroutine<GameErrorCode>(Network.User.CoLogin(loginUser, sdk));
            yield return loginCoroutine.ActualCoroutine;

            ProcessGameErrorCode(loginCoroutine.ReturnValue);
            if (loginCoroutine.ReturnValue == GameErrorCode.NoError)
            {
                // Only on the non-SDK path is the typed password copied onto CurrentUser before
                // saving; an SDK token is never copied.
                if (sdk == LoginSdkTypes.FuYao) Client.CurrentUser.Password = loginUser.Password;
				SaveLocalUserLogin(Client.CurrentUser);

                // The third argument is true when the account has no bound user name.
                LogicEventHolder.OnAccountLogined(Client.CurrentUser.Id, Client.CurrentUser.UserName, !Client.CurrentUser.HasUserNameBound);
                LogicEventHolder.OnEnterServer(Network.GameServerId);
            }
            else
            {
                DebugLog.LogError("[ERROR] User '{0}' failed to login, deviceId '{1}', error is {2}", loginUser.UserName, loginUser.DeviceId, loginCoroutine.ReturnValue);
            }

            // The callback runs on success and failure alike, after ProcessGameErrorCode has
            // handled the code.
            callback(loginCoroutine.ReturnValue);
        }

        private IEnumerator CoSendBindToServer(string userName, string password, Action<GameErrorCode> callback)
        {
            var bindCoroutine = StartCoroutine<GameErrorCode>(Network.User.CoBind(userName, password));
            yield return bindCoroutine.ActualCoroutine;

            ProcessGameErrorCode(bindCoroutine.ReturnValue);
            // On success the bound name and password are stored on CurrentUser and persisted, so
            // the next LoadLocalUserOrCreateNew restores a bound account with these credentials.
            if (bindCoroutine.ReturnValue == GameErrorCode.NoError)
            {
                Client.CurrentUser.UserName = userName;
                Client.CurrentUser.Password = password;
                Client.CurrentUser.HasUserNameBound = true;
                SaveLocalUserLogin(Client.CurrentUser);
            }

            callback(bindCoroutine.ReturnValue);
        }
    }
}
