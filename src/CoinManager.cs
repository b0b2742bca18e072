/*
 * Keeps the coin balance in PlayerPrefs under a single key, so it outlasts scenes and runs. A
 * balance that was never saved reads as 0, and each check reads the stored value afresh.
 */
using UnityEngine;

public static class CoinManager
{
    const string BalanceKey = "Coins";

    public static int GetCurrentBalance()
    {
        return PlayerPrefs.GetInt(BalanceKey);
    }

    public static void SetBalance(int balance)
    {
        PlayerPrefs.SetInt(BalanceKey, balance);
    }

    public static bool HasEnoughCoins(int amount)
    {
        return GetCurrentBalance() >= amount;
    }

    public static void SubtractCoins(int amount)
    {
        SetBalance(GetCurrentBalance() - amount);
    }
}
