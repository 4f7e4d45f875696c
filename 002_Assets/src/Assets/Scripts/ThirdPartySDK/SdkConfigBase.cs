/*
 * Gives every login SDK config defaults for its optional settings: an empty server ID, server name
 * and client secret, debug mode off, no third-party order ID, no pay secret, the debug log level
 * and portrait orientation.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{ 
    abstract class SdkConfigBase : IThirdPartySDKConfig
    {
        public virtual string ServerId => string.Empty;
        public virtual string ServerName => string.Empty;
        public virtual string ClientSecret => string.Empty;
        public virtual bool IsDebugMode => false;
        public virtual bool NeedThirdPartyOrderId => false;
        public virtual bool NeedPaySecret => false;
        public virtual SdkLogLevel LogLevel => SdkLogLevel.LogDebug;
        public virtual SdkOrientation Orientation => SdkOrientation.Portrait;

        /// <summary>
        /// Each subclass must supply these five values itself.
        /// </summary>
        public abstract string CpId { get; }
        public abstract string AppId { get; }
        public abstract string AppKey { get; }
        public abstract string PayNotifyUrl { get; }
        public abstract LoginSdkTypes SdkType { get; }
    }
}
