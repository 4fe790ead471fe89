/*
 * Plays one fixed game through the shared singletons: a seeded layout, Play, twelve climbs, a fall
 * below the view, a restart, and Escape answered with the first button.
 */
using System;
using EasyMobile;
using UnityEngine;
using WellaZo;

// Does the engine's part: loads the game's scene, steps frames, presses what a player presses and
// plays the physics' part, printing what happens. It ends when the game quits.
UnityEngine.Random.InitState(3);
GameScene.Load();
// Thirty frames run Start and the first Updates, one second at the fixed 1/30-second step.
Host.Step(30);
Report("scene loaded");

GameManager.Instance.StartGame();
Host.Step();
Report("Play pressed");

bool turned = false;
for (int i = 0; i < 12; i++)
{
    PlatformerCreator row = GameScene.Climb().transform.parent.GetComponent<PlatformerCreator>();
    Report("jumped up a row");
    // row is null when the landing was on the hand-made section, which has no PlatformerCreator.
    // turned limits the wall bump to one.
    if (!turned && row && row.wallRight.activeSelf)
    {
        GameScene.Touch(row.wallRight);
        turned = true;
        Console.WriteLine("-- ran into the right wall; going right: " + GameManager.Instance.player.GetComponent<PlayerController>().isGoRight);
    }
}

GameObject player = GameManager.Instance.player;
// 30 units below the camera's centre is past the 20-unit half-height of its view.
player.transform.position = Camera.main.transform.position - new Vector3(0, 30, 0);
Host.Step();
Report("fell out of view");

GameManager.Instance.RestartGame(0.5f);
Host.Step(40);
Report("Restart pressed");

Host.ReleaseKey(KeyCode.Escape);
Host.Step();
AlertPopup.Open.Answer(0);
Host.Step();
Console.WriteLine(Host.Quit ? "-- Yes pressed: the game has quit" : "-- the game is still running");

static void Report(string what)
{
    PlatformerGenerator generator = PlatformerGenerator.Instance;
    Console.WriteLine($"-- {what}: state {GameManager.Instance.GameState}, level {generator.level}, " +
        $"rows {UnityEngine.Object.FindObjectsOfType(typeof(PlatformerCreator)).Length} up to y {generator.topPos.y:F1}, " +
        $"score {ScoreManager.Instance.Score}, coins {CoinManager.Instance.Coins}, camera y {Camera.main.transform.position.y:F1}");
}
