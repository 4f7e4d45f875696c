/*
 * Android implementation of the platform functions, reached through a shared singleton instance.
 * MAC lookup and local notifications call into Java through AndroidJavaClass and
 * AndroidJavaObject. Quit prompt, restart, update and SDK init are forwarded to SdkProvider, and
 * video playback puts a VideoPlayer component on a new GameObject. Channel codes and the device
 * flag are returned as fixed values.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Assets.Scripts.ThirdPartySDK;

namespace Assets.Scripts.Platform
{
    /// <summary>
    /// Android平台下的PlatformFunctions
    /// </summary>
    public class PlatformFunctions : SingletonBase<PlatformFunctions>, IPlatformFunctions
    {
        #region Private

        private PlatformFunctions()
            : base()
        {
        }

        /// <summary>
        /// System wifi service object, fetched on the first GetMacAddress call and reused
        /// afterwards.
        /// </summary>
        private AndroidJavaObject _wifiManager;

        #endregion

        #region Methods

        /// <summary>
        /// 获取设备的Mac地址
        /// </summary>
        /// <returns></returns>
        public string GetMacAddress()
        {
            var ret = String.Empty;
            if (_wifiManager == null)
            {
                // The activity wrapper is disposed after the lookup; only the wifi service object
                // is kept.
                using (var curActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    _wifiManager = curActivity.Call<AndroidJavaObject>("getSystemService", "wifi");
                }
            }

            ret = _wifiManager.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");

            // A null MAC from Java becomes an empty string, so callers never receive null.
            if (ret == null)
            {
                ret = String.Empty;
            }
            DebugLog.LogDebug("MAC Address:{0}", ret);
            return ret;
        }

        /// <summary>
        /// 将本地的图片/视频路径转化成WWW能识别的路径格式
        /// </summary>
        public string GetUrlForWWW(string rawPath)
        {
            if (!rawPath.Contains("//"))
                rawPath = "file://" + rawPath;

            return rawPath;
        }

        /// <summary>
        /// 播放视频的方法。
        /// 播放过程中用户触碰屏幕后会跳过
        /// </summary>
        /// <param name="videoPath">视频的路径，要通过www"file:///"这个提头访问，路径支持完整有效的URL，也可以为本地的有效路径及名字</param>
        /// <param name="parent">播放视频的父亲passform</param>
        public void PlayVideo(string videoPath, Transform parent = null)
        {
            var go = new GameObject("VideoPlayer");
            // Without a parent the player object stays at the scene root.
            if(parent != null)
            {
                go.transform.parent = parent;
            }

            var player = go.AddComponent<VideoPlayer>();
            player.Play(videoPath);
        }

        public void DebugBreak()
        {
            Debug.DebugBreak();
        }

        /// <summary>
        /// 获取平台的充值渠道ID
        /// </summary>
        /// <returns></returns>
        public string GetRechargePlatformCode()
        {
            return "UC";
        }

        public void ShowNativeQuitPrompt()
        {
            SdkProvider.Instance.ShowQuit();
        }

        public void RestartApp(int delayMs)
        {
            SdkProvider.Instance.RestartApp(delayMs);
        }

        public void AutoUpdate(string url, string newVer, int size)
        {
            SdkProvider.Instance.DownloadAndInstallUpdate(url, newVer, size);
        }

        #endregion

        public bool RunningOnRealMobileDevicePlatform
        {
            // This Android build always reports a real mobile device.
            get { return true; }
        }

        public string TalkingDataAppId
        {
            get { return "YOUR_TALKINGDATA_APP_ID"; }
        }

        public string TalkingDataChannelId
        {
            get { return "UC"; }
        }

        public void SDKInit()
        {
            SdkProvider.Instance.SdkInit();
        }

        public void AddNotificationPush(Dalnolio.Pokemon.ClientLibrary.Core.Definations.NotificationTypes type, string message, int dueTimestamp, int repeatMs)
        {
            using (var pluginClass = new AndroidJavaClass("com.dalnolio.unity.plugin.Pokemon2015ActivityBase"))
            {
                // The enum goes to Java as its int value; the using block releases the Java class
                // reference after each call.
                pluginClass.CallStatic("AddNotification", (int)type, message, dueTimestamp, repeatMs);
            }
        }

        public void CancelNotificationPush(NotificationTypes type)
        {
            using (var pluginClass = new AndroidJavaClass("com.dalnolio.unity.plugin.Pokemon2015ActivityBase"))
            {
                // Casts the type to int the same way AddNotificationPush does.
                pluginClass.CallStatic("CancelNotification", (int)type);
            }
        }
    }
}
