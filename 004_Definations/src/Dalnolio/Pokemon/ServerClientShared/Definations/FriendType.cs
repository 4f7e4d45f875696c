namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 搜索好友结果: what the player found is to the searcher.
    /// </summary>
    public enum FriendType : byte
    {
        /// <summary>
        /// DoNothing is 0 and so the default value.
        /// </summary>
        DoNothing,
        MyFriend,
        MyAppliedFriend,
        InMyBlacklist,
    }
}
