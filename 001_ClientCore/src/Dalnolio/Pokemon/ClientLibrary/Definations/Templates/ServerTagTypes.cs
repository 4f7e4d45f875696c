/*
 * Tags for a server; Maintenance and Maintain are separate members.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Definations.Templates
{
    /// <summary>
    /// 服务器标签
    /// </summary>
    public enum ServerTagTypes
    {
        Maintenance,
        Hot,
        Recommend,
        New,
        Maintain,
    }
}
