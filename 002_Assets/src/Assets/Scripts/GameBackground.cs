/*
 * Swaps the scene's background texture by local clock time. After Init finds the child "bg" object
 * and enables the component, each frame Update picks night, afternoon or daylight. Only when that
 * mode differs from the last one does it start a coroutine that loads the matching texture through
 * ResourceManager and assigns it to the background's material. When the component is destroyed,
 * the texture currently on the material is released through ResourceManager.
 */
using System;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// 场景背景。
    /// 白天 早上6点到下午4点
    /// 下午 下午4点到晚上8点
    /// 晚上 晚上8点到第二天的6点
    /// </summary>
    class GameBackground : ExtendedMonoBehaviour
    {
        private enum Modes
        {
            None = 0,
            Daylight = 1,
            Night = 2,
            Afternoon = 3
        }

        #region Private
        /// <summary>
        /// Starts as None, which matches no real mode, so the first Update always loads a texture;
        /// afterwards it stops the same texture being reloaded every frame.
        /// </summary>
        Modes _lastMode;
        GameObject _backgroundObject;
        /// <summary>
        /// Boundaries as times of day: 20:00 ends afternoon, 16:00 ends daylight, 06:00 ends night.
        /// </summary>
        private readonly TimeSpan _afternoonEndTime = new TimeSpan(20, 00,00);
        private readonly TimeSpan _daylightEndTime = new TimeSpan(16, 00, 00);
        private readonly TimeSpan _nightEndTime = new TimeSpan(06, 00, 00);
      
        #endregion
        /// <summary>
        /// False until Init runs, so Update does nothing before _backgroundObject has been found.
        /// </summary>
        bool _enabled ;

        /// <summary>
        /// 场景背景初始化。
        /// </summary>
        public void Init()
        {
            //背景
            _backgroundObject = transform.Find("bg").gameObject;
            _enabled = true;
        }

        private void Update()
        {
            if (!_enabled)
            {
                return;
            }
            var nowTime = DateTime.Now;
            var today = DateTime.Today;
            // Subtracting a boundary from now and comparing with midnight today tests whether the
            // time of day has reached it, checking the latest boundary first. At 17:30,
            // subtracting 20h lands on the previous day, so this test fails; subtracting 16h gives
            // 01:30 today, so afternoon is chosen.
            if (nowTime.Subtract(_afternoonEndTime) >= today)
            {
                ChangeToNightMode();
            }
            else if (nowTime.Subtract(_daylightEndTime) >= today)
            {
                ChangeToAfternoonMode();
            }
            else if (nowTime.Subtract(_nightEndTime) >= today)
            {
                ChangeToDaylightMode();
            }
            else
            {
                // Before 06:00 every test fails, so early morning counts as night.
                ChangeToNightMode();
            } 
        }

        private void ChangeToNightMode()
        {
            if (_lastMode == Modes.Night)
            {
                return;
            }

            _lastMode = Modes.Night;
            DestroyOldTextureAndSwitchToNew("game_bg_night");
            
        }

        private void ChangeToDaylightMode()
        {
            if (_lastMode == Modes.Daylight)
            {
                return;
            }

            _lastMode = Modes.Daylight;
            DestroyOldTextureAndSwitchToNew("game_bg_daylight");
        }

        private void ChangeToAfternoonMode()
        {
            if (_lastMode == Modes.Afternoon)
            {
                return;
            }

            _lastMode = Modes.Afternoon;
            DestroyOldTextureAndSwitchToNew("game_bg_afternoon");
        }

        void DestroyOldTextureAndSwitchToNew(string textureAssetId)
        {
            StartCoroutine(CoLoadBackgroundAndDestroyOld(textureAssetId));
        }


        IEnumerator CoLoadBackgroundAndDestroyOld(string textureAssetId)
        {
            Texture2D newTex = null;

            // Waits for the load to finish; the callback keeps whatever texture arrives and
            // ignores the result code, so on a failed load newTex stays null and null is assigned.
            yield return StartCoroutine(ResourceManager.Instance.CoLoadResource<Texture2D, int>(textureAssetId,
                        (id, res, version, result, index) =>
                        {
                            newTex = res;
                        }, false, false, false, 0));

            _backgroundObject.renderer.material.mainTexture = newTex;
        }

        void DestroyOldTexture()
        {
            // Nothing to release if the background was never found or has no material.
            if (_backgroundObject == null
                || _backgroundObject.renderer.material == null)
            {
                return;
            }

            var tex = _backgroundObject.renderer.material.mainTexture;
            // The material's reference is cleared before the texture is handed to ResourceManager
            // to be destroyed.
            _backgroundObject.renderer.material.mainTexture = null;

            if (tex != null)
            {
                ResourceManager.Instance.DestroyResource(tex);
            }

        }

        void OnDestroy()
        {
            DestroyOldTexture();
        }
    }
}
