namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 公会成员职位变更: made vice president or back to member.
    /// </summary>
    public enum ChangeTitleOfGuildMember : byte
    {
        /// <summary>
        /// Byte-backed; Promote is 0, the default value.
        /// </summary>
        Promote,
        Demote,
    }
}
