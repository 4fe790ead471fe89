/*
 * Runs one round per scene load. Awake spawns the chosen character prefab, Start resets the score
 * and enters Prepare with a random background, and the player's death event moves the game to
 * GameOver. Every state change goes through the GameState setter, which raises the static
 * GameStateChanged event only when the state really changes. RestartGame reloads the active scene.
 * GameCount is static and goes up on each game over, so a reloaded scene passes through Prepare
 * straight into Playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;
using WellaZo;

public enum GameState
{
    Playing,
    GameOver,
    Prepare
}

public class GameManager : MonoBehaviour
{

    private GameState _gameState;

    [Header("Object References")]
    [HideInInspector]
    public GameObject player;

    public Sprite groundSprite;
    [HideInInspector]
    public float groundWidth;
    public Transform emptyBackground;
    public BackgroundType[] backgr;
    [System.Serializable]
    public struct BackgroundType
    {
        public string name;
        public GameObject backgroundImage;
    }

    [HideInInspector]
    public float playerCurHeight;
    public LayerMask groundLayer;

    [Header("Check to enable premium features (require EasyMobile plugin)")]
    public bool enablePremiumFeatures = true;

    [Header("Set the target frame rate for this game")]
    [Tooltip("Use 60 for games requiring smooth quick motion, set -1 to use platform default frame rate")]
    public int targetFrameRate = 30;

    [Header("Gameplay Config")]
    public int maxConsecutiveTrap = 4;
    [Range(0, 1)]
    public float difficulty = 0.5f;
    [Range(0, 1)]
    public float coinFrequency = 0.1f;

    public float speed = 25.0f;
    public float jumpForce = 45.0f;

    public static GameManager Instance { get; private set; }

    public GameState GameState
    {
        get
        {
            return _gameState;
        }
        private set
        {

            // Setting the current state again does nothing, so listeners never get equal new and
            // old values.
            if (value != _gameState)
            {

                var oldState = _gameState;
                _gameState = value;

                // GameState has changed
                GameStateChanged(_gameState, oldState);
            }
        }
    }

    /// <summary>
    /// Starts with an empty delegate so it can be raised without a null check, even when nobody has
    /// subscribed.
    /// </summary>
    public static event System.Action<GameState, GameState/*old state*/> GameStateChanged = delegate
     {
     };

    /// <summary>
    /// Static, so the number of finished games lasts across scene reloads.
    /// </summary>
    static int _gameCount = 0;
    public static int GameCount
    {
        get{ return _gameCount; }
        private set{ _gameCount = value; }
    }

    void OnEnable()
    {
        PlayerController.PlayerDied += PlayerController_PlayerDied;
    }

    void OnDisable()
    {
        PlayerController.PlayerDied -= PlayerController_PlayerDied;
    }

    void Awake()
    {

        if (Instance == null)
        {

            Instance = this;
        }
        else
        {

            // Here the newer manager wins: the existing one's object is destroyed and replaced.
            Destroy(Instance.gameObject);

            Instance = this;
        }

        groundWidth = groundSprite.bounds.size.x;
        // Needs CharacterManager.Instance to exist already; its saved index picks the prefab that
        // becomes the player at (0, 1, 0).
        int index = CharacterManager.Instance.CurrentCharacterIndex; 
        player = GameObject.Instantiate(CharacterManager.Instance.characters[index], new Vector3(0.0f,1.0f,0.0f), Quaternion.identity);


    }




    void OnDestroy()
    {
        // Clears the static reference only if it still points here, so a replacement manager keeps
        // its registration.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void RandomBackGround()
    {
        // The integer Random.Range leaves out the upper bound, so every entry of backgr, and only
        // those, can be picked.
        var index = Random.Range(0, backgr.Length);

        GameObject background = Instantiate(backgr[index].backgroundImage, emptyBackground.transform.position, Quaternion.identity);
        // The new background is placed at emptyBackground's position, as its sibling.
        background.transform.parent = emptyBackground.parent;
    }

    void Start()
    {

        Application.targetFrameRate = targetFrameRate;

        ScoreManager.Instance.Reset();
        PrepareGame();

        // The first launch waits in Prepare; after at least one game over, a reload starts play at
        // once.
        if (GameCount > 0) StartGame();
    }

    void PlayerController_PlayerDied()
    {
        GameOver();
    }


    public void PrepareGame()
    {

        GameState = GameState.Prepare;

        RandomBackGround();
    }

    public void StartGame()
    {

        GameState = GameState.Playing;

        if (WellaZo.SoundManager.Instance.background != null)
            WellaZo.SoundManager.Instance.PlayMusic(WellaZo.SoundManager.Instance.background,true);

    }

    private void GameOver()
    {
        if (WellaZo.SoundManager.Instance.background != null)
            WellaZo.SoundManager.Instance.StopMusic();

        GameState = GameState.GameOver;

        // Counting happens before any restart, which is what lets the next Start skip the waiting
        // state.
        GameCount++;
        SoundManager.Instance.PlaySound(SoundManager.Instance.gameOver,true);
    }

    public void RestartGame(float delay = 0.0f)
    {

        StartCoroutine(CRRestartGame(delay));
    }

    IEnumerator CRRestartGame(float delay = 0.0f)
    {

        yield return new WaitForSeconds(delay);



        // Loading the active scene again rebuilds its objects, which gives a fresh round.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

}
