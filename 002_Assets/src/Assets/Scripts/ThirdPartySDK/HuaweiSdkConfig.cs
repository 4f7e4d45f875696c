/*
 * Supplies fixed settings for one login SDK type and turns on NeedPaySecret.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class HuaweiSdkConfig : SdkConfigBase
    {
        public override LoginSdkTypes SdkType => LoginSdkTypes.Huawei;
        public override string CpId => "YOUR_HUAWEI_CP_ID";
        public override string AppId => "YOUR_HUAWEI_APP_ID";
        public override string ClientSecret => "YOUR_HUAWEI_PRIVATE_KEY";
        public override bool NeedPaySecret => true;
        /// <summary>
        /// ClientSecret and AppKey return the same string here.
        /// </summary>
        public override string AppKey => "YOUR_HUAWEI_PRIVATE_KEY";
        public override string PayNotifyUrl => "http://pay.game.example/Api/huaweiRecharge";
    }
}
