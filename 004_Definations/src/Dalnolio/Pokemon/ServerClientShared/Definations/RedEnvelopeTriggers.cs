/*
 * Lists the events that can set off a red envelope, each with an explicit value, so moving lines
 * keeps the numbers. Values run without gaps from Self at 0 to ChargeGoldCardTg at 38, and the
 * last five names only reuse existing values.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    [DoNotRenameMember]
    public enum RedEnvelopeTriggers
    {
        /// <summary>
        /// 自己给
        /// </summary>
        Self = 0,
        /// <summary>
        /// 随机分配
        /// </summary>
        Random = 1,
        /// <summary>
        /// 定时
        /// </summary>
        Timer = 2,
        /// <summary>
        /// 获得6星宠物
        /// </summary>
        Got6StarPokemon = 3,
        /// <summary>
        /// 充值30
        /// </summary>
        Recharge30 = 4,
        /// <summary>
        /// 充值68
        /// </summary>
        Recharge68 = 5,
        /// <summary>
        /// 充值10
        /// </summary>
        Recharge10 = 6,
        /// <summary>
        /// 充值50
        /// </summary>
        Recharge50 = 7,
        /// <summary>
        /// 充值100
        /// </summary>
        Recharge100 = 8,
        /// <summary>
        /// 充值300
        /// </summary>
        Recharge300 = 9,
        /// <summary>
        /// 充值500
        /// </summary>
        Recharge500 = 10,
        /// <summary>
        /// 充值1000
        /// </summary>
        Recharge1000 = 11,
        /// <summary>
        /// 充值2000
        /// </summary>
        Recharge2000 = 12,


        /// <summary>
        /// The guild recharge members 13 to 21 repeat the amounts of 4 to 12 in the same order, so
        /// RechargeGuild30 minus Recharge30 is 9, as with every other pair.
        /// </summary>
        RechargeGuild30 = 13,
        RechargeGuild68 = 14,
        RechargeGuild10 = 15,
        RechargeGuild50 = 16,
        RechargeGuild100 = 17,
        RechargeGuild300 = 18,
        RechargeGuild500 = 19,
        RechargeGuild1000 = 20,
        RechargeGuild2000 = 21,
        FirstGiftForNewbie = 22,
        CostPerHourEqualOrMoreThan2500 = 23,
        Buy5000Diamond = 24,
        Charge128 = 25,
        Charge256 = 26,
        Charge328 = 27,
        Charge648 = 28,
        ChargeHappyCard = 29,
        ChargeGoldCard = 30,
        ChargeGrouthFund = 31,
        Charge128Tg = 32,
        Charge256Tg = 33,
        Charge328Tg = 34,
        Charge648Tg = 35,
        ChargeHappyCardTg = 36,
        ChargeHappyCardPurTg = 37,
        ChargeGoldCardTg = 38,
        /// <summary>
        /// These aliases share values, GetSrPokemon with Got6StarPokemon at 3 and Charge30Tg with
        /// RechargeGuild30 at 13, so a switch cannot list both names of a pair as cases.
        /// </summary>
        GetSrPokemon = Got6StarPokemon,
        Charge30 = Recharge30,
        Charge68 = Recharge68,
        Charge30Tg = RechargeGuild30,
        Charge68Tg = RechargeGuild68,
    }
}
