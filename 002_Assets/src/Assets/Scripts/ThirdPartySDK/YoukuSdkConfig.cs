/*
 * Supplies fixed settings for one login SDK type: an empty CpId, an app ID, a key and a pay notify
 * address, with the remaining members at their defaults.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class YoukuSdkConfig : SdkConfigBase
    {
        public override string CpId => string.Empty;
        public override string AppId => "YOUR_YOUKU_APP_ID";
        public override string AppKey => "YOUR_YOUKU_APP_KEY";
        public override string PayNotifyUrl => "http://pay.game.example/Api/youkuRecharge";
        public override LoginSdkTypes SdkType => LoginSdkTypes.Youku;
    }
}
