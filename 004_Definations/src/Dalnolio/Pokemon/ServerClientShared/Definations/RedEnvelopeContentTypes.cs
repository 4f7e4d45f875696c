/*
 * Two content kinds, 0 and 1; the later names are aliases, so Money equals RealMoney and both
 * dumpling names equal Ricedumpling.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    [DoNotRenameMember]
    public enum RedEnvelopeContentTypes
    {
        /// <summary>
        /// 实际货币
        /// </summary>
        RealMoney = 0,
        /// <summary>
        /// 礼金
        /// </summary>
        Ricedumpling = 1,

        Money = RealMoney,
        ItemForDragonBoat = Ricedumpling,
        RiceDumplings = Ricedumpling,
    }
}
