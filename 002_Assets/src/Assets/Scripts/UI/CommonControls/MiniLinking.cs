/*
 * Shows a network indicator that flips between two sprites at 4 frames per second. After it has
 * been enabled for more than 0.35 s, it also shows a mask with a six-frame animation at 12 frames
 * per second. OnEnable records the start time, Update shows the mask once the delay passes, and
 * OnDisable hides the mask and clears the time so the next enable waits again.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI.CommonControls
{
    class MiniLinking : ExtendedMonoBehaviour
    {
        private const float SpriteFps = 4;
        private const float PikachuSpriteFps = 12;
        private UISprite _sprite;
        /// <summary>
        /// Time the object was enabled; zero means unset, so Update never shows the mask while it
        /// is zero.
        /// </summary>
        private float _startTime;
        private GameObject _mask;
        private UISprite _pikachuSprite;
        private bool _maskShowed = false;

        private void OnEnable()
        {
            _startTime = Time.timeSinceLevelLoad;
        }

        private void OnDisable()
        {
            _maskShowed = false;
            _mask.SetActive(_maskShowed);
            _startTime = 0;
        }

        private void Awake()
        {
            _sprite = transform.Find("Container/Sprite").GetComponent<UISprite>();
            _mask = transform.Find("Container/mask").gameObject;
            _pikachuSprite = transform.Find("Container/mask/pikachu").GetComponent<UISprite>();
            UILabel label = transform.Find("Container/mask/Label").GetComponent<UILabel>();
            label.text = _("Now Loading");
            _mask.SetActive(_maskShowed);
        }

        private void Update()
        {
            if (!_maskShowed)
            {
                if (_startTime > 0)
                {
                    // The 0.35 s delay keeps the mask hidden for short waits; the small indicator
                    // still animates during that time.
                    if (Time.timeSinceLevelLoad - _startTime > 0.35)
                    {
                        _maskShowed = true;
                        _mask.SetActive(_maskShowed);
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            // ceil(t * 4) % 2 gives net0 or net1. The mask sprite below uses the same formula with
            // % 6 for loading0..loading5.
            float idx = (float)(Math.Ceiling(Time.realtimeSinceStartup * SpriteFps) % 2);
            _sprite.spriteName = "net" + idx;

            float pikachuIdx = (float)(Math.Ceiling(Time.realtimeSinceStartup * PikachuSpriteFps) % 6);
            _pikachuSprite.spriteName = "loading" + pikachuIdx;
        }
    }
}
