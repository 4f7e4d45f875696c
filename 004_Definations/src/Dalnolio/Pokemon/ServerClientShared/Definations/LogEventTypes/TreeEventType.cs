namespace Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes
{
    /// <summary>
    /// 记录树上发生的事件
    /// </summary>
   public enum TreeEventType
    {
        /// <summary>
        /// 摘取一次浆果
        /// </summary>
        GatherBerry = 0,
    }
}
