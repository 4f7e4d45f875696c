/*
 * Sets up and holds the client's connections to the game and chat servers, plus the per-feature
 * networking components that use them. Init creates two ServerConnection components on this
 * GameObject and then adds each feature component with one of them. Only Chat gets the chat
 * connection; every other feature shares the game connection. ChangeServer points both connections
 * at a new server entry. A static session id is cached in memory and mirrored to PlayerPrefs from
 * HTTP response headers, and a coroutine checks whether the device has a network and, if asked,
 * internet access.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text;
using Dalnolio.Pokemon.ClientLibrary.Core.Networking;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using System.Net.Sockets;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    public class NetworkManager : SingletonMonoBehaviourBase<NetworkManager>
    {
        /// <summary>
        /// Game-server connection shared by every feature except Chat. It is created in Init, so
        /// members that read it, such as GameServerId, need Init to have run.
        /// </summary>
        ServerConnection _serverConnection;
        /// <summary>
        /// Second connection, used only by Chat; ChangeServer points it at the selected server's
        /// ChatServerUri.
        /// </summary>
        ServerConnection _chatServerConnection;

        //
        // For session keep-alive
        //
        static string _currentSessionId;

        /// <summary>
        /// Set only by Init and exposed through IsLocalMode; nothing else in this class reads it.
        /// </summary>
        bool _localMode;

        ServerListTemplate _currentServer;

        public PlayerNetworking Player;
        public UserNetworking User;
        public ClientApplicationNetworking ClientApplication;
        public FriendNetworking Friend;
        public ShopNetworking ShopNetworking;
        public MailNetworking Mail;
        public BackpackNetworking Backpack;
        public GachaNetworking Gacha;
        public RankListNetworking RankList;
        public GachaInfoNetworking GachaInfo;
        public GenerateRoomNetworking GenerateRoom;
        public ChatNetworking Chat;
        public ChatNetworking WorldChat;
        public ArenaNetworking Arena;
        public DestinyTowerNetworking DestinyTower;
        public DepotNetWorking Depot;
        public PokemonNetworking Pokemon;
        public FightNetworking Fight;
        public FeedNetWorking Feed;
        public EvolveNetworking Evolve;
        public PlayerEquipmentNetworking PlayerEquipment;
        public ActivityNetworking Activity;
        public GuildNetworking Guild;
        public PlayerSkillNetworking PlayerSkill;
        public MagnificentMatchNetworking MagnificentMatch;
        public RedEnvelopeNetworking RedEnvelope;
        public RechargeNetworking Recharge;
        public FastChangePlayerEquipmentNetworking AutoDress;

        private NetworkManager()
        {
        }

        public bool IsLocalMode
        {
            get
            {
                return _localMode;
            }
        }

        int coreSettingProviderServerId;
        internal int CoreSettingProviderServerId
        {
            get { return coreSettingProviderServerId; }
            set { coreSettingProviderServerId = value; }
        }

        bool isCurrentServerAllowConnect;
        internal bool IsCurrentServerAllowConnect
        {
            get { return isCurrentServerAllowConnect; }
            set { isCurrentServerAllowConnect = value; }
        }
        
        bool isCurrentServerAllowNewUserConnect;
        internal bool IsCurrentServerAllowNewUserConnect
        {
            get { return isCurrentServerAllowNewUserConnect; }
            set { isCurrentServerAllowNewUserConnect = value; }
        }


        /// <summary>
        /// Reads the id from the game connection, so it reflects the last ChangeServer call; it
        /// throws if Init has not run.
        /// </summary>
        internal int GameServerId
        {
            get
            {
                return _serverConnection.ServerId;
            }
        }

        protected override void OnAwake()
        {
        }

        public ServerListTemplate CurrentServerTemplate
        {
            get
            {
                return _currentServer;
            }
        }

        /// <summary>
        /// Clears only the in-memory copy. The PlayerPrefs entry stays, so the next
        /// TryLoadSessionId reads the stored id back unless TrySaveSessionId has replaced it.
        /// </summary>
        public void ClearSession()
        {
            _currentSessionId = string.Empty;
        }

        internal static void TrySaveSessionId(WWW www)
        {
            StringBuilder sb = new StringBuilder();

            // Every header except SESSIONID is logged, one Key:Value per line, which keeps the id
            // itself out of the debug log.
            foreach (KeyValuePair<string, string> kvp in www.responseHeaders)
            {
                if (kvp.Key == "SESSIONID")
                    continue;
                sb.AppendFormat("{0}:{1}\n",
                    kvp.Key, kvp.Value);
            }
            DebugLog.LogDebug("[DEBUG] Response headers:\n " + sb);

            // A response without the header leaves both the cached id and the stored one
            // untouched.
            if (!www.responseHeaders.ContainsKey("SESSIONID"))
                return;

            string newSessionId = www.responseHeaders["SESSIONID"];
            // PlayerPrefs is written and saved to disk only when the id differs from the cached
            // one, so repeated responses with the same id cost nothing.
            if (_currentSessionId == newSessionId)
                return;

            _currentSessionId = newSessionId;
            PlayerPrefs.SetString("SessionId", newSessionId);
            PlayerPrefs.Save();
            DebugLog.LogDebug("[DEBUG] Saved new sessionid");
        }

        internal static string TryLoadSessionId()
        {
            // The in-memory value is used first; PlayerPrefs is read only when the cache is null
            // or empty. An empty string comes back if neither holds a value.
            if (string.IsNullOrEmpty(_currentSessionId))
                _currentSessionId = PlayerPrefs.GetString("SessionId", string.Empty);
            DebugLog.LogDebug("[DEBUG] Loaded sessionid");
            return _currentSessionId;
        }

        /// <summary>
        /// 初始化连接服务器所用到的操作类，并监听连接状态的变化。
        /// </summary>
        internal void Init(bool localMode)
        {
            _localMode = localMode;
            // Runs before any connection or feature component is created.
            Packet.Initialize();

            // Two separate ServerConnection components sit on the same GameObject; each feature's
            // Init receives the one it will send through.
            _serverConnection = gameObject.AddComponent<ServerConnection>();
            _chatServerConnection = gameObject.AddComponent<ServerConnection>();

            User = gameObject.AddComponent<UserNetworking>();
            User.Init(_serverConnection);

            Player = gameObject.AddComponent<PlayerNetworking>();
            Player.Init(_serverConnection);

            ClientApplication = gameObject.AddComponent<ClientApplicationNetworking>();
            ClientApplication.Init(_serverConnection);

            Friend = gameObject.AddComponent<FriendNetworking>();
            Friend.Init(_serverConnection);

            Mail = gameObject.AddComponent<MailNetworking>();
            Mail.Init(_serverConnection);

            ShopNetworking = gameObject.AddComponent<ShopNetworking>();
            ShopNetworking.Init(_serverConnection);

            Backpack = gameObject.AddComponent<BackpackNetworking>();
            Backpack.Init(_serverConnection);

            Gacha = gameObject.AddComponent<GachaNetworking>();
            Gacha.Init(_serverConnection);

            RankList = gameObject.AddComponent<RankListNetworking>();
            RankList.Init(_serverConnection);

            GachaInfo = gameObject.AddComponent<GachaInfoNetworking>();
            GachaInfo.Init(_serverConnection);

            GenerateRoom = gameObject.AddComponent<GenerateRoomNetworking>();
            GenerateRoom.Init(_serverConnection);

            // The only feature bound to the chat connection; every other Init call here passes the
            // game connection.
            Chat = gameObject.AddComponent<ChatNetworking>();
            Chat.Init(_chatServerConnection);

            Arena = gameObject.AddComponent<ArenaNetworking>();
            Arena.Init(_serverConnection);

            Fight = gameObject.AddComponent<FightNetworking>();
            Fight.Init(_serverConnection);

            DestinyTower = gameObject.AddComponent<DestinyTowerNetworking>();
            DestinyTower.Init(_serverConnection);

            Depot = gameObject.AddComponent<DepotNetWorking>();
            Depot.Init(_serverConnection);

            Pokemon = gameObject.AddComponent<PokemonNetworking>();
            Pokemon.Init(_serverConnection);

            Feed = gameObject.AddComponent<FeedNetWorking>();
            Feed.Init(_serverConnection);

            Evolve = gameObject.AddComponent<EvolveNetworking>();
            Evolve.Init(_serverConnection);

            PlayerEquipment = gameObject.AddComponent<PlayerEquipmentNetworking>();
            PlayerEquipment.Init(_serverConnection);

            Activity = gameObject.AddComponent<ActivityNetworking>();
            Activity.Init(_serverConnection);

            Guild = gameObject.AddComponent<GuildNetworking>();
            Guild.Init(_serverConnection);

            PlayerSkill = gameObject.AddComponent<PlayerSkillNetworking>();
            PlayerSkill.Init(_serverConnection);

            MagnificentMatch = gameObject.AddComponent<MagnificentMatchNetworking>();
            MagnificentMatch.Init(_serverConnection);

            RedEnvelope = gameObject.AddComponent<RedEnvelopeNetworking>();
            RedEnvelope.Init(_serverConnection);

            Recharge = gameObject.AddComponent<RechargeNetworking>();
            Recharge.Init(_serverConnection);

            AutoDress = gameObject.AddComponent<FastChangePlayerEquipmentNetworking>();
            AutoDress.Init(_serverConnection);
        }

        /// <summary>
        /// A coroutine: run it with StartCoroutine, and the answer arrives through callback rather
        /// than as a return value.
        /// </summary>
        public IEnumerator CoCheckNetConnectivity(bool requireInternet, Action<bool> callback)
        {
            // Each path below calls callback once: false with no network, and true when a local
            // network is enough. It is false if starting the socket connection throws; otherwise
            // it reports whether the socket connected.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                DebugLog.LogInfo("[INFO] Device is not connected to network...");
                callback(false);
                yield break;
            }

            if (!requireInternet)
            {
                DebugLog.LogInfo("[INFO] Device connected to network, and not requesting a internet connection...");
                callback(true);
                yield break;
            }
            Socket socket;
            IAsyncResult result;
            try
            {
                DebugLog.LogInfo("[INFO] Trying to establish an internet connection...");
                //Test Internet by Connecting Server 
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // A plain TCP connect to a fixed public web host on port 80 serves as the internet
                // test. BeginConnect returns at once, and the loop below polls it.
                result = socket.BeginConnect("www.baidu.com", 80, null, null);
            }
            catch (Exception e)
            {
                DebugLog.LogError("[Error] Internet test encountered an exception:{0}", e.Message);
                callback(false);
                yield break;
            }
            // The wait is at most 120 frames, one per yield, which is about four seconds at 30
            // frames per second. An attempt that has not finished by then is reported as not
            // connected.
            int timeoutTimes = 120;
            while (timeoutTimes > 0 && !result.IsCompleted)
            {
                timeoutTimes--;
                yield return null;
            }
            // The socket is closed only after the callback has returned.
            bool isConnected = socket.Connected;
            callback(isConnected);

            socket.Close();
        }

        /// <summary>
        /// 切换服务器。
        /// </summary>
        /// <param name="serverTemplate">The server list template which containing the new server's endponit information.</param>
        public void ChangeServer(ServerListTemplate serverTemplate)
        {
            // The in-memory session id is cleared before switching. Both connections then take the
            // template's ServerId, with the game connection using ServerUri and the chat
            // connection using ChatServerUri.
            ClearSession();
            _currentServer = serverTemplate;
            _serverConnection.ChangeServer(serverTemplate.ServerId, serverTemplate.ServerUri);
            _chatServerConnection.ChangeServer(serverTemplate.ServerId, serverTemplate.ChatServerUri);
        }
    }
}
