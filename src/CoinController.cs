/*
 * Animates a pickup coin: from Start it spins without end and bobs up and down. GoUp ends the bob
 * through the shared stop flag, then lifts the coin out of view and parks it, inactive, under
 * CoinManager's transform. Because the object is deactivated, its running coroutines end there.
 * The parked coin is also moved to the origin and has its MeshCollider turned on.
 */
using UnityEngine;
using WellaZo;
using System.Collections;

public class CoinController : MonoBehaviour
{

    bool stop = false;

    void Start()
    {
        StartCoroutine(Bounce());
        StartCoroutine(Rotate());
    }

    public void GoUp()
    {
        stop = true;
        StartCoroutine(Up());
    }

    IEnumerator Rotate()
    {
        while (true)
        {
            // Two degrees per frame, so the spin speed follows the frame rate.
            transform.Rotate(Vector3.up*2); 
            yield return null;
        }
    }

    IEnumerator Bounce()
    {
        while (true)
        {
            float bounceTime = 1f;
            // The start height is read again on every cycle, so any leftover offset carries into
            // the next bounce.
            float startY = transform.position.y;
            float endY = startY + 0.5f;

            float t = 0f;
            while (t < bounceTime / 2)
            {
                // Checked every frame, so after GoUp only Up moves the coin.
                if (stop)
                    yield break;
                t += Time.deltaTime;
                // Each half lasts bounceTime/2 = 0.5 s. After 0.25 s the fraction is 0.5, so the
                // coin sits 0.25 units above startY.
                float fraction = t / (bounceTime / 2);
                float newY = Mathf.Lerp(startY, endY, fraction);
                var newPos = transform.position;

                newPos.y = newY;

                transform.position = newPos;
                yield return null;
            }

            float r = 0f;
            while (r < bounceTime / 2)
            {
                if (stop)
                    yield break;
                r += Time.deltaTime;
                float fraction = r / (bounceTime / 2);
                float newY = Mathf.Lerp(endY, startY, fraction);
                Vector3 newPos = transform.position;
                newPos.y = newY;
                transform.position = newPos;
                yield return null;
            }

        }
    }

    IEnumerator Up()
    {

        // The loop only runs for time/2, so the 10-unit rise takes 0.5 s.
        float time = 1f;
        float startY = transform.position.y;
        float endY = startY + 10f;

        float t = 0f;
        while (t < time / 2)
        {
            t += Time.deltaTime;
            float fraction = t / (time / 2);
            float newY = Mathf.Lerp(startY, endY, fraction);
            Vector3 newPos = transform.position;
            newPos.y = newY;
            transform.position = newPos;
            yield return null;
        }

        // Parks the coin for reuse: hidden, collider on, placed at the origin and parented under
        // CoinManager.
        gameObject.SetActive(false);
        GetComponent<MeshCollider>().enabled = true;
        transform.position = Vector3.zero;
        transform.parent = CoinManager.Instance.transform;

    }

}
