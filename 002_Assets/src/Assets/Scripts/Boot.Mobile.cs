/*
 * Forwards game lifecycle, account, server, level, item and charge events to the TalkingDataGA
 * analytics calls. Most methods return at once unless PlatformFunctions reports a real mobile
 * device, so nothing is sent when that check fails. OnUserLogin must run before OnEnterServer or
 * OnLevelChanged, because it stores the account that those two update through the shared
 * _currentAccount field; without it they log a warning and do nothing.
 */
using System;
using Assets.Scripts.Platform;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Assets.Scripts
{
    /// <summary>
    /// Hanles TalkingData SDK event notifications
    /// </summary>
    internal static class TalkingDataHandler
    {
        /// <summary>
        /// Set by OnUserLogin and read by OnEnterServer and OnLevelChanged. It stays null until the
        /// first login on a real device, and each later login replaces it.
        /// </summary>
        private static TDGAAccount _currentAccount;

        /// <summary>
        /// Call this when game is initialized.
        /// Should be invoked soon after the game started.
        /// </summary>
        public static void OnGameStart()
        {
            if (!SingletonBase<PlatformFunctions>.Instance.RunningOnRealMobileDevicePlatform)
            {
                return;
            }

            // Both IDs are read from PlatformFunctions at call time.
            TalkingDataGA.OnStart(SingletonBase<PlatformFunctions>.Instance.TalkingDataAppId,
                SingletonBase<PlatformFunctions>.Instance.TalkingDataChannelId);
        }

        /// <summary>
        /// Call this when game is quitted.
        /// </summary>
        public static void OnGameEnd()
        {
            if (!SingletonBase<PlatformFunctions>.Instance.RunningOnRealMobileDevicePlatform)
            {
                return;
            }

            TalkingDataGA.OnEnd();
        }

        /// <summary>
        /// Call this when user gets logged in.
        /// User info should be passed.
        /// </summary>
        public static void OnUserLogin(Guid userId, string userName, bool isGuest)
        {
            if (!SingletonBase<PlatformFunctions>.Instance.RunningOnRealMobileDevicePlatform)
            {
                return;
            }

            // The account is keyed by the Guid's default string form, 32 hex digits with hyphens.
            // Guests are marked ANONYMOUS and their userName is not sent; other users get their
            // name and REGISTERED.
            _currentAccount = TDGAAccount.SetAccount(userId.ToString());
            if (isGuest)
            {
                _currentAccount.SetAccountType(AccountType.ANONYMOUS);
            }
            else
            {
                _currentAccount.SetAccountName(userName);
                _currentAccount.SetAccountType(AccountType.REGISTERED);
            }
        }

        /// <summary>
        /// Call this when user entered a game server.
        /// </summary>
        public static void OnEnterServer(int serverId)
        {
            if (!SingletonBase<PlatformFunctions>.Instance.RunningOnRealMobileDevicePlatform)
            {
                return;
            }

            if (_currentAccount == null)
            {
                DebugLog.LogWarning("[WARN] TDGAAcount not initialized.");
                return;
            }
            _currentAccount.SetGameServer(serverId.ToString());
        }

        /// <summary>
        /// Call this when user level changes.
        /// </summary>
        public static void OnLevelChanged(int level)
        {
            if (!SingletonBase<PlatformFunctions>.Instance.RunningOnRealMobileDevicePlatform)
            {
                return;
            }

            if (_currentAccount == null)
            {
                DebugLog.LogWarning("[WARN] TDGAAcount not initialized.");
                return;
            }
            _currentAccount.SetLevel(level);
        }

        /// <summary>
        /// Cosume cash
        /// </summary>
        public static void OnRealMoneyConsumed(int delta, string reason, int count)
        {
            if (!SingletonBase<PlatformFunctions>.Instance.RunningOnRealMobileDevicePlatform)
            {
                return;
            }

            // Math.Abs makes the reported amount non-negative, so a delta of -30 or 30 both report
            // 30. The reason and count values are passed ahead of it.
            TDGAItem.OnPurchase(reason, count, Math.Abs(delta));
        }

        public static void OnRealMoneyItemConsumed(string reason, int count)
        {
            if (!SingletonBase<PlatformFunctions>.Instance.RunningOnRealMobileDevicePlatform)
            {
                return;
            }

            // Reports the use of count items under reason; unlike OnRealMoneyConsumed, no amount
            // is sent.
            TDGAItem.OnUse(reason, count);
        }

        public static void OnChargeRequest(Dalnolio.Pokemon.ClientLibrary.Core.Definations.PayParams param)
        {
            // Amount is divided by 100 as a double, so 650 is reported as 6.5. The currency is
            // always labelled CNY, and the recharge platform code comes from PlatformFunctions.
            TDGAVirtualCurrency.OnChargeRequest(param.OrderId, param.ProductId, param.Amount/100d, "CNY", param.ProductCount, SingletonBase<PlatformFunctions>.Instance.GetRechargePlatformCode());
        }

        public static void OnChargeSuccess(string orderId)
        {
        }

    }
}
