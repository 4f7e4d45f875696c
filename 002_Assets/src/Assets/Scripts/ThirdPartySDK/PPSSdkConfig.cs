/*
 * Supplies fixed settings for one login SDK type: a CP ID, an app ID, an empty AppKey and a pay
 * notify address, with the remaining members at their defaults.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class PPSSdkConfig : SdkConfigBase
    {
        public override string CpId => "YOUR_PPS_CP_ID";
        public override string AppId => "YOUR_PPS_APP_ID";
        public override string AppKey => string.Empty;
        public override string PayNotifyUrl => "http://pay.game.example/Api/ppsRecharge";
        public override LoginSdkTypes SdkType => LoginSdkTypes.Pps;
    }
}
