/*
 * Tests drive the example's scene through `Host`, which steps frames, injects taps, touches and
 * keys, and records audio and ad events as lines in `Host.Log`. `Start` gives every test a clean
 * slate: it clears the world, the prefs, the static game count and the interstitial counter, and
 * fixes the random seed before loading the scene. Each test then calls `StartGame` when it needs
 * play, steps frames, pushes the player with `GameScene` helpers and checks state or log lines.
 * Parallel runs are disabled because all tests share static singletons, static events and one log.
 */
using System.Linq;
using EasyMobile;
using UnityEngine;
using WellaZo;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job, then the rules the jobs rest on, all through the example's scene, driven as the
/// example drives it.
/// </summary>
public partial class GameTests
{
    /// <summary>A fresh start: the world, the saved prefs and the counts kept across games are cleared.</summary>
    static PlatformerGenerator Start(int frames = 1, int seed = 1)
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        // The static `GameCount` is reset through reflection. If it were left alone, an earlier
        // test's game over would carry over, and the restart test's expectation of exactly 1 would
        // fail.
        typeof(GameManager).GetProperty("GameCount").SetValue(null, 0);
        // With the counter at 1, the ad test sees nothing on its first two `showAds` calls and an
        // interstitial on the third. That test also expects the counter to be back at 1
        // afterwards.
        AdsControl.interstitialCounter = 1;
        // A fixed seed makes the row layout repeat from run to run. Tests that pass seed 3 depend
        // on its particular trap runs and on a hand-made section appearing at level 21.
        UnityEngine.Random.InitState(seed);
        GameScene.Load();
        // The default is one frame. `Start(0)` loads the scene without stepping, so tests can
        // change generator fields before the first row is built.
        Host.Step(frames);
        return PlatformerGenerator.Instance;
    }

    static GameObject Player => GameManager.Instance.player;
    static PlayerController Controller => Player.GetComponent<PlayerController>();
    static Transform Cam => Camera.main.transform;

    /// <summary>
    /// Rows are sorted by height so that index 0 is the lowest row and the last one is the top.
    /// `FindObjectsOfType` returns them in no positional order.
    /// </summary>
    static PlatformerCreator[] Rows =>
        Object.FindObjectsOfType(typeof(PlatformerCreator)).Cast<PlatformerCreator>().OrderBy(r => r.transform.position.y).ToArray();

    /// <summary>
    /// Steps one frame at a time with no frame limit, so it returns as soon as the generator
    /// reports the level. That may be more than one row past the target.
    /// </summary>
    static void StepToLevel(int level)
    {
        while (PlatformerGenerator.Instance.level < level)
            Host.Step();
    }

    /// <summary>A live copy of the locked character, kept inactive, as a shop would show it.</summary>
    static Character NinjaPreview()
    {
        GameObject preview = Object.Instantiate(CharacterManager.Instance.characters[1]);
        preview.SetActive(false);
        return preview.GetComponent<Character>();
    }

    static void Fall()
    {
        // Placing the player 30 units below the camera and stepping three frames lets the game
        // notice the fall. The restart test uses this to reach game over.
        Player.transform.position = Cam.position - new Vector3(0, 30, 0);
        Host.Step(3);
    }

    [Fact]
    public void StartingAGameSpawnsTheChosenCharacterAndWaitsForPlay()
    {
        // With a fresh start the default character, RUNNER, stands at (0,1,0), the frame rate is
        // capped at 30, the camera carries exactly one sprite, and the game waits in `Prepare`
        // until `StartGame`.
        Start();
        Assert.Equal("RUNNER", Player.GetComponent<Character>().characterName);
        Assert.Equal(new Vector3(0, 1, 0), Player.transform.position);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Single(Cam.GetComponentsInChildren<SpriteRenderer>());
        Assert.Equal(GameState.Prepare, GameManager.Instance.GameState);

        GameManager.Instance.StartGame();
        Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
        Assert.Contains("Audio: background plays in a loop", Host.Log);
    }

    [Fact]
    public void ThePlayerRunsAndJumpsOnlyWhenGroundedAndPlaying()
    {
        Start();
        Rigidbody2D body = Player.GetComponent<Rigidbody2D>();
        // A tap before play must leave the body at rest.
        Host.Tap();
        Host.Step();
        Assert.Equal(new Vector2(0, 0), body.velocity);

        GameManager.Instance.StartGame();
        Host.Step();
        Assert.Equal(GameManager.Instance.speed, body.velocity.x);
        Host.Tap();
        Host.Step();
        Assert.Equal(GameManager.Instance.jumpForce, body.velocity.y);
        Assert.Contains("Audio: jump plays once", Host.Log);

        // Lifting the player 0.7 units off the row leaves it airborne, so the tap that follows
        // must not jump. Velocity is zeroed first so any change would show.
        body.velocity = new Vector2(0, 0);
        Player.transform.position += new Vector3(0, 0.7f, 0);
        Host.Tap();
        Host.Step();
        Assert.Equal(new Vector2(0, 0), body.velocity);
    }

    [Fact]
    public void WallsTurnThePlayerAndNewWallsMakeTheWorkersClimb()
    {
        // Fifteen frames build enough rows for walls and workers to exist. Touching the lowest
        // row's right wall turns the player left: the speed becomes negative and the x scale of -1
        // mirrors the sprite.
        PlatformerGenerator generator = Start(15);
        GameManager.Instance.StartGame();
        GameScene.Touch(Rows[0].wallRight);
        Assert.False(Controller.isGoRight);
        Assert.Equal(-GameManager.Instance.speed, Controller.speed);
        Assert.Equal(-1, Player.transform.localScale.x);

        // A touch on the left worker turns the player back right. Over 30 frames the worker
        // climbs, and its line's first point follows it.
        float workerY = generator.leftWorker.transform.position.y;
        GameScene.Touch(generator.leftWorker);
        Host.Step(30);
        Assert.True(Controller.isGoRight);
        Assert.Contains("Audio: hit plays once", Host.Log);
        Assert.True(generator.leftWorker.transform.position.y > workerY);
        Assert.Equal(generator.leftWorker.transform.position, generator.leftWorker.GetComponent<LineRenderer>().GetPosition(0));
    }

    [Fact]
    public void ClimbingScoresRaisesTheCameraAndCullsRowsBelow()
    {
        // Twelve climbs should score 12 and set `prePos` to the last ground reached. They should
        // also centre the camera on that ground's parent, lift the camera more than 15 units,
        // raise the tower top and destroy the lowest row. A destroyed Unity object compares as
        // false, which is what the `lowest` check relies on.
        PlatformerGenerator generator = Start(30);
        GameManager.Instance.StartGame();
        float cameraY = Cam.position.y, topY = generator.topPos.y;
        PlatformerCreator lowest = Rows[0];
        GameObject ground = null;
        for (int i = 0; i < 12; i++)
            ground = GameScene.Climb();
        Host.Step(10);

        Assert.Equal(12, ScoreManager.Instance.Score);
        Assert.Equal(ground.transform.position, Controller.prePos);
        Assert.Equal(ground.transform.parent.position.x, Cam.position.x);
        Assert.True(Cam.position.y > cameraY + 15);
        Assert.True(generator.topPos.y > topY);
        Assert.False(lowest);
        Assert.False(Controller.isDie);

        // A bridge placed 12 right and 1.5 up from the last ground gives a landing off the row.
        // Landing there scores 13, switches the camera into follow mode, tracks the player's
        // height and pulls the camera past x = 5.
        GameObject bridge = Object.Instantiate(generator.bridge, ground.transform.position + new Vector3(12, 1.5f, 0), Quaternion.identity);
        Host.Step();
        GameScene.Land(bridge.GetComponent<PlatformerCreator>().ground);
        Host.Step(30);
        Assert.Equal(13, ScoreManager.Instance.Score);
        Assert.True(generator.isCamFollowMode);
        Assert.Equal(Player.transform.position.y, GameManager.Instance.playerCurHeight);
        Assert.True(Cam.position.x > 5);
    }

    [Fact]
    public void TheTowerIsBuiltRowByRowUpToHalfAScreenAboveTheCamera()
    {
        // After five frames there are five rows, 1.5 apart from y = 1.5 to 7.5, and the level
        // already names the sixth, so the generator builds one row per frame here. Once the tower
        // top is at least `orthographicSize` above the camera, ten more frames add no row.
        PlatformerGenerator generator = Start(5);
        Assert.Equal(6, generator.level);
        Assert.Equal(new[] { 1.5f, 3, 4.5f, 6, 7.5f }, Rows.Select(r => r.transform.position.y));

        Host.Step(40);
        int level = generator.level;
        Assert.True(generator.topPos.y - Cam.position.y >= Camera.main.orthographicSize);
        Host.Step(10);
        Assert.Equal(level, generator.level);
    }

    [Fact]
    public void APlatformGetsItsGroundTilesAndWalls()
    {
        // Two frames are enough to finish the lowest row. Its ground is scaled to 22 with walls at
        // ±16.5, and twelve of its sprites are tiles or windows, two of them at half width.
        Start(2);
        PlatformerCreator row = Rows[0];
        Assert.Equal(22, row.ground.transform.localScale.x);
        Assert.Equal(-16.5f, row.wallLeft.transform.position.x);
        Assert.Equal(16.5f, row.wallRight.transform.position.x);
        SpriteRenderer[] tiles = row.GetComponentsInChildren<SpriteRenderer>()
            .Where(s => s.sprite.name == "tile" || s.sprite.name == "window").ToArray();
        Assert.Equal(12, tiles.Length);
        Assert.Equal(2, tiles.Count(t => t.transform.localScale.x == 0.5f));
    }

    [Fact]
    public void CoinsBounceSpinPayAndFlyAway()
    {
        PlatformerGenerator generator = Start();
        GameManager.Instance.StartGame();
        // A second coin is kept untouched for the fly-away half of the test.
        GameObject coin = Object.Instantiate(generator.coin, new Vector3(0, 3, 0), Quaternion.identity);
        GameObject other = Object.Instantiate(generator.coin, new Vector3(2, 3, 0), Quaternion.identity);
        // After five frames the coin has risen above its spawn height and turned to 10 degrees
        // about y.
        Host.Step(5);
        Assert.True(coin.transform.position.y > 3);
        Assert.Equal(10, coin.transform.eulerAngles.y);

        // Pickup is triggered by sending the trigger message straight to the coin. It should add
        // one coin, save it under `COINS_KEY`, play a sound and destroy the coin.
        coin.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Host.Step();
        Assert.Equal(1, CoinManager.Instance.Coins);
        Assert.Equal(1, PlayerPrefs.GetInt(CoinManager.COINS_KEY));
        Assert.Contains("Audio: coin plays once", Host.Log);
        Assert.False(coin);

        // After 20 frames a coin sent up ends inactive, parented to `CoinManager` and back at the
        // origin.
        other.GetComponent<CoinController>().GoUp();
        Host.Step(20);
        Assert.False(other.activeSelf);
        Assert.Equal(CoinManager.Instance.transform, other.transform.parent);
        Assert.Equal(Vector3.zero, other.transform.position);
    }

    [Fact]
    public void GameOverThenRestartKeepsTheSingletonsAndPlaysAtOnce()
    {
        // One climb and a fall give a game over, which counts one game and switches the music from
        // background to the game-over clip.
        Start(30);
        GameManager.Instance.StartGame();
        GameScene.Climb();
        GameManager firstGame = GameManager.Instance;
        CharacterManager characters = CharacterManager.Instance;
        AdsControl ads = AdsControl.Instance;
        Fall();
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
        Assert.Equal(1, GameManager.GameCount);
        Assert.Contains("Audio: background stops", Host.Log);
        Assert.Contains("Audio: gameOver plays once", Host.Log);

        // The restart waits 0.5 seconds. Ten frames later the old manager is still there; ten more
        // and a new scene's manager is playing at once with a score of zero.
        GameManager.Instance.RestartGame(0.5f);
        Host.Step(10);
        Assert.Equal(firstGame, GameManager.Instance);
        Host.Step(10);
        Assert.NotEqual(firstGame, GameManager.Instance);
        Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
        Assert.Equal(0, ScoreManager.Instance.Score);
        // The persistent managers survive the reload as the same instances, and exactly one of
        // each type exists, so the reload creates no duplicates.
        Assert.Same(characters, CharacterManager.Instance);
        Assert.Same(ads, AdsControl.Instance);
        foreach (System.Type type in new[] { typeof(CharacterManager), typeof(PremiumFeaturesManager), typeof(AdsControl),
                     typeof(CoinManager), typeof(ScoreManager), typeof(SoundManager) })
            Assert.Single(Object.FindObjectsOfType(type));
    }

    [Fact]
    public void ABoughtCharacterIsChosenForTheNextGame()
    {
        Start();
        Character ninja = NinjaPreview();
        // Twenty-five coins cover the unlock, which leaves 5, so it costs 20.
        CoinManager.Instance.AddCoins(25);
        Assert.True(ninja.Unlock());
        Assert.Equal(5, CoinManager.Instance.Coins);
        Assert.True(ninja.IsUnlocked);

        // Choosing index 1 and restarting spawns NINJA two frames later.
        CharacterManager.Instance.CurrentCharacterIndex = 1;
        GameManager.Instance.RestartGame();
        Host.Step(2);
        Assert.Equal("NINJA", Player.GetComponent<Character>().characterName);
    }

    [Fact]
    public void AdsLoadAtStartAndEveryThirdCallShowsAFreshInterstitial()
    {
        Start();
        // At start the interstitial is loaded, then the banner is loaded and shown.
        Assert.Equal(new[] { "Ads: interstitial interstitial-unit loaded", "Ads: banner banner-unit loaded", "Ads: banner banner-unit shown" },
            Host.Log.Where(l => l.StartsWith("Ads")));
        Host.Log.Clear();
        AdsControl.Instance.showAds();
        AdsControl.Instance.showAds();
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Ads"));
        // The third call shows the interstitial, then destroys it and loads a new one. The counter
        // returns to 1, so the cycle repeats every three calls.
        AdsControl.Instance.showAds();
        Assert.Equal(new[] { "Ads: interstitial interstitial-unit shown and closed", "Ads: interstitial interstitial-unit destroyed",
            "Ads: interstitial interstitial-unit loaded" }, Host.Log.Where(l => l.StartsWith("Ads")));
        Assert.Equal(1, AdsControl.interstitialCounter);
        Assert.False(AdsControl.Instance.GetRewardAvailable());

        // Hiding the banner destroys it, but interstitials keep cycling.
        AdsControl.Instance.HideBannerAds();
        Assert.Contains("Ads: banner banner-unit destroyed", Host.Log);
        Host.Log.Clear();
        for (int i = 0; i < 3; i++)
            AdsControl.Instance.showAds();
        Assert.Contains("Ads: interstitial interstitial-unit shown and closed", Host.Log);

        // Hidden before any banner was asked for; the next scene's banner replaces the first one.
        Start(0);
        AdsControl.Instance.HideBannerAds();
        Host.Step();
        GameManager.Instance.RestartGame();
        Host.Step(2);
        // The ending words of the banner lines: the first scene's load and show, then the destroy
        // from the early hide, then the next scene's fresh load and show.
        Assert.Equal(new[] { "loaded", "shown", "destroyed", "loaded", "shown" },
            Host.Log.Where(l => l.StartsWith("Ads: banner")).Select(l => l.Split(' ').Last()));
    }

    [Fact]
    public void TheBackButtonAsksBeforeQuitting()
    {
        Start();
        // Releasing Escape opens a confirm popup. Answer 1 keeps the game running one frame per
        // step, while answer 0 quits.
        Host.ReleaseKey(KeyCode.Escape);
        Host.Step();
        AlertPopup.Open.Answer(1);
        int frame = Time.frameCount;
        Host.Step();
        Assert.False(Host.Quit);
        Assert.Equal(frame + 1, Time.frameCount);

        Host.ReleaseKey(KeyCode.Escape);
        Host.Step();
        AlertPopup.Open.Answer(0);
        Host.Step();
        Assert.True(Host.Quit);
        Assert.Equal(frame + 2, Time.frameCount);
    }
}
