namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 宠物属性
    /// </summary>
    public enum PokemonAttributes
    {
        /// <summary>
        /// None is 0, the default for a field of this type.
        /// </summary>
        None,
        Fire,
        Water,
        Grass,
        Electric,
        Dark,
        Light,
        Darkness = Dark, // the templates' name (CommonUtility) for the attribute GalleryHelper and FightOperations read as Dark
    }
}
