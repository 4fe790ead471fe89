/*
 * Each test builds the situation behind one rule and then checks every branch of it: generator
 * levels and row kinds, difficulty and size limits, camera recentring, wall turning, events, coin
 * pickup guards and unlock pricing. Many tests start with `Start(0)` or disable the generator, so
 * they can set fields before rows are built or make rows by hand. Seed 3 fixes a layout that
 * reaches the trap limit and a hand-made section.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WellaZo;
using Xunit;
using Object = UnityEngine.Object;
using Block = PlatformerCreator.blockType;

/// <summary>The rules and branches that the jobs rest on, related cases together.</summary>
public partial class GameTests
{
    [Fact]
    public void EveryTenthRowIsACheckpointAndLevelElevenStartsASteelStage()
    {
        PlatformerGenerator generator = Start(0);
        StepToLevel(10);
        // Traps are set to 3 just before the checkpoint row is built, which shows that the
        // checkpoint clears them to 0.
        generator.numOfTrap = 3;
        Host.Step(2);
        PlatformerCreator checkpoint = Rows.Single(r => r.isCheckPoint);
        Vector3 top = checkpoint.transform.position;
        // Rows sit 1.5 apart starting at 1.5, so the tenth row is at 10 × 1.5 = 15.
        Assert.Equal(15, top.y);
        Assert.Equal(0, generator.numOfTrap);
        Assert.True(checkpoint.wallLeft.activeSelf && checkpoint.wallRight.activeSelf);
        Assert.Equal(generator.checkPoint, checkpoint.background.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("10", checkpoint.GetComponentsInChildren<Text>().Single().text);

        // After a checkpoint the generator switches to `NEW` mode and tops the tower with an empty
        // row. It places the workers and the crane at fixed offsets from the checkpoint.
        Assert.Equal(PlatformerGenerator.StructureMode.NEW, generator.mode);
        Assert.Equal(Block.EMPTY, Rows.Last().type);
        Assert.Equal(top + new Vector3(18, 2.25f, 0), generator.rightWorker.transform.position);
        Assert.Equal(top + new Vector3(-18, 5.25f, 0), generator.leftWorker.transform.position);
        Assert.Equal(top + new Vector3(0, 15.75f, 0), generator.crane.transform.position);
    }

    [Fact]
    public void TrapRunsStopAtTheLimitAndSplitRowsComeOnlyAfterLevelFive()
    {
        Start(0, 3);
        GameManager.Instance.difficulty = 1;
        StepToLevel(10);
        PlatformerCreator[] rows = Rows;
        // With seed 3 and difficulty 1, the first row is full and the next four are not; the sixth
        // is full again because a run of non-full rows stops at the limit. Only from the sixth row
        // on can a row be split, with `noType` 2.
        Assert.Equal(new[] { false, true, true, true, true, false }, rows.Take(6).Select(r => r.type != Block.FULL));
        Assert.All(rows.Take(5), r => Assert.Equal(1, r.noType));
        Assert.Contains(rows.Skip(5), r => r.noType == 2);
    }

    [Fact]
    public void EachRowRaisesDifficultyAndKeepsThePlatformSizeInBounds()
    {
        PlatformerGenerator generator = Start(0);
        float difficulty = GameManager.Instance.difficulty;
        // An oversized platform size is clamped to `sizeMax` and a tiny one to `sizeMin`. Each
        // frame also adds 0.015 to difficulty, checked to five places because of float rounding.
        generator.platformerSize = 100;
        Host.Step();
        Assert.Equal(difficulty + 0.015f, GameManager.Instance.difficulty, 5);
        Assert.Equal(generator.sizeMax, generator.platformerSize);
        generator.platformerSize = 1;
        Host.Step();
        Assert.Equal(generator.sizeMin, generator.platformerSize);
    }

    [Fact]
    public void AHandMadeSectionCountsAsNineLevels()
    {
        PlatformerGenerator generator = Start(0, 3);
        // With seed 3, level 21 is followed by a hand-made section, which the single `Destroy`
        // component identifies. One frame later the level jumps to 30, nine past 21, and the tower
        // top sits at the section's position plus (-6, 12, 0).
        StepToLevel(21);
        Host.Step();
        Assert.Equal(30, generator.level);
        Transform section = ((Destroy)Object.FindObjectsOfType(typeof(Destroy)).Single()).transform;
        Assert.Equal(section.position + new Vector3(-6, 12, 0), generator.topPos);
    }

    [Fact]
    public void EachBlockTypeShowsItsWallsAndGroundOnTheEdges()
    {
        PlatformerGenerator generator = Start();
        var shown = new[] { (Block.FULL, true, true, true), (Block.LEFT, true, true, false), (Block.RIGHT, false, true, true),
            (Block.EMPTY, false, true, false), (Block.FULLLEFT, true, false, false), (Block.FULLRIGHT, false, false, true) };
        foreach ((Block type, bool left, bool ground, bool right) in shown)
        {
            PlatformerCreator row = Object.Instantiate(generator.platformer, new Vector3(5, -50, 0), Quaternion.identity).GetComponent<PlatformerCreator>();
            row.size = 20;
            row.type = type;
            Host.Step();
            Assert.Equal((left, ground, right), (row.wallLeft.activeSelf, row.ground.activeSelf, row.wallRight.activeSelf));
            // Walls sit half the size from the row's x: with x = 5 and size 20 they are at 5 − 10
            // = −5 and 5 + 10 = 15, whatever the type.
            Assert.Equal((-5f, 15f), (row.wallLeft.transform.position.x, row.wallRight.transform.position.x));
        }
    }

    [Fact]
    public void CoinsComeFromLevelThreeAndSteelStagesAreTinted()
    {
        PlatformerGenerator generator = Start();
        // The generator is disabled so only the rows made by `Row` are built, each at the level
        // set just before it.
        generator.enabled = false;
        GameManager.Instance.coinFrequency = 1;
        PlatformerCreator Row(int level)
        {
            generator.level = level;
            PlatformerCreator row = Object.Instantiate(generator.platformer, new Vector3(0, -50, 0), Quaternion.identity).GetComponent<PlatformerCreator>();
            row.size = 20;
            Host.Step();
            return row;
        }
        Assert.Empty(Row(2).GetComponentsInChildren<CoinEat>());
        Assert.Single(Row(3).GetComponentsInChildren<CoinEat>());

        // In `NEW` mode a level-12 row gets the tinted ground and six steel sprites.
        generator.mode = PlatformerGenerator.StructureMode.NEW;
        PlatformerCreator steel = Row(12);
        Assert.Equal(new Color(0.6f, 0.03f, 0.01f), steel.ground.GetComponent<SpriteRenderer>().color);
        Assert.Equal(6, steel.GetComponentsInChildren<SpriteRenderer>().Count(s => generator.steel.Contains(s.sprite)));
    }

    [Fact]
    public void LandingAtTheSameHeightRecentresTheCameraWithoutScoring()
    {
        Start(30);
        GameManager.Instance.StartGame();
        GameObject ground = GameScene.Climb();
        // The camera is moved off centre, then the player lands on the same ground again. The
        // score stays at 1, and the camera moves back over the ground's parent.
        Cam.position = new Vector3(7, Cam.position.y, Cam.position.z);
        GameScene.Land(ground);
        Host.Step(20);
        Assert.Equal(1, ScoreManager.Instance.Score);
        Assert.Equal(ground.transform.parent.position.x, Cam.position.x);
    }

    [Fact]
    public void WallsTurnThePlayerOnlyWhenItMovesTowardThem()
    {
        PlatformerGenerator generator = Start(15);
        GameManager.Instance.StartGame();
        int hits = 0;
        System.Action hit = () => hits++;
        // The events are static, so handlers are removed before any assertion to keep them from
        // reaching later tests.
        PlayerController.HitNewLeft += hit;
        PlayerController.HitNewRight += hit;
        // The player is moving right, so the left wall and the left worker change nothing and
        // raise no event.
        GameScene.Touch(Rows[0].wallLeft);
        GameScene.Touch(generator.leftWorker);
        Assert.True(Controller.isGoRight);
        Assert.Equal(0, hits);

        // Touching the right worker turns the player left and raises one event. The right wall and
        // the second worker touch come while moving left, so they do nothing.
        GameScene.Touch(generator.rightWorker);
        GameScene.Touch(Rows[0].wallRight);
        GameScene.Touch(generator.rightWorker);
        PlayerController.HitNewLeft -= hit;
        PlayerController.HitNewRight -= hit;
        Assert.False(Controller.isGoRight);
        Assert.Equal(1, hits);
        Assert.Equal(-GameManager.Instance.speed, Controller.speed);
    }

    [Fact]
    public void TheSameStateRaisesNoChangeAndNoClipStartsNoMusic()
    {
        Start();
        int changes = 0;
        System.Action<GameState, GameState> changed = (state, old) => changes++;
        GameManager.GameStateChanged += changed;
        // With no background clip, starting the game logs no music. Starting again in the same
        // state raises no second change event.
        SoundManager.Instance.background = null;
        GameManager.Instance.StartGame();
        GameManager.Instance.StartGame();
        GameManager.GameStateChanged -= changed;
        Assert.Equal(1, changes);
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Audio: background"));
    }

    [Fact]
    public void CoinsPayOnlyThePlayerAndOnlyDuringPlay()
    {
        PlatformerGenerator generator = Start();
        GameObject coin = Object.Instantiate(generator.coin, new Vector3(0, 3, 0), Quaternion.identity);
        // A touch by the player before play, then a touch by a wall during play, must both leave
        // the coin in place and pay nothing.
        coin.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        GameManager.Instance.StartGame();
        coin.SendMessage("OnTriggerEnter2D", Rows[0].wallLeft.GetComponent<Collider2D>());
        Host.Step();
        Assert.Equal(0, CoinManager.Instance.Coins);
        Assert.True(coin);
    }

    [Fact]
    public void UnlockCostsNothingForFreeOrOwnedCharactersAndIsRefusedWhenCoinsAreShort()
    {
        Start();
        Character ninja = NinjaPreview();
        // Nineteen coins fall one short of the 20 price, so the unlock is refused and nothing is
        // spent. The starting character unlocks without cost and leaves its `RUNNER` pref at 0.
        CoinManager.Instance.AddCoins(19);
        Assert.False(ninja.Unlock());
        Assert.False(ninja.IsUnlocked);
        Assert.True(Player.GetComponent<Character>().Unlock());
        Assert.Equal(0, PlayerPrefs.GetInt("RUNNER"));
        Assert.Equal(19, CoinManager.Instance.Coins);

        CoinManager.Instance.AddCoins(1);
        // The first call spends all 20 coins; a second call on the owned character succeeds and
        // costs nothing.
        ninja.Unlock();
        Assert.True(ninja.Unlock());
        Assert.Equal(0, CoinManager.Instance.Coins);
    }
}
