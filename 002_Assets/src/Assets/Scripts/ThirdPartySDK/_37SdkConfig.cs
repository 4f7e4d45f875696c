/*
 * Supplies fixed settings for one login SDK type: a CP ID, an app ID, a key and a pay notify
 * address, with the remaining members at their defaults.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class _37SdkConfig : SdkConfigBase
    {
        public override string CpId => "YOUR_37_CP_ID";
        public override string AppId => "YOUR_37_APP_ID";
        public override string AppKey => "YOUR_37_APP_KEY";
        public override string PayNotifyUrl => "http://pay.game.example/Api/com37Recharge";
        public override LoginSdkTypes SdkType => LoginSdkTypes._37;
    }
}
