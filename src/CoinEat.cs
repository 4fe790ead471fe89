/*
 * During play, a Player-tagged object entering this 2D trigger adds one coin, plays the coin sound
 * and destroys the coin.
 */
using UnityEngine;

public class CoinEat : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {

        if (GameManager.Instance.GameState == GameState.Playing && collision.gameObject.tag == "Player")
        {

            WellaZo.CoinManager.Instance.AddCoins(1);

            WellaZo.SoundManager.Instance.PlaySound(WellaZo.SoundManager.Instance.coin, true);
            Destroy(gameObject);
        }

    }
}
