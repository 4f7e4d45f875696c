/*
 * Wraps a native Android SDK behind a singleton. SdkInit first puts a GameObject carrying the
 * Callbacks component into the scene, then reads the SDKConfigHelper config and passes it to the
 * native init. Every other public method forwards to a private static helper. Each helper opens an
 * AndroidJavaClass for a fixed Java class name inside a using block, logs the call, and invokes
 * one static Java method with its arguments in a set order. Restart and auto-update go to an
 * activity class, and all other calls go to the SDK interface class. No state is kept on the C#
 * side between calls.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.ThirdPartySDK
{
    /// <summary>
    /// The private constructor stops code outside the class from creating instances directly,
    /// leaving SingletonBase&lt;SdkProvider&gt; as the way to reach the object.
    /// </summary>
    internal class SdkProvider : SingletonBase<SdkProvider>
    {
        private SdkProvider()
        {
        }

        /// <summary>
        /// 初始化SDK
        /// </summary>
        public void SdkInit()
        {
            // The listener is added before CallSdkInitApi runs, so the Callbacks component already
            // exists when the native SDK starts up; calling SdkInit twice creates a second object
            // with the same name.
            var listener = new GameObject("SdkCallbackObject");
            listener.AddComponent<Callbacks>();
            Debug.Log(listener.name);

            // SdkInit takes no arguments, so every value the native init receives comes from
            // SDKConfigHelper.GetConfig(); to change what the SDK gets, change that config.
            var config = SDKConfigHelper.GetConfig();
            CallSdkInitApi(
                config.CpId,
                config.AppId,
                config.AppKey,
                config.ClientSecret,
                config.ServerId,
                config.ServerName,
                config.Orientation,
                config.IsDebugMode,
                config.LogLevel
                );

        }

        /// <summary>
        /// 支付接口
        /// </summary>
        /// <param name="payParams">支付所需要的参数</param>
        public void Pay(PayParams payParams)
        {
            // The log line shows only five of the twenty pay fields; PaySecret and the role data
            // are left out of it.
            DebugLog.LogDebug("[DEBUG] Calling pay with param: orderId:{0},amount:{1},product:{2},serverId:{3},extData:{4}",
                payParams.OrderId, payParams.Amount, payParams.ProductId, payParams.ServerId, payParams.CustomData);
            // The twenty values are passed by position, so their order here must match
            // CallSdkPayApi's parameter list exactly; swapping two string fields would still
            // compile.
            CallSdkPayApi(payParams.Amount, payParams.OrderId, payParams.RoleId, payParams.RoleName, payParams.ThirdPartyUid,
                          payParams.RoleLevel, payParams.NotifyUrl, payParams.ProductId, payParams.ProductName, payParams.ProductCount,
                          payParams.ServerId, payParams.ServerName, payParams.GuildName, payParams.Balance, payParams.VipLevel,
                          payParams.PaySecret, payParams.ExchangeRate, payParams.CustomData, payParams.WaresId, payParams.SubmitTime);
        }

        /// <summary>
        /// 显示SDK退出界面
        /// </summary>
        public void ShowQuit()
        {
            CallSdkShowQuitApi();
        }

        /// <summary>
        /// 释放SDK资源接口。
        /// </summary>
        public void Dispose()
        {
            CallSdkDisposeApi();
        }

        /// <summary>
        /// SDK登陆接口
        /// </summary>
        public void Login()
        {
            CallSdkLoginApi();
        }

        /// <summary>
        /// 玩家登出接口，当玩家点击登出后需调用的方法
        /// </summary>
        public void Logout()
        {
            CallSdkLogoutApi();
        }

        /// <summary>
        /// 返回userId，需要在login之后调用，参见SDK Login
        /// </summary>
        /// <returns>当前SDK用户的userId,字符串型参数</returns>
        public string GetUserId()
        {
            // The value comes straight from the native call, and nothing here checks that Login
            // has finished.
            return CallSdkGetUserIdApi();
        }

        /// <summary>
        /// 返回verferyToken，需要在login之后调用，参见SDK Login    
        /// </summary>
        /// <returns>当前SDK用户的verferyToken,字符串型参数</returns>
        public string GetAccessToken()
        {
            // Like GetUserId, this does no login check and returns whatever string the Java method
            // hands back.
            return CallSdkGetAccessTokenApi();
        }


        /// <summary>
        /// 下载并自动更新新版本的apk
        /// </summary>
        /// <param name="url">该版本存储的服务器url</param>
        /// <param name="ver">该版本的版本号,这个是三方定的版本号</param>
        /// <param name="size">该版本的apk文件的尺寸</param>
        public void DownloadAndInstallUpdate(string url, string ver, int size)
        {
            // url, ver and size go unchanged to the activity class's AutoUpdate, not to the SDK
            // interface class.
            CallAutoUpdateApi(url, ver, size);

        }

        /// <summary>
        /// 重启游戏
        /// </summary>
        /// <param name="restartDelay">延时重启秒数</param>
        public void RestartApp(int restartDelay)
        {
            // The delay is passed to the activity class's restart method as an int; it is renamed
            // restartTime on the way but not converted.
            CallRestartApi(restartDelay);
        }

        /// <summary>
        /// 进入游戏或角色等级数据更新并钱数使用此接口
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="roleId"></param>
        /// <param name="roleName"></param>
        /// <param name="roleLevel"></param>
        /// <param name="serverId"></param>
        /// <param name="serverName"></param>
        /// <param name="guildName"></param>
        /// <param name="balance"></param>
        /// <param name="vipLevel"></param>
        public void SubmitExtendInfo(string appId, string roleId, string roleName, int roleLevel, string serverId, string serverName, string guildName, int balance, int vipLevel)
        {
            // These are the same role fields as SubmitGameProcessInfo without the stage, forwarded
            // in declaration order.
            CallSdkSubmitExtendInfo(appId, roleId, roleName, roleLevel, serverId, serverName, guildName, balance, vipLevel);

        }
        /// <summary>
        /// 游戏玩家行为进度记录提交
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="appId"></param>
        /// <param name="roleId"></param>
        /// <param name="roleName"></param>
        /// <param name="roleLevel"></param>
        /// <param name="serverId"></param>
        /// <param name="serverName"></param>
        /// <param name="guildName"></param>
        /// <param name="balance"></param>
        /// <param name="vipLevel"></param>
        public void SubmitGameProcessInfo(GameProcessStages stage, string appId, string roleId, string roleName, int roleLevel, string serverId, string serverName, string guildName, int balance, int vipLevel)
        {
            // The Java method takes a plain int, so the stage enum is cast to its numeric value;
            // renumbering GameProcessStages changes what the native side receives.
            CallSdkSubmitGameProcessInfo((int)stage, appId, roleId, roleName, roleLevel, serverId, serverName, guildName, balance, vipLevel);
        }
        /// <summary>
        /// Both enums are cast to int and two literal false values are added at the end, giving
        /// eleven arguments. AndroidJavaClass finds the Java method by its name and by the JNI
        /// types of these arguments, so changing any C# type here, such as bool to int, looks up a
        /// different signature.
        /// </summary>
        private static void CallSdkInitApi(
            string cpId,
            string appId,
            string appKey,
            string clientSecret,
            string serverId,
            string serverName,
            SdkOrientation orientation,
            bool isDebugMode,
            SdkLogLevel logLevel)
        {
            // The using block releases the Java class reference right after the call. Every helper
            // below uses the same pattern, so each call does a fresh class lookup.
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling InitSDK...");
                sdk.CallStatic("InitSDK", cpId, appId, appKey, clientSecret, serverId, serverName, (int)orientation, isDebugMode,
                                 (int)logLevel, false, false);
            }
        }

        private static string CallSdkGetUserIdApi()
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling GetUserId...");
                // CallStatic<string> converts the returned Java string into a C# string before the
                // using block disposes the class.
                return sdk.CallStatic<string>("GetUserId");
            }
        }

        private static string CallSdkGetAccessTokenApi()
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling GetAccessToken...");
                return sdk.CallStatic<string>("GetAccessToken");
            }
        }

        private static void CallRestartApi(int restartTime)
        {
            // Restart uses the activity base class, not the SDK interface class used by the login,
            // pay and submit helpers.
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.plugin.Pokemon2015ActivityBase"))
            {
                DebugLog.LogDebug("[DEBUG] Calling Restart...");
                sdk.CallStatic("restart", restartTime);
            }
        }
        private static void CallAutoUpdateApi(string url, string ver, int size)
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.plugin.Pokemon2015ActivityBase"))
            {
                DebugLog.LogDebug("[DEBUG] Calling AutoUpdate...");
                sdk.CallStatic("AutoUpdate", url, ver, size);
            }
        }

        private static void CallSdkLogoutApi()
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling Logout...");
                sdk.CallStatic("Logout");
            }
        }

        private static void CallSdkShowQuitApi()
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling ShowQuit...");
                sdk.CallStatic("ShowQuit");
            }
        }

        private static void CallSdkDisposeApi()
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling Dispose...");
                sdk.CallStatic("Dispose");
            }
        }

        private static void CallSdkLoginApi()
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling ShowLogin...");
                // The Java method called is ShowLogin; the name Login exists only on the C# side.
                sdk.CallStatic("ShowLogin");
            }
        }

        private static void CallSdkPayApi(int amount, string orderId, string roleId, string roleName, string thirdPartyUid, int roleLevel,
                                          string notifyUrl, string productId, string productName, int productCount, string serverId,
                                          string serverName, string guildName, int balance, int vipLevel, string paySecret, float exchangeRate,
                                          string customData, int waresId, string submitTime)
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling Pay...");
                // exchangeRate must stay a float: the Java signature is built from these argument
                // types, so passing a double would look up a different method.
                sdk.CallStatic("Pay", amount, orderId, roleId, roleName, thirdPartyUid, roleLevel, notifyUrl, productId, productName,
                               productCount, serverId, serverName, guildName, balance, vipLevel, paySecret, exchangeRate, customData,
                               waresId, submitTime);
            }
        }

        private static void CallSdkSubmitExtendInfo(string appId, string roleId, string roleName, int roleLevel, string serverId,
                                                    string serverName, string guildName, int balance, int vipLevel)
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling SubmitExtendInfo...");
                sdk.CallStatic("SubmitExtendInfo", appId, roleId, roleName, roleLevel, serverId, serverName, guildName, balance, vipLevel);
            }
        }

        private static void CallSdkSubmitGameProcessInfo(int process, string appId, string roleId, string roleName, int roleLevel,
                                                         string serverId, string serverName, string guildName, int balance, int vipLevel)
        {
            using (var sdk = new AndroidJavaClass("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk"))
            {
                DebugLog.LogDebug("[DEBUG] Calling SubmitGameProcessInfo...");
                // process arrives already as an int from SubmitGameProcessInfo and is sent first,
                // before the role fields.
                sdk.CallStatic("SubmitGameProcessInfo", process, appId, roleId, roleName, roleLevel, serverId, serverName, guildName, balance, vipLevel);
            }
        }

    }
}
