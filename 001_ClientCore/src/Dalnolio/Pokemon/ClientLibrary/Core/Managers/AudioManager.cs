/*
 * Keeps one AudioListener on its own GameObject that survives scene loads, and stores a music
 * on/off flag in PlayerPrefs under the "MusicState" key. OnAwake creates the listener. Init must
 * then be called so the listener follows camera and scene events. When the main camera is ready,
 * the listener is parented to it. When a scene unloads, the listener is detached and moved back to
 * the world origin.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    /// <summary>
    /// 此类用于在整个应用程序中管理音频播放。
    /// </summary>
    public class AudioManager : SingletonMonoBehaviourBase<AudioManager>
    {

        //以下是全局音效开关
        public const string playerSoundIsClose = "MusicState";
        // 监听者对象，全局播放音频的对象
        private GameObject _audioListenerObject;
        // 监听者
        private AudioListener _audioListener;
        // 音频资源
        private AudioSource _audiosource;

        /// <summary>
        /// The private constructor stops code outside the class from using new; the instance comes
        /// from the singleton base.
        /// </summary>
        private AudioManager()
        {
        }

        protected override void OnAwake()
        {
            _audioListenerObject = new GameObject("AudioListenerObject");
            // Keeping this object across scene loads lets the single listener made here outlive
            // every scene.
            DontDestroyOnLoad(_audioListenerObject);
            _audioListener = _audioListenerObject.AddComponent<AudioListener>();
        }

        internal void Init()
        {
            // Each call adds both handlers again, so Init should run only once, after
            // CameraManager and SceneManager exist.
            CameraManager.Instance.MainCameraReady += Instance_MainCameraReady;
            SceneManager.Instance.SceneUnloading += Instance_SceneUnloading;
        }

        void Instance_SceneUnloading(IScene sender)
        {
            ResetListenerPosition();
        }

        void Instance_MainCameraReady(object sender)
        {
            MountListenerToMainCamera();
        }

        /// <summary>
        /// 将监听者移动到指定对象上方
        /// </summary>
        /// <param name="position"></param>
        /// <param name="offset"></param>
        /// <param name="eulerAngles"></param>
        public void MountListenerTo(Transform position, Vector3 offset, Vector3 eulerAngles)
        {
            // The parent is set first so the offset is local to the target; for example, (0,2,0)
            // puts the listener two units along the target's up axis. World eulerAngles are
            // applied after the local reset, so the final rotation equals the given angles.
            _audioListenerObject.transform.parent = position;
            _audioListenerObject.transform.localEulerAngles = Vector3.zero;
            _audioListenerObject.transform.eulerAngles = eulerAngles;
            _audioListenerObject.transform.localPosition = offset;
        }

        /// <summary>
        /// 将监听者移动到摄像机的上方
        /// </summary>
        public void MountListenerToMainCamera()
        {
            // The local values are assigned last, so they win: the listener sits exactly at the
            // camera's origin and shares its rotation.
            _audioListenerObject.transform.parent = CameraManager.Instance.MainCamera.transform;
            _audioListenerObject.transform.eulerAngles = Vector3.zero;
            _audioListenerObject.transform.position = Vector3.zero;
            _audioListenerObject.transform.localPosition = Vector3.zero;
            _audioListenerObject.transform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// 将监听者重置到正常位置 一般在进入新场景时完成这一操作
        /// </summary>
        public void ResetListenerPosition()
        {
            // With no parent, local and world values coincide, so the listener ends at the world
            // origin with no rotation.
            _audioListenerObject.transform.parent = null;
            _audioListenerObject.transform.eulerAngles = Vector3.zero;
            _audioListenerObject.transform.position = Vector3.zero;
            _audioListenerObject.transform.localPosition = Vector3.zero;
            _audioListenerObject.transform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// 启动和关闭音频
        /// </summary>
        /// <param name="enable"></param>
        public void SwitchAudioListener(bool enable)
        {
            int state = 1;
            if (enable)
            {
                state = 1;
            }
            else
            {
                state = 0;
            }
            // This stores 1 for enabled and 0 for disabled; it does not touch the listener
            // component.
            PlayerPrefs.SetInt(playerSoundIsClose, state);
        }

        /// <summary>
        /// 获取MusicState的值；
        /// </summary>
        /// <returns></returns>
        public bool GetMusicIsOpen()
        {
            // A missing key defaults to 1, so music reads as on until it is switched off; any
            // positive value also counts as on.
            int musicState = PlayerPrefs.GetInt(playerSoundIsClose, 1);
            if (musicState > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public AudioListener GetAudioListener()
        {
            // This is the component added in OnAwake and stays null until OnAwake has run.
            return _audioListener;
        }
    }
}
