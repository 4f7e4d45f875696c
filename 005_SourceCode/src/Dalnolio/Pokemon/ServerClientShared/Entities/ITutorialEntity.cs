namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 提醒接口
    /// </summary>
    public interface ITutorialEntity : IEntity
    {
        /// <summary>
        /// 根据位数更新提醒
        /// </summary>
        void SetFlag(int bit, bool flag = true);

        /// <summary>
        /// 是否有对应教程提醒
        /// </summary>
        bool HasFlag(int bit);
    }
}
