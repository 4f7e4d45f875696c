/*
 * Holds client-wide constants: version parts, asset and config file names, the connectivity test
 * target, and chat storage and request limits. It also computes a numeric full client version and
 * caches it in a static field.
 */
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Configuration
{
    public static class ConstantConfig
    {
        #region public static readonly constants

        public const string AssetbundleFileExtension = ".unity3d";

        public const string ClientMajorVersion = "1"; //客户端大版本跳转版本,供微端全量更新判断使用
        public const string ClientMinorVersion = "3"; //与客户端大版本并用表示版本变更内容差异
        public const string LocalFileInfoFileName = "cachestate.dat";

        public const bool DownloadAssetAtUpdate = true;

        public const string InternetConnectivityTestHost = "www.baidu.com";

        public const int InternetConnectivityTestMaxWaitFrames = 120;

        /// <summary>
        /// Built at compile time from the two parts, giving "1.3".
        /// </summary>
        public const string ClientVersionString = ClientMajorVersion + "." + ClientMinorVersion;
        public const string CurrentVersionPublishTimeString = "20150528_1600";

        public const string FullClientVersionString = "1.3.27";

        public const string GameConfigId = "GameConfig";

        public const string GameConfigLocalFileName = "Config.xml";
        public const string GameConfigRemotePath = GameConfigLocalFileName;

        //usde for Chats
        public const int MaxMessageStorageForWorldChannel = 20;
        public const int MaxMessageStorageForServerChannel = 20;
        public const int MaxMessageStorageForGuildChannel = 20;
        public const int MaxMessageStorageForPrivateChannel = -1;
        public const int MaxMessageStorageForAnnouncementChannel = -1;

        public const int BackgroundChatRequestInterval = 10;
        //默认10s拉一次聊天消息

        public const int MaxRecentPrivateChatReceivers = 5;

        #endregion

        /// <summary>
        /// The value 0 means "not yet computed". The first call to GetFullClientVersionNumber fills
        /// it in.
        /// </summary>
        private static ulong _version = 0;

        public static ulong GetFullClientVersionNumber()
        {
            if (_version == 0)
            {
                // Packs the version as major*100000000 + minor*1000000 + 27, with the last part
                // written as the literal 27. For major 1 and minor 3 this gives 100000000 +
                // 3000000 + 27 = 103000027. The products are computed in int before the cast to
                // ulong.
                _version = (ulong)(int.Parse("27")) + (ulong)(int.Parse(ClientMinorVersion) * 100 * 10000) +
                          (ulong)(int.Parse(ClientMajorVersion) * 100 * 10000 * 100) ;
            }
            return _version;
        }
    }
}
