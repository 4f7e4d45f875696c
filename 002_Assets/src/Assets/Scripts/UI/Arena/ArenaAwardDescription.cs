/*
 * Fills one row of the arena rank-reward page from an ArenaDailyTemplate: the rank band, then the
 * daily diamond and honor rewards.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.Arena
{
    /// <summary>
    /// 排名奖页的一行：名次段和每日奖励
    /// </summary>
    internal class ArenaAwardDescription : ExtendedMonoBehaviour
    {
        public UILabel lblRank;
        public UILabel lblDiamondCount;
        public UILabel lblHonorCount;

        public void UpdateData(ArenaDailyTemplate template)
        {
            // A band whose lower and upper limits are equal shows as a single rank, e.g. 1 and 1
            // gives "第1名", while 4 and 10 gives "第4-10名".
            lblRank.text = template.ArenaRankLowerLimit == template.ArenaRankUpperLimit
                ? string.Format(_("第{0}名"), template.ArenaRankLowerLimit)
                : string.Format(_("第{0}-{1}名"), template.ArenaRankLowerLimit, template.ArenaRankUpperLimit);
            lblDiamondCount.text = template.RealMoney.ToString();
            lblHonorCount.text = template.Honor.ToString();
        }
    }
}
