/*
 * Kinds of resource file: templates, asset bundles and game Lua.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Definations.Templates
{
    /// <summary>
    /// 资源文件类型
    /// </summary>
    public enum FileTypes
    {
        Template,
        AssetBundle,
        GameLua,
    }
}
