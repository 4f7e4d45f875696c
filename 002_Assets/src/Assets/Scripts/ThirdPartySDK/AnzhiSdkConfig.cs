/*
 * Supplies fixed settings for one login SDK type: empty CpId and AppId, a key, a client secret and
 * a pay notify address, with other members left at the SdkConfigBase defaults.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class AnzhiSdkConfig : SdkConfigBase
    {
        public override string CpId => string.Empty;
        public override string AppId => string.Empty;
        public override string AppKey => "YOUR_ANZHI_APP_KEY";
        public override string ClientSecret => "YOUR_ANZHI_CLIENT_SECRET";
        public override string PayNotifyUrl => "http://pay.game.example/Api/anzhiRecharge";
        public override LoginSdkTypes SdkType => LoginSdkTypes.Anzhi;
    }
}
