namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 宠物属性
    /// </summary>
    public enum PokemonAttributes
    {
        None,
        Fire,
        Water,
        Grass,
        Electric,
        Dark,
        Light,
        Darkness,
    }
}
