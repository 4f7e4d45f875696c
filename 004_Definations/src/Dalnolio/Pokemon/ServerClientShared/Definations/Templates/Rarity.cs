namespace Dalnolio.Pokemon.ServerClientShared.Definations.Templates
{
    /// <summary>
    /// 稀有度 (a template's Rarity byte: white 1 to orange 6)
    /// </summary>
    public enum Rarity : byte
    {
        /// <summary>
        /// No member has the value 0, so a default Rarity matches no name.
        /// </summary>
        White = 1,
        Green = 2,
        Blue = 3,
        Purple = 4,
        OrangeOne = 5,
        OrangeTwo = 6,
    }
}
