/*
 * Supplies the settings returned by SDKConfigHelper.GetConfig: a CP ID, an app ID, an empty AppKey
 * and a pay notify address.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    class UCSdkConfig : SdkConfigBase
    {
        public override LoginSdkTypes SdkType => LoginSdkTypes.Uc;
        /// <summary>
        /// This overrides the empty server ID default with "0".
        /// </summary>
        public override string ServerId => "0";
        public override string CpId => "YOUR_UC_CP_ID";
        public override string AppId => "YOUR_UC_APP_ID";
        public override string AppKey => string.Empty;
        public override string PayNotifyUrl => "http://pay.game.example/Api/ucRecharge";
    }
}
