/*
 * Owns the client's gameplay operation components and a few app-wide helpers. Init adds each
 * operation component to this manager's own GameObject, stores it in a public field and calls its
 * Init at once, in a fixed order. Callers then reach them as GameManager.Instance.XxxLogic. The
 * class also forwards assertion messages to the network layer as a coroutine, reports the device
 * id, maps error codes to text, and can wipe the downloaded asset bundle cache.
 */
using System.IO;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Configuration;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Generated;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    public class GameManager : SingletonMonoBehaviourBase<GameManager>
    {
        public UserOperations UserLogic;
        public FriendOperations FriendLogic;
        public PlayerOperations PlayerLogic;
        public ArenaOperations ArenaLogic;
        public ShopOperations ShopLogic;
        public MailOperations MailLogic;
        public BackpackOperations BackpackLogic;
        public PokemonOperations PokemonLogic;
        public GachaOperations GachaLogic;
        public RankListOperations RankListLogic;
        public GachaInfoOperations GachaInfoLogic;
        public ServerTimerOperations ServerTimerLogic;
        public GenerateRoomOperations GenerateRoomLogic;
        public ChatOperations ChatLogic;
        public DestinyTowerOperations DestinyTowerLogic;
        public DepotOprations DepotLogic;
        public FightOperations FightLogic;
        public FeedOprations FeedLogic;
        public EvolveOperations EvolveLogic;
        public ActivityOperations ActivityLogic;
        public PlayerEquipmentOperations PlayerEquipmentLogic;
        public GuildOperations GuildLogic;

        public PlayerSkillOperations PlayerSkillLogic;
        public MagnificentMatchOperations MagnificentMatchLogic;

        public RechargeOperations RechargeLogic;
        public RedEnvelopeOperations RedEnvelopeLogic;
        public FastChangePlayerEquipmentOperations AutoDressLogic;

        private GameManager()
        {
        }

        protected override void OnAwake()
        {
        }

        internal void Init()
        {
            // Each component lives on the manager's GameObject and shares its lifetime, and the
            // Init calls below run in exactly this order. Calling Init a second time would add
            // another instance of each component, unless a type forbids duplicates.
            UserLogic = gameObject.AddComponent<UserOperations>();
            UserLogic.Init();

            FriendLogic = gameObject.AddComponent<FriendOperations>();
            FriendLogic.Init();

            PlayerLogic = gameObject.AddComponent<PlayerOperations>();
            PlayerLogic.Init();

            ArenaLogic = gameObject.AddComponent<ArenaOperations>();
            ArenaLogic.Init();

            ShopLogic = gameObject.AddComponent<ShopOperations>();
            ShopLogic.Init();

            MailLogic = gameObject.AddComponent<MailOperations>();
            MailLogic.Init();

            BackpackLogic = gameObject.AddComponent<BackpackOperations>();
            BackpackLogic.Init();

            RankListLogic = gameObject.AddComponent<RankListOperations>();
            RankListLogic.Init();

            GachaLogic = gameObject.AddComponent<GachaOperations>();
            GachaLogic.Init();

            PokemonLogic = gameObject.AddComponent<PokemonOperations>();
            PokemonLogic.Init();

            GachaInfoLogic = gameObject.AddComponent<GachaInfoOperations>();
            GachaInfoLogic.Init();

            ServerTimerLogic = gameObject.AddComponent<ServerTimerOperations>();
            ServerTimerLogic.Init();

            GenerateRoomLogic = gameObject.AddComponent<GenerateRoomOperations>();
            GenerateRoomLogic.Init();

            ChatLogic = gameObject.AddComponent<ChatOperations>();
            ChatLogic.Init();

            DestinyTowerLogic = gameObject.AddComponent<DestinyTowerOperations>();
            DestinyTowerLogic.Init();

            DepotLogic = gameObject.AddComponent<DepotOprations>();
            DepotLogic.Init();

            FightLogic = gameObject.AddComponent<FightOperations>();
            FightLogic.Init();

            FeedLogic = gameObject.AddComponent<FeedOprations>();
            FeedLogic.Init();

            EvolveLogic = gameObject.AddComponent<EvolveOperations>();
            EvolveLogic.Init();

            ActivityLogic = gameObject.AddComponent<ActivityOperations>();
            ActivityLogic.Init();

            PlayerEquipmentLogic = gameObject.AddComponent<PlayerEquipmentOperations>();
            PlayerEquipmentLogic.Init();

            GuildLogic = gameObject.AddComponent<GuildOperations>();
            GuildLogic.Init();

            PlayerSkillLogic = gameObject.AddComponent<PlayerSkillOperations>();
            PlayerSkillLogic.Init();

            MagnificentMatchLogic = gameObject.AddComponent<MagnificentMatchOperations>();
            MagnificentMatchLogic.Init();

            RedEnvelopeLogic = gameObject.AddComponent<RedEnvelopeOperations>();
            RedEnvelopeLogic.Init();

            RechargeLogic = gameObject.AddComponent<RechargeOperations>();
            RechargeLogic.Init();

            AutoDressLogic = gameObject.AddComponent<FastChangePlayerEquipmentOperations>();
            AutoDressLogic.Init();
        }

        internal void SendAssertionMessage(string message)
        {
            // The coroutine runs on this MonoBehaviour, so it stops if the manager's GameObject is
            // deactivated or destroyed. NetworkManager.Init must already have run, or
            // ClientApplication is null.
            StartCoroutine(NetworkManager.Instance.ClientApplication.CoSendAssertionMessage(message));
        }

        /// <summary>
        /// 获取设备Id
        /// </summary>
        /// <returns></returns>
        public string GetDeviceId()
        {
            // Unity's per-device identifier is logged at debug level and then returned unchanged.
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            DebugLog.LogDebug("[DEBUG] Current device Id={0}", deviceId);
            return deviceId;
        }

        public static void ClearUpdateCache(bool keepCurrentVersion = false, bool keepTemp = false)
        {
            // Static, so it needs no GameManager instance. Directory.GetDirectories throws if the
            // asset bundle folder does not exist.
            string assetBundleFolderPath = GamePath.AssetBundlePath;
            string[] assetBundleVersionFolders = Directory.GetDirectories(assetBundleFolderPath);
            foreach (string versionFolder in assetBundleVersionFolders)
            {
                // The match is a substring test on the version's text. If that text were 12,
                // folders named 12 and 123 would both be kept.
                if (keepCurrentVersion && versionFolder.Contains(ConstantConfig.GetFullClientVersionNumber().ToString()))
                    continue;
                // Folders whose names end with Temp are spared only when keepTemp is set; every
                // other folder is deleted together with its contents.
                if (keepTemp && versionFolder.EndsWith("Temp"))
                    continue;
                Directory.Delete(versionFolder, true);
            }

            // Loose files at the top of the asset bundle folder are always deleted, whatever the
            // two flags say.
            string[] files = Directory.GetFiles(assetBundleFolderPath);
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }

        public string GetGameErrorCodeString(GameErrorCode code, params object[] formatStrings)
        {
            // Success yields an empty string; any other code is looked up through ErrorMessages.
            if (code == GameErrorCode.Success) return System.String.Empty;
            else return ErrorMessages.GetErrorString(code);
        }
    }
}
