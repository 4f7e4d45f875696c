// Stand-in for the channel SDK's Java class com.dalnolio.unity.sdkinterface.UnityThirdPartySdk (reached by SdkProvider through AndroidJavaClass).
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The channel SDK without a device. The engine routes AndroidJavaClass calls on the Java class to these
/// static methods (AndroidJavaStandIn). Like the SDK, it answers through UnitySendMessage: the callback
/// object SdkProvider made ("SdkCallbackObject") gets OnSdkCallback with
/// {"callbackType": ..., "code": ..., "data": ...} at the start of the next frame.
/// Init succeeds; ShowLogin logs in at once (a user id made on this machine once and remembered in the
/// player's data folder, as the SDK remembers its user on the device; a new token per login); Logout forgets
/// the user, so the next login is another account, as a player choosing another one; ShowQuit succeeds. Pay always answers Failed (not paid), unless a test has set
/// PayAnswersPaid.
/// </summary>
[AndroidJavaStandIn("com.dalnolio.unity.sdkinterface.UnityThirdPartySdk")]
public static class UnityThirdPartySdk
{
    private const string CallbackObject = "SdkCallbackObject";
    private const string CallbackMethod = "OnSdkCallback";

    private const string UserIdKey = "ThirdPartySdkUserId";
    private static string _token = string.Empty;
    private static bool _loggedIn;

    /// <summary>For tests only: when true, Pay answers Success (paid) instead of Failed. Nothing else sets it.</summary>
    public static bool PayAnswersPaid { get; set; }

    public static void InitSDK(string cpId, string appId, string appKey, string clientSecret, string serverId,
        string serverName, int orientation, bool isDebugMode, int logLevel, bool unused1, bool unused2)
    {
        Answer("InitSDK", Code.Success, "init success");
    }

    public static void ShowLogin()
    {
        _loggedIn = true;
        _token = Guid.NewGuid().ToString("N");
        Answer("Login", Code.Success, "login success");
    }

    public static string GetUserId()
    {
        return _loggedIn ? UserId() : string.Empty;
    }

    private static string UserId()
    {
        var id = PlayerPrefs.GetString(UserIdKey, string.Empty);
        if (id.Length == 0)
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(UserIdKey, id);
            PlayerPrefs.Save();
        }
        return id;
    }

    public static string GetAccessToken()
    {
        return _loggedIn ? _token : string.Empty;
    }

    public static void Logout()
    {
        _loggedIn = false;
        _token = string.Empty;
        PlayerPrefs.DeleteKey(UserIdKey);
        PlayerPrefs.Save();
        Answer("Logout", Code.Success, "logout success");
    }

    /// <summary>The SDK's quit dialog, confirmed.</summary>
    public static void ShowQuit()
    {
        Answer("ExitSDK", Code.Success, "exit");
    }

    public static void Dispose()
    {
    }

    public static void Pay(int amount, string orderId, string roleId, string roleName, string thirdPartyUid, int roleLevel,
        string notifyUrl, string productId, string productName, int productCount, string serverId, string serverName,
        string guildName, int balance, int vipLevel, string paySecret, float exchangeRate, string customData,
        int waresId, string submitTime)
    {
        var data = new Dictionary<string, object> { { "amount", amount }, { "orderId", orderId ?? string.Empty } };
        Answer("Pay", PayAnswersPaid ? Code.Success : Code.Failed, data);
    }

    public static void SubmitExtendInfo(string appId, string roleId, string roleName, int roleLevel, string serverId,
        string serverName, string guildName, int balance, int vipLevel)
    {
    }

    public static void SubmitGameProcessInfo(int process, string appId, string roleId, string roleName, int roleLevel,
        string serverId, string serverName, string guildName, int balance, int vipLevel)
    {
    }

    private enum Code
    {
        Success,
        Failed,
        Canceled
    }

    private static void Answer(string callbackType, Code code, object data)
    {
        var message = new Dictionary<string, object>
        {
            { "callbackType", callbackType },
            { "code", CodeValue(code) },
            { "data", data }
        };
        Engine.UnitySendMessage(CallbackObject, CallbackMethod, JsonSerializer.Serialize(message));
    }

    /// <summary>
    /// The number the game's ThirdPartySdkCallbackResult gives the code's name (the SDK and the game share
    /// these numbers); 0, 1, 2 for Success, Failed, Canceled when that enum is not loaded.
    /// </summary>
    private static int CodeValue(Code code)
    {
        var codes = FindCodeEnum();
        if (codes != null && Enum.IsDefined(codes, code.ToString()))
            return Convert.ToInt32(Enum.Parse(codes, code.ToString()));
        return (int)code;
    }

    private static Type _codeEnum;

    private static Type FindCodeEnum()
    {
        if (_codeEnum != null) return _codeEnum;
        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types;
            try
            {
                types = asm.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            foreach (var t in types)
            {
                if (t != null && t.IsEnum && t.Name == "ThirdPartySdkCallbackResult")
                    return _codeEnum = t;
            }
        }
        return null;
    }
}
