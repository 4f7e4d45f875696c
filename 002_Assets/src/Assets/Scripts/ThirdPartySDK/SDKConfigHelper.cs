/*
 * Holds the callbackType names that Callbacks matches in the plugin's JSON, and lazily builds one
 * shared SDK config.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    public static class SDKConfigHelper
    {
        public const string CallbackInitSDK = "InitSDK";
        public const string CallbackLogin = "Login";
        public const string CallbackLogout = "Logout";
        public const string CallbackPay = "Pay";
        public const string CallbackExitSDK = "ExitSDK";
        public const string CallbackSwitchUser = "SwitchUser";

        private static IThirdPartySDKConfig _config;

        /// <summary>
        /// Creates a UCSdkConfig on the first call and returns that same instance afterwards; no
        /// other config type is created here.
        /// </summary>
        public static IThirdPartySDKConfig GetConfig()
        {
            if (_config == null)
            {
                _config = new UCSdkConfig();
            }
            return _config;
        }
    }
}
