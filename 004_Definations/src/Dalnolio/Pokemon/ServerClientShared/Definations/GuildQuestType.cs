/*
 * Guild quest kinds: check-in 0, donation 1.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 公会任务类型
    /// </summary>
    public enum GuildQuestType
    {
        CheckIn,
        Donation,
    }
}
