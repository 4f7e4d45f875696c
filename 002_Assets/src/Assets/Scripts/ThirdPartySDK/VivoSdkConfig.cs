/*
 * Supplies fixed settings for one login SDK type: a CP ID, an app ID, an empty AppKey and a pay
 * notify address.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class VivoSdkConfig : SdkConfigBase
    {
        public override string CpId => "YOUR_VIVO_CP_ID";
        public override string AppId => "YOUR_VIVO_APP_ID";
        public override string AppKey => string.Empty;
        /// <summary>
        /// Both flags are true here, while the base defaults are false.
        /// </summary>
        public override bool NeedThirdPartyOrderId => true;
        public override bool NeedPaySecret => true;
        public override string PayNotifyUrl => "http://pay.game.example/Api/vivoRecharge";
        public override LoginSdkTypes SdkType => LoginSdkTypes.Vivo;
    }
}
