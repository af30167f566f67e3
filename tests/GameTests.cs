/*
 * Drives the whole game through the host's typed commands under xUnit and checks screen text,
 * positions, ring angles, saved prefs and the ad and analytics log lines. Start clears saved prefs
 * and the static game state, sends console output to a per-test writer, then builds the scene and
 * runs its first frame, so each test begins from a fresh level. Hit removes stack pieces by
 * calling DestroyParca directly instead of flying balls. Parallel runs are turned off because the
 * engine scene, the game's statics, the console and the prefs file are shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the scene as the start does and drives it with the start's commands.</summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test reads only its own output.
    /// </summary>
    StringWriter output = new StringWriter();

    void Start(int level = 1, params string[] commands)
    {
        // Clears lastLevel and GDPR_DONE from memory and from the prefs file, so earlier tests or
        // runs leave no saved level or consent behind.
        PlayerPrefs.DeleteAll();
        if (level > 1)
            PlayerPrefs.SetInt("lastLevel", level);
        // gameState is static and Scene.Build does not reset it, so a test after one that ended
        // mid-run would otherwise start InGame.
        GameController.gameState = GameState.Menu;
        // Redirected before Build so the ad and analytics lines logged during startup are caught.
        Console.SetOut(output);
        Scene.Build();
        Scene.Frames(1);
        Run(commands);
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Scene.Run(command);
    }

    /// <summary>Hits the stack as a ball does, then waits while the player walks on.</summary>
    static void Hit(int pieces, string then = "wait 1.2")
    {
        for (int i = 0; i < pieces; i++)
            GameController.instance.DestroyParca();
        Run(then);
    }

    static UIController UI => UIController.instance;
    static Blocks Inner => BlockController.instance.innerCircle;
    static Blocks Outer => BlockController.instance.outerCircle;
    static GameObject[] Pieces => Object.FindObjectsOfType<Animation>().Select(a => a.gameObject).ToArray();
    static BallScript[] Balls => Object.FindObjectsOfType<BallScript>();
    /// <summary>
    /// Indices of ring blocks whose own flag is on, out of the 24 that Ring builds.
    /// </summary>
    static int[] Open(Blocks ring) => Enumerable.Range(0, 24).Where(i => ring.transform.GetChild(i).gameObject.activeSelf).ToArray();

    [Fact]
    public void LevelSetupBuildsTheSavedLevelsFirstStage()
    {
        Start();
        // Level 1 has two stage points and three pieces in its first stage; the game-over screen
        // is hidden, so it is not listed.
        Assert.Equal("screen: Level 1 | Stages *o | Stage 1: 3 left | Score 0 | MENU (play)", Scene.Screen());
        Assert.Equal(new[] { 5.18, 5.29, 5.4 }, Pieces.Select(p => Math.Round(p.transform.position.y, 2)));
        // point2 sits 8 local units along z from point1, so if point1 stays at the origin, x = 8 ·
        // sin 30° = 4 means point1 was turned 30 degrees.
        Assert.Equal(4, PlatformController.instance.point2.position.x, 0.01);
        Assert.False(PlatformController.instance.lastStage.activeSelf);
        Assert.Equal(5.1f, Inner.transform.position.y);
        Assert.Equal(-4, PlayerController.instance.transform.position.z);
    }

    [Fact]
    public void LevelsWrapPastTheEndAndThreeStagesShowTheLastPlatform()
    {
        // The saved level 5 still shows as Level 5, with three stage points, and lastStage is
        // active.
        Start(5);
        Assert.StartsWith("screen: Level 5 | Stages *oo | Stage 1: 3 left", Scene.Screen());
        Assert.True(PlatformController.instance.lastStage.activeSelf);
    }

    [Fact]
    public void PlayStartsTheRun()
    {
        Start(1, "play");
        Assert.Equal(GameState.InGame, GameController.gameState);
        Assert.True(UI.canUseSecondChanceButton);
        Assert.False(UI.mainMenu.activeSelf);
    }

    [Fact]
    public void TapShootsABallAtTheStack()
    {
        Start(1, "tap");
        Assert.Empty(Balls);
        Run("play", "tap");
        // The player stands at z -4 and aims straight at point1, so the ball's whole velocity of
        // 10 lies along z.
        Assert.Equal(10, Assert.Single(Balls).GetComponent<Rigidbody>().velocity.z, 0.001);
    }

    [Fact]
    public void NoBallWhileWalkingOrAfterGameOver()
    {
        Start(1, "play");
        // Clearing stage 1 starts the one-second walk, during which a tap makes no ball; after
        // wait 1.2 the walk is over.
        Hit(3, "tap");
        Assert.Empty(Balls);
        Run("wait 1.2", "tap", "wait 0.02");
        Assert.Single(Balls);
        GameController.instance.GameOver();
        Run("tap");
        Assert.Empty(Balls);
    }

    [Fact]
    public void BallHittingTheStackRemovesTheBottomPiece()
    {
        // 0.8 seconds is 40 frames; by then the ball has reached the stack and is gone, and the
        // two pieces left sit at the two lowest heights.
        Start(1, "play", "tap", "wait 0.8");
        Assert.Equal("screen: Level 1 | Stages *o | Stage 1: 2 left | Score 1", Scene.Screen());
        Assert.Equal(new[] { 5.18, 5.29 }, Pieces.Select(p => Math.Round(p.transform.position.y, 2)));
        Assert.Empty(Balls);
    }

    [Fact]
    public void HitsAddTheLevelAndAHitOnAnEmptyStackIsIgnored()
    {
        Start(3, "play");
        // On level 3 one hit scores 3; 0.26 seconds (13 frames) later, the first piece found has
        // faded to alpha 0.
        Hit(1, "wait 0.26");
        Assert.Equal(0, Pieces[0].GetComponent<MeshRenderer>().material.color.a);
        Assert.Equal("Score 3", UI.scoreText.text);
        // With the towers gone, a further hit changes neither the score nor the count left.
        GameController.instance.DestroyAllTowers();
        Hit(1);
        Assert.Equal("Score 3", UI.scoreText.text);
        Assert.Equal("Stage 1: 3 left", UI.remainingCountText.text);
    }

    [Fact]
    public void ClearingAStageWalksToTheNextPlatform()
    {
        Start(1, "play");
        // One frame after the last piece falls, both rings are hidden.
        Hit(3, "wait 0.02");
        Assert.False(Inner.gameObject.activeSelf || Outer.gameObject.activeSelf);
        Run("wait 1.2");
        Assert.Equal("screen: Level 1 | Stages ** | Stage 2: 4 left | Score 3", Scene.Screen());
        // point1 to point2 is 8 units and the player stops 4 short, which is halfway: with point2
        // at x 4, the player ends at x 2.
        Assert.Equal(2, PlayerController.instance.transform.position.x, 0.01);
        Assert.Equal(4, Inner.transform.position.x, 0.01);
        Assert.True(Inner.gameObject.activeSelf && Outer.gameObject.activeSelf);
    }

    [Fact]
    public void ClearingALevelSavesTheNextAndSetsItUp()
    {
        Start(1, "play");
        Hit(3);
        // Level 1's second stage has four pieces; clearing it saves level 2 and shows the menu at
        // once, and one second later level 2 is set up.
        Hit(4, "wait 0.02");
        Assert.Equal(2, PlayerPrefs.GetInt("lastLevel", 1));
        Assert.True(UI.mainMenu.activeSelf);
        Run("wait 1");
        Assert.StartsWith("screen: Level 2 | Stages *oo | Stage 1: 3 left |", Scene.Screen());
    }

    [Fact]
    public void HittingABlockEndsTheRunOnce()
    {
        // A tap after 0.8 seconds sends the ball into a ring block, which ends the run.
        Start(1, "play", "wait 0.8", "tap", "wait 0.6");
        Assert.Equal(GameState.Menu, GameController.gameState);
        Assert.False(Inner.gameObject.activeSelf || Outer.gameObject.activeSelf);
        Assert.Empty(Balls);
        Assert.True(UI.gameOverScreen.activeSelf && UI.secondChanceButton.activeSelf);
        // A second GameOver with the screen hidden leaves it hidden, so game over takes effect
        // only once per run.
        UI.gameOverScreen.SetActive(false);
        GameController.instance.GameOver();
        Assert.False(UI.gameOverScreen.activeSelf);
    }

    [Fact]
    public void SecondChanceResumesAndRestartSetsTheLevelUpAgain()
    {
        // The first ball takes a piece; the second, fired 0.8 seconds later, hits a block; then
        // second resumes the run with the rings back.
        Start(1, "play", "tap", "wait 0.6", "wait 0.2", "tap", "wait 0.6", "second");
        Assert.Equal(GameState.InGame, GameController.gameState);
        Assert.True(Inner.gameObject.activeSelf && Outer.gameObject.activeSelf);
        Assert.False(UI.gameOverScreen.activeSelf);
        GameController.instance.GameOver();
        Assert.False(UI.secondChanceButton.activeSelf);
        Run("restart");
        Assert.StartsWith("screen: Level 1 | Stages *o | Stage 1: 3 left |", Scene.Screen());
        Assert.True(UI.mainMenu.activeSelf);
        Assert.Equal(3, Pieces.Length);
        Assert.Equal(-4, PlayerController.instance.transform.position.z);
    }

    [Fact]
    public void SecondChanceWaitsForARewardedAdAndRunsOnce()
    {
        Start(1, "play");
        GameController.instance.GameOver();
        // With no rewarded ad ready, second does not resume; fetching and showing one does, and
        // showing again after the next game over does not.
        HZIncentivizedAd.available = false;
        Run("second");
        Assert.Equal(GameState.Menu, GameController.gameState);
        AdvManager.instance.fetchIncentivizedAd();
        AdvManager.instance.showIncentivizedAd();
        Assert.Equal(GameState.InGame, GameController.gameState);
        GameController.instance.GameOver();
        AdvManager.instance.showIncentivizedAd();
        Assert.Equal(GameState.Menu, GameController.gameState);
    }

    [Fact]
    public void RingsShowTheListedBlocksAndTurnAtTheirSpeed()
    {
        Start();
        Assert.Equal(new[] { 0, 6, 12, 18 }, Open(Inner));
        Assert.Equal(new[] { 3, 9, 15, 21 }, Open(Outer));
        Run("wait 1");
        // One second is 50 frames: 61.2 / 50 gives the inner ring 1.224 degrees a frame, and -45.9
        // / 50 gives the outer ring -0.918.
        Assert.Equal(61.2, Inner.transform.localEulerAngles.y, 0.01);
        Assert.Equal(-45.9, Outer.transform.localEulerAngles.y, 0.01);
    }

    [Fact]
    public void SwingingRingsAreOffsetByFifteenWhenABlockIsOpen()
    {
        // Level 3's inner ring is expected at 54 degrees after 13 seconds, which is 650 frames.
        Start(3, "wait 13");
        Assert.Equal(54, Inner.transform.localEulerAngles.y, 0.01);
    }

    [Fact]
    public void ARingSlowerThanOneStaysHiddenAtItsPlatformAndAfterASecondChance()
    {
        Start(2, "play");
        Hit(3);
        Hit(4);
        // At level 2's second stage, the outer ring keeps its open blocks yet stays hidden, and a
        // second chance does not show it.
        Assert.Equal(new[] { 3, 9, 15, 21 }, Open(Outer));
        Assert.False(Outer.gameObject.activeSelf);
        Assert.True(Inner.gameObject.activeSelf);
        GameController.instance.GameOver();
        Run("second");
        Assert.False(Outer.gameObject.activeSelf);
        Assert.True(Inner.gameObject.activeSelf);
    }

    [Fact]
    public void AdsStartWithBannerConsentAndRewardedAd()
    {
        Start();
        Assert.Contains("[ads] banner at bottom", output.ToString());
        Assert.Contains("[ads] GDPR consent: True", output.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("GDPR_DONE", 0));
        Assert.True(AdvManager.instance.isIncentivizedAvailable());
        output.GetStringBuilder().Clear();
        // Rebuilt without clearing prefs, GDPR_DONE is still 1, so consent is not asked again.
        Scene.Build();
        Scene.Frames(1);
        Assert.DoesNotContain("GDPR", output.ToString());
    }

    [Fact]
    public void InterstitialsWait25SecondsAfterStartAnd45AfterAnAd()
    {
        // At 24.9 seconds no interstitial is allowed; after 0.1 more the level clear shows one,
        // and the next is allowed only 45 seconds later. A rewarded ad restarts that wait, and a
        // new rewarded ad is fetched.
        Start(1, "play", "wait 24.9");
        Assert.False(AdvManager.instance.canShowAd());
        Run("wait 0.1");
        Hit(3);
        Hit(4, "wait 44.9");
        Assert.Contains("[ads] interstitial shown", output.ToString());
        Assert.False(AdvManager.instance.canShowAd());
        Run("wait 0.1");
        Assert.True(AdvManager.instance.canShowAd());
        AdvManager.instance.showIncentivizedAd();
        Assert.False(AdvManager.instance.canShowAd());
        Assert.True(AdvManager.instance.isIncentivizedAvailable());
    }

    [Fact]
    public void KeyZWipesTheSavedLevelAndConsent()
    {
        Start(3, "key Z");
        Assert.Equal(0, PlayerPrefs.GetInt("lastLevel", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("GDPR_DONE", 0));
    }

    [Fact]
    public void ThemesAreChosenPerLevel()
    {
        Start(2);
        Color piece = Pieces[0].GetComponent<MeshRenderer>().material.color;
        Color background = ThemeController.instance.background.material.color;
        Hit(3);
        // Level 2's pieces keep one colour across its stages; level 1 gives another piece and
        // background colour, because the choice is seeded by the level.
        Assert.Equal(piece, Pieces[0].GetComponent<MeshRenderer>().material.color);
        Start(1);
        Assert.NotEqual(piece, Pieces[0].GetComponent<MeshRenderer>().material.color);
        Assert.NotEqual(background, ThemeController.instance.background.material.color);
    }

    [Fact]
    public void AnalyticsStartsWithTheGame()
    {
        Start();
        Assert.Contains("[analytics] GameAnalytics initialized", output.ToString());
    }
}
