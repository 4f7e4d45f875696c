/*
 * Receives JSON callbacks from the SDK plugin through OnSdkCallback, reads callbackType, code and
 * data, and routes each type to its own handler. Login results go to the login UI with the user ID
 * and access token taken from SdkProvider. A successful init starts Boot, a successful exit quits
 * the app, and a successful user switch restarts it. Pay results raise charge events through
 * LogicEventHolder, and logout results are only logged.
 */
using Assets.Scripts.UI.Login;
using SimpleJSON;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts.ThirdPartySDK
{
    public class Callbacks : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Calls from plugin. Do not change the signature!
        /// </summary>
        public void OnSdkCallback(string jsonString)
        {
            Debug.Log("Callback: " + jsonString);
            var node = JSON.Parse(jsonString);
            var callbackType = node["callbackType"].Value;
            // The integer code is cast straight to the enum, so a value outside its members still
            // casts and then matches no handler case. In OnLoginResult such a code gives false for
            // both success and canceled, with an empty user ID and token.
            var code = (ThirdPartySdkCallbackResult)node["code"].AsInt;
            var data = node["data"];

            // A callbackType that matches none of the constants is ignored after the log line
            // above.
            switch (callbackType)
            {
                case SDKConfigHelper.CallbackInitSDK:
                    OnInitResult(code, data.Value);
                    break;
                case SDKConfigHelper.CallbackLogin:
                    OnLoginResult(code, data.Value);
                    break;
                case SDKConfigHelper.CallbackLogout:
                    OnLogout(code, data.Value);
                    break;
                case SDKConfigHelper.CallbackPay:
                    // Only pay callbacks read fields out of data; the other types pass on its
                    // plain string value.
                    var amount = data["amount"].AsFloat;
                    var orderId = data["orderId"].Value;
                    OnPayCallback(code, orderId, amount);
                    break;
                case SDKConfigHelper.CallbackExitSDK:
                    OnExitSDK(code, data.Value);
                    break;
                case SDKConfigHelper.CallbackSwitchUser:
                    OnSwitcheUser(code, data.Value);
                    break;
            }
        }

        private void OnLoginResult(ThirdPartySdkCallbackResult code, string msg)
        {
            DebugLog.LogDebug("Login result: {0}", msg);
            string userId = string.Empty;
            string token = string.Empty;
            // Only Success fetches credentials; Failed and Canceled leave both strings empty.
            switch (code)
            {
                case ThirdPartySdkCallbackResult.Success:
                    userId = SingletonBase<SdkProvider>.Instance.GetUserId();
                    token = SingletonBase<SdkProvider>.Instance.GetAccessToken();
                    break;
                case ThirdPartySdkCallbackResult.Failed:
                    break;
                case ThirdPartySdkCallbackResult.Canceled:
                    break;
            }

            // If no login screen instance exists, the result is dropped and is not kept for later.
            if (UILogin.Instance != null)
            {
                UILogin.Instance.SdkLoginCallback(code == ThirdPartySdkCallbackResult.Success,
                    code == ThirdPartySdkCallbackResult.Canceled, userId, token);
            }
        }

        private void OnSwitcheUser(ThirdPartySdkCallbackResult code, string msg)
        {
            DebugLog.LogDebug("SwitcheUser result: {0}", msg);
            if (code == ThirdPartySdkCallbackResult.Success)
            {
                // Only a successful switch restarts the app; other codes are logged and ignored.
                SingletonBase<SdkProvider>.Instance.RestartApp(2000);
            }
        }

        private void OnLogout(ThirdPartySdkCallbackResult code, string msg)
        {
            DebugLog.LogDebug("Logout result: {0}", msg);
            if (code == ThirdPartySdkCallbackResult.Success)
            {
                // do nothing
            }
        }

        private void OnPayCallback(ThirdPartySdkCallbackResult code, string orderId, float amount)
        {
            DebugLog.LogDebug("PayCallback result: {0}:{1}-{2}", code, orderId, amount);
            // Canceled raises no events, Failed raises the charge result with false, and Success
            // raises it with true and then OnRechargeSucceed with the order ID, in that order. The
            // amount is used only in the log line above.
            if (code == ThirdPartySdkCallbackResult.Canceled)
            {
                return;
            }
            LogicEventHolder.OnGotSdkChargeResult(code == ThirdPartySdkCallbackResult.Success);
            if (code == ThirdPartySdkCallbackResult.Success)
            {
                LogicEventHolder.OnRechargeSucceed(orderId);
            }
        }

        private void OnExitSDK(ThirdPartySdkCallbackResult code, string msg)
        {
            DebugLog.LogDebug("ExitSDK result: {0}", msg);
            if (code == ThirdPartySdkCallbackResult.Success)
            {
                Application.Quit();
            }
        }

        private void OnInitResult(ThirdPartySdkCallbackResult code, string msg)
        {
            DebugLog.LogDebug("InitSDK result: {0}", msg);
            if (code == ThirdPartySdkCallbackResult.Success)
            {
                // Game initialisation waits on this: a failed init is only logged, and
                // Boot.Instance.Init is not called.
                Boot.Instance.Init();
            }
        }
    }
}
