/*
 * Login channels as bytes, with None as 0 for no channel; each later name takes the next number.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Definations
{
    /// <summary>
    /// 登录渠道
    /// </summary>
    public enum LoginSdkTypes : byte
    {
        None,
        FuYao,
        Muzhi,
        Oppo,
        Vivo,
        Huawei,
        Jinli,
        _37,
        Baidu,
        Xiaomi,
        Pps,
        Qihu360,
        Lenovo,
        Anzhi,
        Youku,
        Uc,
        Downjoy,
    }
}
