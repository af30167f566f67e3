/*
 * Shows the level, stage points, pieces left and score as texts, and switches the menu, the
 * game-over screen and the second-chance button on and off; the button handlers pass on to
 * GameController and AdvManager. canUseSecondChanceButton decides at each game over whether the
 * second-chance button shows, and secondChanceUsed clears it, so the button stays hidden until
 * something sets the flag again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen texts and the menu, game-over and second-chance screens, with the handlers of their
/// buttons.
/// </summary>
public class UIController : MonoBehaviour
{
    public static UIController instance;
    public Text levelText;
    public Text levelPointsText;
    public Text remainingCountText;
    public Text scoreText;
    public GameObject mainMenu;
    public GameObject gameOverScreen;
    public GameObject secondChanceButton;
    public bool canUseSecondChanceButton;
    int levelPointCount;

    private void Awake()
    {
        instance = this;
    }

    public void SetLevelText(int level)
    {
        levelText.text = "Level " + level;
    }

    public void SetLevelPoints(int stageCount)
    {
        levelPointCount = stageCount;
        SetLevelStation(0);
    }

    /// <summary>
    /// Reached stations show as '*', the rest of the level's stage points as 'o'.
    /// </summary>
    public void SetLevelStation(int station)
    {
        // SetLevelPoints must run first, and station must stay between 0 and levelPointCount: with
        // 2 points, station 1 gives "Stages *o", while a station above the count gives a negative
        // length, on which the string constructor throws.
        levelPointsText.text = "Stages " + new string('*', station) + new string('o', levelPointCount - station);
    }

    public void SetRemainingCountText(int count, int station)
    {
        remainingCountText.text = "Stage " + station + ": " + count + " left";
    }

    public void ChangeScoreText(int score)
    {
        scoreText.text = "Score " + score;
    }

    public void GameOver()
    {
        gameOverScreen.SetActive(true);
        secondChanceButton.SetActive(canUseSecondChanceButton);
    }

    public void GoToMainMenu()
    {
        gameOverScreen.SetActive(false);
        mainMenu.SetActive(true);
        // Every return to the menu also asks AdvManager for an ad.
        AdvManager.instance.showAd();
    }

    public void secondChanceUsed()
    {
        canUseSecondChanceButton = false;
        gameOverScreen.SetActive(false);
        GameController.instance.secondChanceUsed();
    }

    public void Play()
    {
        mainMenu.SetActive(false);
        GameController.instance.StartGame();
    }

    public void SecondChance()
    {
        AdvManager.instance.ShowIncentivizedAdForSecondChance();
    }

    public void Restart()
    {
        GoToMainMenu();
        // The menu shows first, then the current level is set up again.
        GameController.instance.SetupCurrentLevel();
    }
}
