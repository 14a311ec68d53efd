/*
 * Keeps the player's cash and gold as a component reachable through the static instance. Awake
 * replaces the preset values with saved ones when present, and each successful spend lowers the
 * purse and saves it at once.
 */
using UnityEngine;

public class GarageManager : MonoBehaviour
{
    public static GarageManager instance;
    // The starting purse, until the player's own is saved
    public int money, gold;

    void Awake()
    {
        instance = this;
        money = PlayerPrefsHelper.GetInt("money", money);
        gold = PlayerPrefsHelper.GetInt("gold", gold);
    }

    public bool SpendMoney(int amount)
    {
        return Spend(ref money, "money", amount);
    }

    public bool SpendGold(int amount)
    {
        return Spend(ref gold, "gold", amount);
    }

    bool Spend(ref int purse, string key, int amount)
    {
        // Spending exactly the purse is allowed and leaves 0; a larger amount leaves both the
        // purse and the save untouched.
        if (amount > purse)
        {
            return false;
        }
        purse -= amount;
        PlayerPrefsHelper.SetInt(key, purse);
        return true;
    }
}
