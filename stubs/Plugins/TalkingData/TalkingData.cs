// Stand-in for the TalkingData game analytics SDK (TalkingDataGA, TDGAAccount, TDGAItem, TDGAVirtualCurrency): nothing is sent anywhere, each call is one debug log line.
using System.Globalization;
using UnityEngine;

public enum AccountType
{
    ANONYMOUS = 0,
    REGISTERED = 1
}

public static class TalkingDataGA
{
    /// <summary>
    /// Unlike the real TalkingData SDK, which starts an analytics session with this app id and
    /// channel, this stub only logs the call, and OnEnd only logs too.
    /// </summary>
    public static void OnStart(string appID, string channelId)
    {
        Record("OnStart", appID, channelId);
    }

    public static void OnEnd()
    {
        Record("OnEnd");
    }

    internal static void Record(string call, params object[] args)
    {
        var parts = new string[args.Length];
        for (var i = 0; i < args.Length; i++)
            parts[i] = System.Convert.ToString(args[i], CultureInfo.InvariantCulture);
        Debug.Log("[TalkingData] " + call + "(" + string.Join(", ", parts) + ")");
    }
}

/// <summary>The player's account as the analytics know it.</summary>
public class TDGAAccount
{
    private readonly string _accountId;

    private TDGAAccount(string accountId)
    {
        _accountId = accountId;
    }

    public static TDGAAccount SetAccount(string accountId)
    {
        TalkingDataGA.Record("TDGAAccount.SetAccount", accountId);
        return new TDGAAccount(accountId);
    }

    public void SetAccountName(string accountName)
    {
        TalkingDataGA.Record("TDGAAccount(" + _accountId + ").SetAccountName", accountName);
    }

    public void SetAccountType(AccountType type)
    {
        TalkingDataGA.Record("TDGAAccount(" + _accountId + ").SetAccountType", type);
    }

    public void SetLevel(int level)
    {
        TalkingDataGA.Record("TDGAAccount(" + _accountId + ").SetLevel", level);
    }

    public void SetGameServer(string gameServer)
    {
        TalkingDataGA.Record("TDGAAccount(" + _accountId + ").SetGameServer", gameServer);
    }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        TalkingDataGA.Record("TDGAItem.OnPurchase", item, itemNumber, priceInVirtualCurrency);
    }

    public static void OnUse(string item, int itemNumber)
    {
        TalkingDataGA.Record("TDGAItem.OnUse", item, itemNumber);
    }
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType,
        double virtualCurrencyAmount, string paymentType)
    {
        TalkingDataGA.Record("TDGAVirtualCurrency.OnChargeRequest", orderId, iapId, currencyAmount, currencyType,
            virtualCurrencyAmount, paymentType);
    }
}
