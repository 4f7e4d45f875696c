/*
 * Activity kinds stored as bytes: login pokemon gift 0, countdown gift 1.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 活动类型
    /// </summary>
    public enum ActivityType : byte
    {
        LoginPokemonGift,
        CountdownGift,
    }
}
