// Stand-in for the TapDB analytics SDK: it records every event it is given (and logs it); nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Charge events as the purchase code reports them, in call order, e.g. "onChargeSuccess()".
/// </summary>
public static class TapDB
{
    public static readonly List<string> Events = new List<string>();

    public static void onChargeRequest(string orderId, string product, int amount, string currencyType, int virtualCurrencyAmount, string payment)
    {
        Record("onChargeRequest", orderId, product, amount, currencyType, virtualCurrencyAmount, payment);
    }

    public static void onChargeSuccess(string orderId)
    {
        Record("onChargeSuccess", orderId);
    }

    public static void onChargeOnlySuccess(string orderId, string product, int amount, string currencyType, int virtualCurrencyAmount, string payment)
    {
        Record("onChargeOnlySuccess", orderId, product, amount, currencyType, virtualCurrencyAmount, payment);
    }

    private static void Record(string name, params object[] args)
    {
        string text = name + "(" + string.Join(", ", args) + ")";
        Events.Add(text);
        Debug.Log("TapDB: " + text);
    }
}
