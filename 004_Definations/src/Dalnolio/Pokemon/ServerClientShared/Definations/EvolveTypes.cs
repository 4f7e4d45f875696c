/*
 * Four evolution kinds, numbered from zero in declaration order.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 进化类型
    /// </summary>
    public enum EvolveTypes
    {
        Normal,
        PlusEvolve,
        Native,
        Simulate,
    }
}
