using UnityEngine;

namespace WellaZo
{
    public class ScoreManager : MonoBehaviour
    {

        static public ScoreManager Instance;

        /// <summary>
        /// The current game's score; GameManager resets it when a game is prepared.
        /// </summary>
        public int Score { get; private set; }

        void Awake()
        {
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

        public void Reset()
        {
            Score = 0;
        }

        public void AddScore(int amount)
        {
            Score += amount;
        }
    }
}
