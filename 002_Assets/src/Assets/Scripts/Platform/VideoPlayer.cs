using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

using UnityEngine;

namespace Assets.Scripts.Platform
{
    /// <summary>
    /// 播放视频的Mono脚本。
    /// 不要手动挂载这个脚本
    /// 由IPlatformFunctions——>PlayVideo自动挂载与销毁
    /// </summary>
    class VideoPlayer : ExtendedMonoBehaviour
    {
        /// <summary>
        /// 播放视频的方法。
        /// 播放过程中用户触碰屏幕后会跳过
        /// </summary>
        /// <param name="movieName">视频的路径，要通过www"file:///"这个提头访问，路径支持完整有效的URL，也可以为本地的有效路径及名字</param>
        public void Play(string movieName)
        {
            #if UNITY_EDITOR

            #else
            Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);

            #endif
            OnVideoDismiss();
        }

        private void OnVideoDismiss()
        {
            Destroy(this);
        }
    }
}
