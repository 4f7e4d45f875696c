/*
 * Supplies fixed settings for one login SDK type: an empty CpId, an app ID, a key, a client secret
 * and a pay notify address, with the remaining members at their defaults.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class OPPOSdkConfig : SdkConfigBase
    {
        public override LoginSdkTypes SdkType => LoginSdkTypes.Oppo;
        public override string CpId => string.Empty;
        public override string AppId => "YOUR_OPPO_APP_ID";
        public override string AppKey => "YOUR_OPPO_APP_KEY";
        public override string ClientSecret => "YOUR_OPPO_CLIENT_SECRET";
        public override string PayNotifyUrl => "http://pay.game.example/Api/oppoRecharge";
    }
}
