/*
 * Fills one recharge offer cell from a RechargeTemplate, showing one of three layouts: a fixed
 * diamond pack, a month card, or a month card with egg. Each layout has its own GameObject, and
 * each private filler activates its own and hides the other two. UpdateItem picks the layout from
 * the template's Kind and passes the matching template fields to that filler; any other Kind
 * leaves the cell as it was. UpdateItemDaysInfo rewrites only the remaining-days label of a month
 * layout, so it can run after UpdateItem without redrawing the rest. Prices arrive in hundredths
 * and are shown as whole units or with two decimals.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using UnityEngine;

namespace Assets.Scripts.UI.RechargeVip
{
    /// <summary>
    /// Every public field is an inspector reference, and the three groups match the three layouts;
    /// each filler writes every label of its own group and none of the others.
    /// </summary>
    class UIRechargeItem : ExtendedMonoBehaviour
    {
        #region Fix

        public GameObject FixGameObject;
        public UILabel FixCostUILabel;
        public UILabel FixDiamondUILabel;
        public UILabel FixGiftUILabel;
        public UILabel FixTip1UILabel;
        public UILabel FixTip2UILabel;
        public UILabel FixTip3UILabel;
        public UILabel FixTip4UILabel;
        public UILabel FixTip5UILabel;
        public UISprite FixTagUISprite;

        #endregion

        #region Month

        public GameObject MonthGameObject;
        public UILabel MonthCostUILabel;
        public UILabel MonthDayUILabel;
        public UILabel MonthDiamond1UILabel;
        public UILabel MonthDiamond2UILabel;
        public UILabel MonthDayLeftUILabel;

        public UILabel MonthTip1UILabel;
        public UILabel MonthTip2UILabel;
        public UILabel MonthTip3UILabel;
        public UILabel MonthTip4UILabel;
        public UILabel MonthTip5UILabel;
        public UILabel MonthTip6UILabel;
        #endregion

        #region MonthExt

        public GameObject MonthExtGameObject;
        public UILabel MonthExtCostUILabel;
        public UILabel MonthExtDayUILabel;
        public UILabel MonthExtDiamond1UILabel;
        public UILabel MonthExtDiamond2UILabel;
        public UILabel MonthExtDayLeftUILabel;

        public UILabel MonthExtTip1UILabel;
        public UILabel MonthExtTip2UILabel;
        public UILabel MonthExtTip3UILabel;
        public UILabel MonthExtTip4UILabel;
        public UILabel MonthExtTip5UILabel;
        public UILabel MonthExtTip6UILabel;
        public UILabel MonthExtTip7UILabel;
        #endregion

        #region 更新接口

        /// <summary>
        /// firstBuy is read only by the fixed layout and dayLeft only by the month layouts. The
        /// month layouts receive Amount as the price, DailyRealMoneyGiftDays as the day count,
        /// BaseRealMoneyCount as diamond1 and DailyRealMoneyGiftCount as diamond2.
        /// </summary>
        public void UpdateItem(RechargeTemplate rt, uint dayLeft, bool firstBuy)
        {
            switch (rt.Kind)
            {
                case Dalnolio.Pokemon.ServerClientShared.Definations.OrderType.FixCost:
                    UpdateFixItem(rt.Amount, rt.BaseRealMoneyCount, rt.FirstTimeRealMoneyGift, rt.NormalRealMoneyGift, firstBuy);
                    break;
                case Dalnolio.Pokemon.ServerClientShared.Definations.OrderType.MonthCost:
                    UpdateMonthItem(rt.Amount, rt.DailyRealMoneyGiftDays, rt.BaseRealMoneyCount, rt.DailyRealMoneyGiftCount, dayLeft);
                    break;
                case Dalnolio.Pokemon.ServerClientShared.Definations.OrderType.MonthCostWithEgg:
                    UpdateMonthExtItem(rt.Amount, rt.DailyRealMoneyGiftDays, rt.BaseRealMoneyCount, rt.DailyRealMoneyGiftCount,
                        rt.ExtraExpRate, dayLeft);
                    break;
            }
        }

        public void UpdateItemDaysInfo(RechargeTemplate rt, uint dayLeft)
        {
            switch (rt.Kind)
            {
                case Dalnolio.Pokemon.ServerClientShared.Definations.OrderType.MonthCost:
                    // A dayLeft of zero clears the label instead of showing zero days; this is the
                    // same text the month fillers write, so both paths stay in step.
                    MonthDayLeftUILabel.text = dayLeft > 0 ? string.Format(_("生效中\n{0}天"), dayLeft) : string.Empty;
                    break;
                case Dalnolio.Pokemon.ServerClientShared.Definations.OrderType.MonthCostWithEgg:
                    MonthExtDayLeftUILabel.text = dayLeft > 0 ? string.Format(_("生效中\n{0}天"), dayLeft) : string.Empty;
                    break;
            }
        }
        #endregion

        #region 更新实现

        void UpdateFixItem(uint money, uint diamond, uint firstGift, uint normalGift, bool firstBuy)
        {
            FixGameObject.SetActive(true);
            MonthGameObject.SetActive(false);
            MonthExtGameObject.SetActive(false);

            // money is in hundredths: 600 passes the modulo test and gives "6" by integer
            // division, while 650 fails it and gives "6.50" by float division with two decimals.
            FixCostUILabel.text = money % 100 == 0 ? (string.Empty + (money / 100)) : (string.Empty + (((float)money) / 100).ToString("0.00"));
            FixDiamondUILabel.text = diamond.ToString();

            // A first purchase uses the first-time gift and later purchases the normal gift. The
            // tag sprite is shown when gift + diamond >= diamond * 2, that is when the gift is at
            // least the base amount: diamond 60 with gift 60 gives 120 >= 120 and shows it, while
            // gift 30 gives 90 and hides it.
            uint gift = firstBuy ? firstGift : normalGift;
            //如果gift大于零则有赠送额外信息
            if (gift > 0)
            {
                FixGiftUILabel.text = gift.ToString();
                FixTip4UILabel.text = firstBuy ? _("首次充值赠送") : _("额外赠送");
                FixTip5UILabel.text = _("钻石");
            }
            else
            {
                FixGiftUILabel.text = string.Empty;
                FixTip4UILabel.text = string.Empty;
                FixTip5UILabel.text = string.Empty;
            }

            //固定信息
            FixTip1UILabel.text = _("元");
            FixTip2UILabel.text = _("获得");
            FixTip3UILabel.text = _("钻石");

            //翻倍信息 
            FixTagUISprite.enabled = (gift + diamond >= diamond * 2);
        }

        /// <summary>
        /// Uses the same price rule as the fixed layout. day, diamond1 and diamond2 go to their
        /// labels as plain numbers, and the six caption labels are rewritten on every call.
        /// </summary>
        void UpdateMonthItem(uint money, uint day, uint diamond1, uint diamond2, uint dayLeft)
        {
            FixGameObject.SetActive(false);
            MonthGameObject.SetActive(true);
            MonthExtGameObject.SetActive(false);

            MonthCostUILabel.text = money % 100 == 0 ? (string.Empty + (money / 100)) : (string.Empty + (((float)money) / 100).ToString("0.00"));
            MonthDayUILabel.text = day.ToString();
            MonthDiamond1UILabel.text = diamond1.ToString();
            MonthDiamond2UILabel.text = diamond2.ToString();

            MonthTip1UILabel.text = _("元");
            MonthTip2UILabel.text = _("获得月卡");
            MonthTip3UILabel.text = _("天");
            MonthTip4UILabel.text = _("立即获得");
            MonthTip5UILabel.text = _("钻石") + "," + _("每日获得");
            MonthTip6UILabel.text = _("钻石");

            //剩余天数        
            MonthDayLeftUILabel.text = dayLeft > 0 ? string.Format(_("生效中\n{0}天"), dayLeft) : string.Empty;
        }
        /// <summary>
        /// Same as UpdateMonthItem, plus a seventh caption built from exp.
        /// </summary>
        void UpdateMonthExtItem(uint money, uint day, uint diamond1, uint diamond2, float exp, uint dayLeft)
        {
            FixGameObject.SetActive(false);
            MonthGameObject.SetActive(false);
            MonthExtGameObject.SetActive(true);

            MonthExtCostUILabel.text = money%100 == 0
                ? (string.Empty + (money/100))
                : (string.Empty + (((float) money)/100).ToString("0.00"));
            MonthExtDayUILabel.text = day.ToString();
            MonthExtDiamond1UILabel.text = diamond1.ToString();
            MonthExtDiamond2UILabel.text = diamond2.ToString();

            MonthExtTip1UILabel.text = _("元");
            MonthExtTip2UILabel.text = _("获得月卡");
            MonthExtTip3UILabel.text = _("天");
            MonthExtTip4UILabel.text = _("立即获得");
            MonthExtTip5UILabel.text = _("钻石") + "," + _("每日获得");
            MonthExtTip6UILabel.text = _("钻石");

            // exp is a fraction: 0.25 becomes 25. The cast truncates toward zero instead of
            // rounding.
            int expR = (int) (exp*100);
            MonthExtTip7UILabel.text = string.Format(_("战斗经验+{0}%,每日获得一枚精灵蛋"), expR);

            //剩余天数        
            MonthExtDayLeftUILabel.text = dayLeft > 0 ? string.Format(_("生效中\n{0}天"), dayLeft) : string.Empty;
        }
        #endregion
    }
}
