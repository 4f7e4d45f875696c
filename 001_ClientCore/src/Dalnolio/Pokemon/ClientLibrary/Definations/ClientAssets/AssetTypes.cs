/*
 * Kinds of client asset; Prefab is the only member.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets
{
    /// <summary>
    /// 资源类型
    /// </summary>
    public enum AssetTypes
    {
        Prefab,
    }
}
