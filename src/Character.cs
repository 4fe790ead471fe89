/*
 * Represents a buyable character whose unlock flag is stored in PlayerPrefs under its upper-cased
 * name, with the price paid through CoinManager.
 */
using UnityEngine;
using WellaZo;

public class Character : MonoBehaviour
{

    public int characterSequenceNumber;

    public string characterName;

    public int price;

    public bool isFree;

    public bool IsUnlocked
    {
        get
        {
            return isFree || PlayerPrefs.GetInt(characterName, 0) == 1;
        }
    }

    void Awake()
    {

        // IsUnlocked and Unlock both use this upper-cased name as the key.
        characterName = characterName.ToUpper();
    }

    public bool Unlock()
    {

        if (IsUnlocked)
        {

            return true;
        }

        // With 100 coins and a price of 80, the flag is saved and 80 coins are removed, leaving
        // 20. With 50 coins nothing changes and false is returned.
        if (CoinManager.Instance.Coins >= price)
        {

            PlayerPrefs.SetInt(characterName, 1);

            PlayerPrefs.Save();


            // subtract amount
            CoinManager.Instance.RemoveCoins(price);

            return true;
        }

        return false;

    }
}
