using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Assets.Scripts.ThirdPartySDK
{
    /// <summary>
    /// What a channel SDK is set up with.
    /// </summary>
    public interface IThirdPartySDKConfig
    {
        string ServerId { get; }
        string ServerName { get; }
        string ClientSecret { get; }
        bool IsDebugMode { get; }
        bool NeedThirdPartyOrderId { get; }
        bool NeedPaySecret { get; }
        SdkLogLevel LogLevel { get; }
        SdkOrientation Orientation { get; }
        string CpId { get; }
        string AppId { get; }
        string AppKey { get; }
        string PayNotifyUrl { get; }
        LoginSdkTypes SdkType { get; }
    }

    public enum SdkOrientation
    {
        /// <summary>
        /// Value 0, so an unset orientation is Portrait.
        /// </summary>
        Portrait,
    }

    public enum SdkLogLevel
    {
        LogDebug,
    }

    /// <summary>
    /// The player's progress reported to the SDK.
    /// </summary>
    public enum GameProcessStages
    {
        CreateRole,
        Enter,
    }

    /// <summary>
    /// The result code of an SDK callback.
    /// </summary>
    public enum ThirdPartySdkCallbackResult
    {
        /// <summary>
        /// Callbacks casts the plugin's numeric code to this enum, so 0, 1 and 2 must keep this
        /// order.
        /// </summary>
        Success,
        Failed,
        Canceled,
    }
}
