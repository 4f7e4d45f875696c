/*
 * Genders numbered from zero: Male 0, Female 1.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 性别
    /// </summary>
    public enum GenderTypes
    {
        Male,
        Female,
    }
}
