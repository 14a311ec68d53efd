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
        if (amount > money)
        {
            return false;
        }
        money -= amount;
        PlayerPrefsHelper.SetInt("money", money);
        return true;
    }

    public bool SpendGold(int amount)
    {
        if (amount > gold)
        {
            return false;
        }
        gold -= amount;
        PlayerPrefsHelper.SetInt("gold", gold);
        return true;
    }
}
