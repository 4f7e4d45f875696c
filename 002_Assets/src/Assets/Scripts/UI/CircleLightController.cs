/*
 * Sweeps a UITexture's uvRect from x = -5 to 5 at xSpeed units per second, then wraps. As x passes
 * -1 to 0 it lifts y and brings it back, which moves the light across and in a small arc.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.UI
{
    public class CircleLightController : ExtendedMonoBehaviour
    {
        public float xSpeed = 5f;
        private const float xStart = 5f;

        private UITexture texLight;
        private float xValue = -xStart;
        private float yValue;

        private void Awake()
        {
            texLight = GetComponent<UITexture>();
        }

        private void Update()
        {
            // Past 5 the sweep wraps to -5 and y resets. At the default speed of 5, one sweep of
            // 10 units takes 2 s.
            if (xValue > xStart)
            {
                xValue = -xStart;
                yValue = 0;
            }

            xValue += Time.deltaTime * xSpeed;

            // This reads the previous frame's x. y rises while it lies in [-1, -0.5] and falls in
            // (-0.5, 0]. At speed 5 each band lasts 0.1 s, so y climbs about 0.5 and returns near
            // 0.
            if (texLight.uvRect.x >= -1)
            {
                if (texLight.uvRect.x <= -0.5)
                {
                    yValue += Time.deltaTime * xSpeed;
                }
            }


            if (texLight.uvRect.x > -0.5)
            {
                if (texLight.uvRect.x <= 0)
                {
                    yValue -= Time.deltaTime * xSpeed;
                }
            }
            texLight.uvRect = new Rect(xValue, yValue, 2, 1);
        }
    }
}
