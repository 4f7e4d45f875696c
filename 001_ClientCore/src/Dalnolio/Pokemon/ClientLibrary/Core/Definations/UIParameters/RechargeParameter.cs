/*
 * Holds a single flag that tells the recharge screen whether to show VIP information.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    public class RechargeParameter : IUIParameter
    {
        private bool _viewVipInfo;

        public bool ViewVipInfo
        {
            get { return _viewVipInfo; }
            set { _viewVipInfo = value; }
        }
    }
}
