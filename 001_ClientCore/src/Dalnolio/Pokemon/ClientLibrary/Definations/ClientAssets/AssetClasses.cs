/*
 * Categories of client asset; UI is the only member.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets
{
    /// <summary>
    /// 资源分类
    /// </summary>
    public enum AssetClasses
    {
        UI,
    }
}
