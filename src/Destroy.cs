/*
 * Each time the player rises, removes its object if that object has dropped well below the
 * camera's view.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{

    void OnEnable()
    {
        PlayerController.PlayerUp += DestroySelf;
    }

    void OnDisable()
    {
        PlayerController.PlayerUp -= DestroySelf;
    }

    void DestroySelf()
    {
        Vector3 pos = transform.position;
        // Viewport y 0 is the bottom edge, so -0.8 means most of a screen height below it.
        if (Camera.main.WorldToViewportPoint(pos).y < -0.8f)
        {
            Destroy(gameObject);
        }
    }
}
