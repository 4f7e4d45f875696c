/*
 * Stretches its Container to cover the whole screen in UIRoot units and spins the loading sprite
 * clockwise at 720 degrees per second.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.CommonControls
{
    class MiniLoading : ExtendedMonoBehaviour
    {
        private const float TurningSpeed = 720;
        private UISprite _loadingSprite;

        private void Awake()
        {
            UIWidget bg = transform.Find("Container").GetComponent<UIWidget>();
            _loadingSprite = transform.Find("Container/Sprite").GetComponent<UISprite>();

            UIRoot localRoot = UIManager.Instance.GetUIRoot().GetComponent<UIRoot>();
            // Converts pixels to UIRoot units. Example: activeHeight 640 on a 1920x1080 screen
            // gives ratio 0.5926, height 640 and width ceil(1137.8) = 1138.
            float ratio = (float)localRoot.activeHeight / (float)Screen.height;
            int height = Mathf.CeilToInt(Screen.height * ratio);
            int width = Mathf.CeilToInt(Screen.width * ratio);
            bg.width = width;
            bg.height = height;
        }

        private void FixedUpdate()
        {
            // A negative angle about forward turns the sprite clockwise; with a 0.02 s fixed step
            // it turns 14.4 degrees per step.
            float dx = -Time.fixedDeltaTime * TurningSpeed;
            _loadingSprite.transform.Rotate(Vector3.forward, dx);
        }
    }
}
