/*
 * Supplies fixed settings for one login SDK type, with an empty CpId, AppId and PayNotifyUrl and
 * only a key set.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class JinliSdkConfig : SdkConfigBase
    {
        public override string CpId => string.Empty;
        public override string AppId => string.Empty;
        public override string AppKey => "YOUR_JINLI_APP_KEY";
        public override string PayNotifyUrl => string.Empty;
        /// <summary>
        /// This SDK asks for a third-party order ID, where the base default is false.
        /// </summary>
        public override bool NeedThirdPartyOrderId => true;
        public override LoginSdkTypes SdkType => LoginSdkTypes.Jinli;
    }
}
