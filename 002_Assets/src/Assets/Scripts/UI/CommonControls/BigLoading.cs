/*
 * Plays a six-frame loading animation by renaming the child sprite to loading0..loading5 at 12
 * frames per second.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.CommonControls
{
    class BigLoading : ExtendedMonoBehaviour
    {
        private const float SpriteFps = 12;
        private UISprite _sprite;
        private UILabel _label;

        private void Awake()
        {
            _sprite = transform.Find("Bg/Sprite").GetComponent<UISprite>();
            _label = transform.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        }

        private void FixedUpdate()
        {
            // Example: at 10.05 s, ceil(120.6) = 121, and 121 % 6 = 1, giving "loading1". The
            // frame comes from the unscaled startup clock.
            float idx = (float)(Math.Ceiling(Time.realtimeSinceStartup * SpriteFps) % 6);
            _sprite.spriteName = "loading" + idx;
        }
    }
}
