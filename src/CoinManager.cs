using UnityEngine;

namespace WellaZo
{
    public class CoinManager : MonoBehaviour
    {

        static public CoinManager Instance;

        public static readonly string COINS_KEY = "WELLAZO_COINS";

        /// <summary>
        /// Kept in PlayerPrefs so coins survive restarts, and saved on every change. Coins flown away
        /// by CoinController are parked under this object's transform.
        /// </summary>
        public int Coins
        {
            get { return PlayerPrefs.GetInt(COINS_KEY, 0); }

            private set
            {
                PlayerPrefs.SetInt(COINS_KEY, value);
                PlayerPrefs.Save();
            }
        }

        void Awake()
        {
            // A copy from a reloaded scene destroys itself at once so the persistent first instance
            // keeps Instance.
            if (Instance)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public void AddCoins(int amount)
        {
            Coins += amount;
        }

        public void RemoveCoins(int amount)
        {
            Coins -= amount;
        }
    }
}
