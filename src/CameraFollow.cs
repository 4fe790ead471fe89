using UnityEngine;

/// <summary>
/// Sits on the main camera and takes it up the tower with the player, keeping the height offset from
/// the player that it starts with.
/// </summary>
public class CameraFollow : MonoBehaviour
{

    public float speed = 10.0f;
    float offsetY;

    void Start()
    {
        offsetY = transform.position.y - GameManager.Instance.player.transform.position.y;
    }

    void Update()
    {
        GameObject player = GameManager.Instance.player;
        Vector3 target = transform.position;

        // On a bridge the camera follows the player both ways; elsewhere it rises to the last
        // platform scored on, and PlayerController's CamMoveHorizontal sets x.
        if (PlatformerGenerator.Instance.isCamFollowMode)
        {
            target.x = player.transform.position.x;
            target.y = GameManager.Instance.playerCurHeight + offsetY;
        }
        else
        {
            target.y = player.GetComponent<PlayerController>().prePos.y + offsetY;
        }

        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
    }
}
