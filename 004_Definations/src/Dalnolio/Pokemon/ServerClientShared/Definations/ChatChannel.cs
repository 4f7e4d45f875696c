/*
 * Chat channels as bytes; Battlegroup and Announcement are aliases that share the values of Guild
 * and Annoucement.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 聊天频道
    /// </summary>
    public enum ChatChannel : byte
    {
        Private,
        Guild,
        Server,
        World,
        Annoucement,
        Special,
        StandardChannel,
        Battlegroup = Guild,
        Announcement = Annoucement,
    }
}
