/*
 * Supplies fixed settings for one login SDK type, including a CP ID, app ID, key, client secret
 * and pay notify address.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class DownjoySdkConfig : SdkConfigBase
    {
        public override string CpId => "YOUR_DOWNJOY_CP_ID";
        /// <summary>
        /// This overrides the empty server ID default with "1".
        /// </summary>
        public override string ServerId => "1";
        public override string AppId => "YOUR_DOWNJOY_APP_ID";
        public override string AppKey => "YOUR_DOWNJOY_APP_KEY";
        public override string ClientSecret => "YOUR_DOWNJOY_CLIENT_SECRET";
        public override string PayNotifyUrl => "http://pay.game.example/Api/downjoyRecharge";
        public override LoginSdkTypes SdkType => LoginSdkTypes.Downjoy;
    }
}
