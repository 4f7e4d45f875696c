namespace Assets.Scripts.UI
{
    /// <summary>
    /// A hue shift and saturation and brightness factors for the HSB shader.
    /// </summary>
    public struct HSB
    {
        public HSB(float hue, float saturation, float brightness)
        {
            HValue = hue;
            SValue = saturation;
            BValue = brightness;
        }

        public float HValue;
        public float SValue;
        public float BValue;
    }
}
