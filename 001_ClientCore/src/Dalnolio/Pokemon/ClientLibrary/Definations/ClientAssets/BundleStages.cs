/*
 * Stages of asset bundle loading; Template is the only member.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Definations.ClientAssets
{
    /// <summary>
    /// 资源包加载阶段
    /// </summary>
    public enum BundleStages
    {
        Template,
    }
}
