/*
 * Supplies fixed settings for one login SDK type: an empty CpId, an app ID, a key and a pay notify
 * address; the client secret keeps its empty default.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class BaiduSdkConfig : SdkConfigBase
    {
        public override LoginSdkTypes SdkType => LoginSdkTypes.Baidu;
        public override string CpId => string.Empty;
        public override string AppId => "YOUR_BAIDU_APP_ID";
        public override string AppKey => "YOUR_BAIDU_APP_KEY";
        public override string PayNotifyUrl => "http://pay.game.example/Api/baiduRecharge";
    }
}
