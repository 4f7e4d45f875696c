/*
 * Handles the player's avatar picture: picking and cropping it through an Android plugin,
 * uploading it, and loading avatar textures from a local cache, the network or bundled resources.
 * OpenPhoto stores the file name and callback, then asks the plugin to start cropping.
 * AfterPictureCut takes the cropped image as Base64, and UpLoadFile sends it, saves the avatar
 * info and then calls LoadPhoto with the server's upload time. LoadPhoto sends ids containing the
 * player's Guid to the cache or a download, and all others to ResourceManager. Every callback gets
 * the texture plus a flag that is true only on the bundled-resource path.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

using UnityEngine;
using System.IO;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;

namespace Assets.Scripts.Platform
{
    /// <summary>
    /// 上传文件管理器
    /// </summary>
    public class UpLoadFileManager : SingletonMonoBehaviourBase<UpLoadFileManager>
    {
        /// <summary>
        /// Crop settings handed to the plugin in Initialize: 128×128 output, 1:1 aspect, quality
        /// 30.
        /// </summary>
        private const int CROP_X = 128;
        private const int CROP_Y = 128;
        private const int ASPECT_X = 1;
		private const int ASPECT_Y = 1;
        private const int QUALITY = 30;

        /// <summary>
        /// One PlayerPrefs key shared by all avatars, holding the Unix timestamp of the photo
        /// downloaded last.
        /// </summary>
        private const string UpLoadTimePrefsKey = "UpLoadTime";

        /// <summary>
        /// Set by OpenPhoto and read later in UpLoadFile, together with _changeIconcallback; a
        /// second OpenPhoto before the upload finishes replaces both.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Filled by SetUpLoadFileTime when the save request reports the server time; until then it
        /// keeps its previous value, initially DateTime.MinValue.
        /// </summary>
        private DateTime _upLoadFileTime;
        /// <summary>
        /// Format string: the map server address followed by the avatar name, filled in GetPhoto.
        /// </summary>
        private readonly string _downPhotoIp = CoreSetting.MapServer + @"{0}";
        private Action<Texture2D,bool> _changeIconcallback;

        private string _openPhotoFunctionName = "startPicCut";

        private AndroidJavaObject jo;

        private UpLoadFileManager()
            : base()
        {
        }

        protected override void OnAwake()
        {
        }

        public void Initialize()
        {
            // The plugin is created only on Android and only once; elsewhere jo stays null, and
            // OpenPhoto's jo.Call depends on it.
            if (Application.platform == RuntimePlatform.Android &&
                jo==null)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.u3dplugin.piccut.PluginPicCut");
                // The GameObject name goes first, then the crop constants in their declared order.
                jo = jc.CallStatic<AndroidJavaObject>("getInstance", new object[]
                                                                     {
                                                                         gameObject.name,
                                                                         CROP_X,
                                                                         CROP_Y,
                                                                         ASPECT_X,
                                                                         ASPECT_Y,
                                                                         QUALITY
                                                                     });
            }

        }

        /// <summary>
        /// Base64字符串转Texture2D
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>
        private Texture2D Base64StrToTex(string base64)
        {
            // The 4×4 texture is a placeholder that LoadImage replaces on success; if decoding
            // throws, the error is logged and the placeholder is returned.
            Texture2D tex = new Texture2D(4, 4);
            try
            {
                byte[] temp = Convert.FromBase64String(base64);
                tex.LoadImage(temp);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            return tex;
        }

        public void AfterPictureCut(string result)
        {
            // Invalid Base64 throws FormatException here, before any upload starts.
            byte[] webdata = Convert.FromBase64String(result);
            StartCoroutine(UpLoadFile(webdata));
        }

        public IEnumerator UpLoadFile(byte[] bytes)
        {
            var co = StartCoroutine<GameErrorCode>(SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.
                                                       CoSendUpLoadAvatarIconRequest(bytes));
            yield return co.ActualCoroutine;
            // Any code other than NO_ERROR_WITH_NOTHING_TO_DO is shown by its enum name in a tip
            // box and ends the upload before the save step.
            if (co.ReturnValue != GameErrorCode.NO_ERROR_WITH_NOTHING_TO_DO)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(co.ReturnValue.ToString(), 2);
                yield break;
            }
           
            //保存Avatar头像
            yield return StartCoroutine(SingletonMonoBehaviourBase<GameManager>.Instance.PlayerLogic.CoSendSaveAvatarPlayerInfo(null, _fileName, false, SetUpLoadFileTime));

            // Runs after the save has finished, so _upLoadFileTime already holds any time reported
            // through SetUpLoadFileTime; the texture goes to the callback stored by OpenPhoto.
            LoadPhoto(ClientApplication.Instance.CurrentPlayer.Id, _fileName, _upLoadFileTime, _changeIconcallback);

        }

        private void SetUpLoadFileTime(DateTime upLoadTime)
        {
            _upLoadFileTime = upLoadTime;
        }

        private static bool WriteFile(byte[] bytes, string filePath)
        {
            try
            {
                // Missing parent folders are created first; any exception is logged and becomes a
                // false return.
                var directory = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllBytes(filePath, bytes);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }


        #region ------------- Andriod原生接口 ----------------
        /// <summary>
        /// 打開好友列表相册
        /// </summary>
        public void OpenPhoto(string vName, Action<Texture2D,bool> callback = null)
        {
            Initialize();
            _fileName = string.Format("{0}", vName);
            _changeIconcallback = callback;
            jo.Call(_openPhotoFunctionName);
        }
        #endregion

        /// <summary>
        /// 获取网络图片
        /// </summary>
        IEnumerator GetPhoto(string vName, DateTime UpLoadTime, Action<Texture2D,bool> callback = null)
        {
            // With vName "abc" the URL is the map server address followed by "abc".
            string url = string.Format(_downPhotoIp, vName);
            using (WWW www = new WWW(url))
            {
                yield return www;

                // All result handling, including the cache write and the timestamp save, sits
                // inside this check, so a download made with no callback is not cached.
                if (callback != null)
                {
                    Texture2D tx = null;
                    if (www.error == null)
                    {
                        tx = www.texture;
                        callback(tx,false);

                        //保存文件到本地
                        var localPath = GetFileLocalPath(vName);
                        // The timestamp below is saved whatever WriteFile returns.
                        WriteFile(www.bytes, localPath);

                        //保存服务端时间戳
                        PlayerPrefs.SetInt(UpLoadTimePrefsKey, UpLoadTime.ToUnixTimestamp());
                    }
                    else
                    {
                        // On error the callback still runs, with a null texture.
                        DebugLog.LogError(www.error);
                        callback(null,false);
                    }
                }
            }
        }

        private static string GetFileLocalPath(string path)
        {
            // For example "abc" becomes AssetBundlePath + "/PlayerIconCache/abc.png"; a name
            // already ending in ".png" is not extended.
            path = GamePath.AssetBundlePath + @"/PlayerIconCache/" + path;
            if (!path.EndsWith(".png"))
            {
                path = path + ".png";
            }


            return path;
        }



        private bool CheckName(string AvatarId, Guid playerId)
        {
            // Guid.ToString() gives the lowercase hyphenated form and Contains is case-sensitive,
            // so the id must include exactly that text.
            var str = playerId.ToString();
            if (AvatarId.Contains(str))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="playerId"></param>
        /// <param name="avatarId"></param>
        /// <param name="upLoadServerTime"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public void LoadPhoto(Guid playerId,string avatarId, DateTime upLoadServerTime, Action<Texture2D,bool> action = null)
        {
            // Ids not containing the player's Guid are treated as bundled resource names.
            if (!CheckName(avatarId, playerId))
            {
                StartCoroutine(CoLoadDefaultTexture(avatarId,action));
                return;
            }

            var localPath = GetFileLocalPath(avatarId);
            // The cache is used only when the file exists and the saved stamp equals this upload
            // time; a missing key reads as 0.
            if (File.Exists(localPath) && PlayerPrefs.GetInt(UpLoadTimePrefsKey) == upLoadServerTime.ToUnixTimestamp())
            {
                StartCoroutine(GetLocalRes(localPath, action));
            }
            else
            {
                StartCoroutine(GetPhoto(avatarId, upLoadServerTime, action));
            }
        }

        IEnumerator CoLoadDefaultTexture(string AvatarId,Action<Texture2D,bool> callback)
        {
            Texture2D tex = null;
            yield return
                StartCoroutine(
                    SingletonMonoBehaviourBase<ResourceManager>.Instance.CoLoadResource<Texture2D, string>(AvatarId,
                                                                   (id, o, v, result, data) =>
                                                                   {
                                                                       // On any result other than NoErrors tex stays null,
                                                                       // and the callback below still runs with null and
                                                                       // the true flag.
                                                                       if (result != ResourceLoadResult.NoErrors)
                                                                       {
                                                                           return;
                                                                       }
                                                                       tex = o;
                                                                   }, true, false, false, null));

            if (callback != null)
            {
                callback(tex,true);
            }
        }

        /// <summary>
        /// 读取本地图片
        /// </summary>
        /// <param name="vPath">图片存储的本地路径</param>
        /// <param name="callback">数据获取后返回给调用接口的数据</param>
        IEnumerator GetLocalRes(string vPath, Action<Texture2D,bool> callback = null)
        {
            // A missing file yields a null texture and logs the path.
            if (!File.Exists(vPath))
            {
                if(callback != null)
                {
                    callback(null,false);
                }
                DebugLog.LogError(vPath);
                yield break;
            }

            var filePath = SingletonBase<PlatformFunctions>.Instance.GetUrlForWWW(vPath);
            using (WWW www = new WWW(filePath))
            {
                yield return www;

                // A read error ends the coroutine without calling the callback.
                if (!string.IsNullOrEmpty(www.error))
                {
                    yield break;
                }

                if (callback != null)
                {
                    callback(www.texture,false);
                }
            }
        }

        /// <summary>
        /// 获取本地图片
        /// </summary>
        /// <param name="playerId"></param>
        /// <param name="avatarId"></param>
        /// <param name="action">数据获取后返回给调用接口的数据</param>
        public void LoadLocalTexture(Guid playerId,string avatarId, Action<Texture2D,bool> action = null)
        {
            if (!CheckName(avatarId, playerId))
            {
                StartCoroutine(CoLoadDefaultTexture(avatarId, action));
                return;
            }
            // Unlike LoadPhoto, there is no timestamp check or download; when the file is missing
            // nothing is loaded and the callback is never called.
            var localPath = GetFileLocalPath(avatarId);
            if (File.Exists(localPath))
            {
                StartCoroutine(GetLocalRes(localPath, action));
            }
        }
    }
}
