/*
 * Runs a 2D character that moves sideways at a constant speed while it stands on ground during
 * play, jumps on a mouse click, and turns around on wall and edge contacts. Start replaces the
 * inspector speed and jump values with those from GameManager. Landing on a Ground or Bridge
 * object placed strictly higher than the last scored one adds a point. Ground landings also slide
 * the camera sideways toward the platform's parent. Leaving the camera view kills the player, and
 * static events report death, climbing and edge hits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WellaZo;

public class PlayerController : MonoBehaviour
{

    public float speed = 25.0f;
    public float jumpForce = 45.0f;
    /// <summary>
    /// isGoRight records the current heading, so a wall contact reverses the player only when it
    /// faces that wall, and a repeat contact does not flip it back.
    /// </summary>
    public bool isGoRight = true, isGrounded = false;
    public Transform groundedPos;
    /// <summary>
    /// Holds the position of the last platform that scored; only its y value is compared with each
    /// new landing.
    /// </summary>
    public Vector3 prePos;
    public Transform cam;
    [HideInInspector]
    public bool isDie = false;

    LayerMask groundLayer;
    Rigidbody2D myRig;
    int fallCount;

    /// <summary>
    /// These are static, so they are shared by every instance, and subscribers must remove their
    /// handlers themselves.
    /// </summary>
    public static event System.Action PlayerDied, PlayerUp, HitNewLeft, HitNewRight;

    void OnEnable()
    {
        GameManager.GameStateChanged += OnGameStateChanged;
    }

    void OnDisable()
    {
        GameManager.GameStateChanged -= OnGameStateChanged;
    }

    void OnGameStateChanged(GameState newState, GameState oldState)
    {
        if (newState == GameState.Playing)
        {
           
        }
    }


    // Use this for initialization
    void Start()
    {
        speed = GameManager.Instance.speed;
        jumpForce = GameManager.Instance.jumpForce;
        myRig = GetComponent<Rigidbody2D>();
        cam = Camera.main.transform;

         groundLayer = GameManager.Instance.groundLayer;



    }


    // Update is called once per frame
    void Update()
    {
        if (isDie)
        {
            return;
        }


        // Horizontal velocity is set only while grounded and playing, so an airborne player keeps
        // the sideways speed it had at takeoff.
        if (IsGrounded() && GameManager.Instance.GameState == GameState.Playing)
        {
            myRig.velocity = new Vector2(speed, myRig.velocity.y);
            if (Input.GetMouseButtonDown(0))
            {
                Jump();
            }
			

        }

        CheckFalling();

    }

    bool IsGrounded()
    {
        // Tests a circle of radius 0.15 around groundedPos against the ground layer mask.
        return Physics2D.OverlapCircle(groundedPos.position, 0.15f, groundLayer);
    } 

    void CheckFalling()
    {
        if (isDie)
        {
            return; // Đã chết rồi, không check nữa
        }

        // Kiểm tra nếu player ra khỏi camera view
        Vector3 playerPos = transform.position;
        // Viewport coordinates run from 0 to 1 across the screen, so x = -0.05 is still alive and
        // x = -0.15 dies; the top and bottom edges have no margin.
        Vector3 viewportPos = Camera.main.WorldToViewportPoint(playerPos);

        // Nếu player ra khỏi viewport (x < -0.1 hoặc x > 1.1 hoặc y < 0 hoặc y > 1)
        // Thêm một chút tolerance theo chiều ngang để không die ngay lập tức khi vừa ra khỏi
        if (viewportPos.x < -0.1f || viewportPos.x > 1.1f || viewportPos.y < 0 || viewportPos.y > 1f)
        {
            Die();
        }
    }

    void Die()
    {
        // The flag is set before the event fires, so Update, CheckFalling and collisions stop at
        // once and Die runs only once.
        isDie = true;
        
        // Gọi event PlayerDied
        if (PlayerDied != null)
        {
            PlayerDied();
        }
    }

    void Jump()
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.jump, true);
        // Replacing the vertical velocity instead of adding force gives the same jump whatever the
        // current fall speed.
        myRig.velocity = new Vector2(myRig.velocity.x, jumpForce);
    }


    void ChangeDir()
    {
        // The x velocity is zeroed and speed negated, so the next grounded Update moves the player
        // the opposite way. The mirrored scale flips the sprite.
        myRig.velocity = new Vector2(0, myRig.velocity.y);
        speed = -speed;
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

    }


    /// <summary>
    /// Moves only the camera's x to the platform parent's x over 0.5 seconds. The final t / time
    /// can exceed 1, but Lerp clamps, so it ends exactly on target.
    /// </summary>
    IEnumerator CamMoveHorizontal(Transform a)
    {
        float time = 0.50f;
        float t = 0;
        float startPosX = cam.transform.position.x;
        float endPosX = a.parent.position.x;

        while (t < time)
        {
            t += Time.deltaTime;
            float newX = Mathf.Lerp(startPosX, endPosX, t / time);
            cam.transform.position = new Vector3(newX, cam.transform.position.y, cam.transform.position.z);
            yield return null;
        }
    }



    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!isDie)
        {
            if (collision.gameObject.tag == "Ground")
            {
                // With prePos.y = 2, a platform at y = 2 moves the camera but adds no point, while
                // y = 3 adds 1 and becomes the new prePos.
                if (collision.gameObject.transform.position.y >= prePos.y)
                {
                    StartCoroutine(CamMoveHorizontal(collision.gameObject.transform));
                    if (collision.gameObject.transform.position.y > prePos.y)
                    {
                        WellaZo.ScoreManager.Instance.AddScore(1);
                        prePos = collision.gameObject.transform.position;

                        if (PlayerUp != null)
                            PlayerUp();
                    }
                }

                PlatformerGenerator.Instance.isCamFollowMode = false;
            }


            if (collision.gameObject.tag == "Bridge")
            {
                if (collision.gameObject.transform.position.y > prePos.y)
                {
                    WellaZo.ScoreManager.Instance.AddScore(1);
                    prePos = collision.gameObject.transform.position;

                }

                PlatformerGenerator.Instance.isCamFollowMode = true;
                // Records the player's own height on the bridge, not the bridge's height.
                GameManager.Instance.playerCurHeight = transform.position.y;


            }


            if (collision.gameObject.tag == "WallRight")
            {
                if (isGoRight)
                {
                    isGoRight = false;
                    ChangeDir();
                }
            }
            else if (collision.gameObject.tag == "WallLeft")
            {
                if (!isGoRight)
                {
                    isGoRight = true;
                    ChangeDir();
                }
            }


            if (collision.gameObject.tag == "NewRight")
            {

                // The hit sound plays on every contact; the event and the turn happen only while
                // heading right.
                SoundManager.Instance.PlaySound(SoundManager.Instance.hit, true);
                if (isGoRight)
                {

                    if (HitNewRight != null)
                        HitNewRight();



                    isGoRight = false;
                    ChangeDir();


                }
            }
            else if (collision.gameObject.tag == "NewLeft")
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.hit, true);
                if (!isGoRight)
                {
                    if (HitNewLeft != null)
                        HitNewLeft();

                    isGoRight = true;
                    ChangeDir();
                }
            }
        }

    }
}
