/*
 * Builds the game's scene in code and then plays the engine's and the player's part in it. Load
 * registers Build under the scene name with Host and loads it. Build creates the camera, the
 * singleton managers, the start platform, GameManager and PlatformerGenerator, and hands the
 * generator hierarchies that Host.Prefab takes out of the live scene. The helpers build on each
 * other: Make places an object, Art adds a SpriteRenderer, Solid adds a collider sized to the
 * sprite, and Ground puts it on the ground layer. Climb, Land and Touch need a started game, since
 * they read GameManager.Instance.player and send it collision and trigger messages by name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WellaZo;

/// <summary>
/// The engine's part: the game's scene as its scene file would hold it, built from the game's own
/// classes with blank placeholder art, and what the player and the physics do in it.
/// </summary>
public static class GameScene
{
    public const string Name = "Game";
    /// <summary>
    /// Ground objects go on this layer, and GameManager gets the mask 1 &lt;&lt; 8 = 256 built from
    /// the same constant, so the two always agree.
    /// </summary>
    public const int GroundLayer = 8;

    public static void Load()
    {
        // The builder must be registered before LoadScene, which looks it up by this name.
        Host.AddScene(Name, Build);
        SceneManager.LoadScene(Name);
    }

    /// <summary>Made in the order that each Awake needs; all are set before any Awake runs.</summary>
    static void Build()
    {
        // One sprite serves every ground piece, and each piece's width comes from its scale. For
        // example, the start platform at scale 22 is 1.5 × 22 = 33 units wide and 0.3 tall.
        Sprite groundSprite = new Sprite("ground", 1.5f, 0.3f);

        GameObject cam = Make("Main Camera", null, 0, 12, "MainCamera");
        // Make always leaves z at 0, so the camera is moved back to z -10 here.
        cam.transform.position = new Vector3(0, 12, -10);
        Camera camera = cam.AddComponent<Camera>();
        // With size 20 and aspect 0.75 the view is 2 × 20 = 40 units tall and 40 × 0.75 = 30 wide,
        // which the 30 × 40 backdrops match.
        camera.orthographicSize = 20;
        camera.aspect = 0.75f;
        cam.AddComponent<CameraFollow>();

        new GameObject("CharacterManager").AddComponent<CharacterManager>().characters =
            new[] { CharacterPrefab("Runner", 0, true), CharacterPrefab("Ninja", 20, false) };
        new GameObject("CoinManager").AddComponent<CoinManager>();
        new GameObject("ScoreManager").AddComponent<ScoreManager>();
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.coin = new AudioClip("coin");
        sound.jump = new AudioClip("jump");
        sound.hit = new AudioClip("hit");
        sound.gameOver = new AudioClip("gameOver");
        sound.background = new AudioClip("background");
        AdsControl ads = new GameObject("AdsControl").AddComponent<AdsControl>();
        ads.AdmobFullID_Android = ads.AdmobFullID_IOS = "interstitial-unit";
        ads.AdmobbannerID_Android = ads.AdmobbannerID_IOS = "banner-unit";
        new GameObject("PremiumFeaturesManager").AddComponent<PremiumFeaturesManager>();
        new GameObject("BannerAds").AddComponent<showbannerads>();
        new GameObject("BackButton").AddComponent<AndroidBackButtonHandler>();

        GameObject start = new GameObject("StartPlatform");
        Ground(start.transform, "Ground", groundSprite, 0, 0).transform.localScale = new Vector3(22, 1, 1);

        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.groundSprite = groundSprite;
        game.emptyBackground = Make("Backgrounds", cam.transform, 0, 0).transform;
        game.backgr = new[] { Backdrop("day"), Backdrop("night") };
        game.groundLayer = 1 << GroundLayer;

        PlatformerGenerator generator = new GameObject("PlatformerGenerator").AddComponent<PlatformerGenerator>();
        // The bridge prefab's ground carries the Bridge tag, which Climb accepts as well as
        // Ground.
        generator.platformer = Platformer("Platformer", "Ground", groundSprite);
        generator.platformer2 = Platformer("Platformer2", "Ground", groundSprite);
        generator.bridge = Platformer("Bridge", "Bridge", groundSprite);
        GameObject manual = new GameObject("HandMadeSection");
        manual.AddComponent<Destroy>();
        // The three pieces alternate sides, 6 units apart in height: i = 0 sits at (-6, 0), i = 1
        // at (6, 6) and i = 2 at (-6, 12), each 1.5 × 8 = 12 units wide.
        for (int i = 0; i < 3; i++)
            Ground(manual.transform, "Ground", groundSprite, i == 1 ? 6 : -6, 6 * i).transform.localScale = new Vector3(8, 1, 1);
        // Prefab is called after the children are added, so the whole tree leaves the live objects
        // together.
        generator.platformManual = new[] { Host.Prefab(manual) };
        generator.itemBackGround = new[] { Host.Prefab(Art("Plant", null, 0, 0, new Sprite("plant", 1, 1))) };
        GameObject coin = Art("Coin", null, 0, 0, new Sprite("coin", 0.8f, 0.8f));
        coin.AddComponent<CoinEat>();
        coin.AddComponent<CoinController>();
        coin.AddComponent<MeshCollider>();
        // The coin's Collider2D is a trigger, and Climb reaches it with an OnTriggerEnter2D
        // message rather than through any overlap test.
        coin.AddComponent<Collider2D>().isTrigger = true;
        generator.coin = Host.Prefab(coin);
        // The crane and the two workers stay live scene objects rather than prefabs, placed 30
        // units below the start.
        generator.crane = Art("Crane", null, 0, -30, new Sprite("crane", 4, 2));
        generator.leftWorker = Solid("LeftWorker", null, -20, -30, new Sprite("worker", 1, 1.5f), "NewLeft");
        generator.rightWorker = Solid("RightWorker", null, 20, -30, new Sprite("worker", 1, 1.5f), "NewRight");
        generator.leftWorker.AddComponent<LineRenderer>();
        generator.rightWorker.AddComponent<LineRenderer>();
        GameObject label = new GameObject("LevelLabel");
        label.AddComponent<Text>();
        generator.levelCanvas = Host.Prefab(label);
        generator.checkPoint = new Sprite("checkpoint", 3, 1.5f);
        generator.steel = new[] { new Sprite("steel", 3, 1.5f), new Sprite("steel2", 3, 1.5f) };
        generator.windowSprite = new Sprite("window", 3, 1.5f);
    }

    static GameObject Make(string name, Transform parent, float x, float y, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        // The parent is set before localPosition, so x and y count from the parent's position.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Art(string name, Transform parent, float x, float y, Sprite sprite, string tag = "Untagged")
    {
        GameObject go = Make(name, parent, x, y, tag);
        go.AddComponent<SpriteRenderer>().sprite = sprite;
        return go;
    }

    static GameObject Solid(string name, Transform parent, float x, float y, Sprite sprite, string tag)
    {
        GameObject go = Art(name, parent, x, y, sprite, tag);
        // The collider is sized to the unscaled sprite. A later localScale widens it through
        // lossyScale when overlaps are measured.
        go.AddComponent<Collider2D>().size = new Vector2(sprite.bounds.size.x, sprite.bounds.size.y);
        return go;
    }

    static GameObject Ground(Transform parent, string tag, Sprite sprite, float x, float y)
    {
        GameObject go = Solid("Ground", parent, x, y, sprite, tag);
        go.layer = GroundLayer;
        return go;
    }

    static GameObject CharacterPrefab(string name, int price, bool free)
    {
        GameObject go = Solid(name, null, 0, 0, new Sprite(name, 1, 1.6f), "Player");
        go.AddComponent<Rigidbody2D>();
        // GroundedPos sits 0.9 below the centre, which is 0.1 under the bottom of the 1.6-tall
        // sprite.
        go.AddComponent<PlayerController>().groundedPos = Make("GroundedPos", go.transform, 0, -0.9f).transform;
        Character character = go.AddComponent<Character>();
        character.characterName = name;
        character.price = price;
        character.isFree = free;
        return Host.Prefab(go);
    }

    static GameObject Platformer(string name, string groundTag, Sprite groundSprite)
    {
        GameObject go = new GameObject(name);
        PlatformerCreator platformer = go.AddComponent<PlatformerCreator>();
        platformer.ground = Ground(go.transform, groundTag, groundSprite, 0, 0);
        platformer.wallLeft = Solid("WallLeft", go.transform, 0, 0.9f, new Sprite("wall", 0.3f, 1.5f), "WallLeft");
        platformer.wallRight = Solid("WallRight", go.transform, 0, 0.9f, new Sprite("wall", 0.3f, 1.5f), "WallRight");
        platformer.background = Art("Background", go.transform, 0, 0.75f, new Sprite("tile", 3, 1.5f));
        return Host.Prefab(go);
    }

    static GameManager.BackgroundType Backdrop(string name) =>
        new GameManager.BackgroundType { name = name, backgroundImage = Host.Prefab(Art(name, null, 0, 0, new Sprite(name, 30, 40))) };

    /// <summary>
    /// A tap, a jump onto the next ground up (the nearest live one above the last platform scored
    /// on) and the landing, the trigger of each coin on that row, then a few frames.
    /// </summary>
    public static GameObject Climb()
    {
        Host.Tap();
        // The tap is seen only in the next frame and is cleared at that frame's end, so this
        // single Step is the frame in which it counts.
        Host.Step();
        float from = GameManager.Instance.player.GetComponent<PlayerController>().prePos.y;
        // FindObjectsOfType returns only components on active objects, so hidden or destroyed
        // grounds are skipped. First throws when no ground lies above prePos.y.
        GameObject ground = Object.FindObjectsOfType(typeof(Collider2D)).Select(c => ((Collider2D)c).gameObject)
            .Where(g => (g.tag == "Ground" || g.tag == "Bridge") && g.transform.position.y > from)
            .OrderBy(g => g.transform.position.y).First();
        Land(ground);
        // Coins are looked up under the ground's parent row, so the ground must have a parent.
        foreach (CoinEat coin in ground.transform.parent.GetComponentsInChildren<CoinEat>())
            coin.gameObject.SendMessage("OnTriggerEnter2D", GameManager.Instance.player.GetComponent<Collider2D>());
        // Nine more frames run the Updates and coroutines that follow the landing before the
        // caller looks.
        Host.Step(9);
        return ground;
    }

    /// <summary>Puts the player on the ground and sends the landing.</summary>
    public static void Land(GameObject ground)
    {
        // The player lands one unit above the ground's centre. The 0.3-tall ground's top is at
        // +0.15, the player's bottom at 1 - 0.8 = +0.2, and GroundedPos at 1 - 0.9 = +0.1, inside
        // the ground's box.
        GameManager.Instance.player.transform.position = ground.transform.position + new Vector3(0, 1, 0);
        Touch(ground);
    }

    /// <summary>The player's collider meets another's.</summary>
    public static void Touch(GameObject other) =>
        GameManager.Instance.player.SendMessage("OnCollisionEnter2D", new Collision2D(other));
}
