/*
 * Lists the four tabs of the arena screen: challenge, exchange shop, battle record and ranking.
 */
namespace Assets.Scripts.UI.Arena
{
    /// <summary>
    /// 竞技场界面的页签
    /// </summary>
    internal enum ArenaTabsState
    {
        Challenge,
        Exchange,
        Record,
        Rank
    }
}
