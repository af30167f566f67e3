/*
 * Runs a level: it picks the level data, builds a stack of pieces for each stage, arranges the
 * rings and tracks which of up to three stations the player is at. Each ball hit removes the
 * bottom piece and drops the rest. When the stack empties, the player either moves on, with
 * PlayerReachedPoint building the next stage, or, on the last stage, the saved level goes up and
 * the game reloads after a delay. The static gameState and CanShoot are shared with other scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class GameController : MonoBehaviour
{
    public static GameController instance;
    public GameObject parca;
    public GameObject parca2;
    List<GameObject> parcaListesi;
    int station;
    /// <summary>
    /// Set to true once a stack is built and to false when it empties.
    /// </summary>
    public static bool CanShoot;
    public LevelController levelController;

    public static GameState gameState;

    LevelInfo currentLevelInfo;

    int score;
    
    

    public int CurrentLevel
    {
        get => PlayerPrefs.GetInt("lastLevel", 1);
        set => PlayerPrefs.SetInt("lastLevel", value);
    }
    private void Awake()
    {
        instance = this;
        CanShoot = false;
        parcaListesi = new List<GameObject>();
        
    }

    private void Start()
    {
        GameAnalytics.Initialize();
        SetupCurrentLevel();

    }

    public void secondChanceUsed()
    {
        // Restoring InGame lets GameOver act again on a later hit.
        gameState = GameState.InGame;
        BlockController.instance.innerCircle.continueRotation();
        BlockController.instance.outerCircle.continueRotation();
    }
    

    /// <summary>
    /// The vertical gap between stacked pieces, also used to drop them after a removal.
    /// </summary>
    float diffY = .11f;
    
    public void SetupCurrentLevel()
    {
        score = 0;
        if (CurrentLevel > levelController.levels.Count)
        {
            // Levels past the end of the list wrap round: with 5 levels, level 7 uses index 6 % 5
            // = 1, the second level.
            currentLevelInfo = levelController.levels[(CurrentLevel - 1) % levelController.levels.Count];
        }
        else
        {
            currentLevelInfo = levelController.levels[CurrentLevel - 1];
        }

        float rotationToSecondPlatform = 0;
        float rotationToThirdPlatform = 0;
        // Only the first two stages' rotationToNextStage are used, as the second and third
        // platform angles.
        for (int i = 0; i < currentLevelInfo.stages.Count; i++)
        {
            if (i == 0)
            {
                rotationToSecondPlatform = currentLevelInfo.stages[i].rotationToNextStage;
            }
            else if (i == 1)
            {
                rotationToThirdPlatform = currentLevelInfo.stages[i].rotationToNextStage;
            }
        }

        // A two-stage level passes 0 as the third angle, which makes PlatformController hide the
        // last platform.
        if (currentLevelInfo.stages.Count == 2)
        {
            rotationToThirdPlatform = 0;
        }

        // station must be 1 before SetupTower runs, because it indexes stages[station - 1].
        station = 1;
        UIController.instance.SetLevelPoints(currentLevelInfo.stages.Count);
        
        PlatformController.instance.SetPlatforms(rotationToSecondPlatform, rotationToThirdPlatform);
        SetupTower(PlatformController.instance.point1.position);

        ThemeController.instance.ChooseRandomLevelBG(CurrentLevel);
        
        BlockController.instance.Yerlestir(PlatformController.instance.point1.position);
        BlockController.instance.arrangeBlocks(currentLevelInfo, station);
        UIController.instance.SetLevelStation(1);
        UIController.instance.SetLevelText(CurrentLevel);
        
        PlayerController.instance.GoToStartPosition();
    }
    
    public void StartGame()
    {
        PlayerController.instance.StartGame();
        station = 1;
        UIController.instance.canUseSecondChanceButton = true;
        gameState = GameState.InGame;

    }

    private void Update()
    {
        // Pressing Z erases all PlayerPrefs, including the saved level and the ads consent flag.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            PlayerPrefs.DeleteAll();
        }
    }

    public void SetupTower(Vector3 position)
    {
        Debug.Log("station: " + station);
        ThemeController.instance.ChooseRandomThemeForOneLevel(CurrentLevel);
        int count = currentLevelInfo.stages[station - 1].towerCount;
        Debug.Log("count: " + count);

        float startHeight = 5.18f;

        // Old pieces are removed before building, so the list holds only this stage's stack.
        DestroyAllTowers();
        for (int i = 0; i < count; i++)
        {
            GameObject _parca = Instantiate(i % 2 == 0 ? parca : parca2);
            // Piece i sits at 5.18 + i * 0.11, so a count of 3 gives heights of 5.18, 5.29 and
            // 5.40. Pieces alternate between the two prefabs.
            _parca.transform.position = new Vector3(position.x, startHeight + i * diffY, position.z);
            parcaListesi.Add(_parca);
        }
        UIController.instance.SetRemainingCountText(count, station);
        CanShoot = true;
    }

    public void DestroyParca()
    {
        if (parcaListesi.Count <= 0)
            return;


        
        if (parcaListesi.Count > 0)
        {
            // Each piece is worth the current level number, so on level 3 it adds 3.
            score += CurrentLevel;
            UIController.instance.ChangeScoreText(score);
            // The coroutine gets the object before it leaves the list, so its fade and destroy
            // still run.
            StartCoroutine(DestroyParcaAfterAnim(parcaListesi[0]));
            parcaListesi.RemoveAt(0);
            UIController.instance.SetRemainingCountText(parcaListesi.Count, station);
            // Index 0 is the bottom piece. Lowering the rest by diffY keeps the stack resting on
            // the same base.
            foreach (var item in parcaListesi)
            {
                item.transform.position -= new Vector3(0, diffY, 0);
            }
        }

        if (parcaListesi.Count <= 0)
        {
            CanShoot = false;

            if (station == currentLevelInfo.stages.Count)
            {
                Debug.Log("level passed");
                
                CurrentLevel++;
                StartCoroutine(StartGameWithDelay());
                
            }
            else
            {
                // The rings stop and hide while the player travels, and PlayerReachedPoint resumes
                // them.
                BlockController.instance.innerCircle.StopRotation();
                BlockController.instance.outerCircle.StopRotation();

                if (station == 1)
                {
                    
                    PlayerController.instance.GoToPoint(PlatformController.instance.point2.position,PlatformController.instance.point1.position);
                }
                else if (station == 2)
                {
                    PlayerController.instance.GoToPoint(PlatformController.instance.point3.position,PlatformController.instance.point2.position);
                }
                
                // station is raised after the move starts, so PlayerReachedPoint sees the station
                // being arrived at.
                station++;
            }
        }
    }

    IEnumerator DestroyParcaAfterAnim(GameObject parcaForDestroy)
    {
        // The piece animates for 0.125 s, then its alpha fades to 0 over another 0.125 s before it
        // is destroyed.
        parcaForDestroy.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(.125f);
        
        var currentColor = parcaForDestroy.GetComponent<MeshRenderer>().material.color;
        parcaForDestroy.GetComponent<MeshRenderer>().material.DOColor(new Color(currentColor.r,currentColor.g,currentColor.b,0),.125f);
        yield return new WaitForSeconds(.125f);
        Destroy(parcaForDestroy);
        
    }
    
    public void PlayerReachedPoint()
    {
        Debug.Log("player reached: " + station);
        gameState = GameState.InGame;
        // DestroyParca has already advanced station, so 2 means the player reached point2 and gets
        // stage 2's tower and rings.
        if (station == 2)
        {
            SetupTower(PlatformController.instance.point2.position);
            BlockController.instance.Yerlestir(PlatformController.instance.point2.position);
            BlockController.instance.arrangeBlocks(currentLevelInfo,station);
            UIController.instance.SetLevelStation(station);
        }    
        
        else if (station == 3)
        {
            SetupTower(PlatformController.instance.point3.position);
            BlockController.instance.Yerlestir(PlatformController.instance.point3.position);
            BlockController.instance.arrangeBlocks(currentLevelInfo,station);
            UIController.instance.SetLevelStation(station);
        }

        
        // Brings back rings that StopRotation hid. A ring whose stage speed is below 1 stays
        // hidden.
        BlockController.instance.innerCircle.continueRotation();
        BlockController.instance.outerCircle.continueRotation();
    }

    public void GameOver()
    {
        // The state guard makes repeated collisions end the game only once.
        if (gameState == GameState.InGame)
        {
            gameState = GameState.Menu;

            Debug.Log("Game Over");
            BlockController.instance.innerCircle.StopRotation();
            BlockController.instance.outerCircle.StopRotation();
            DestroyAllBalls();
            
            UIController.instance.GameOver();
        }
    }

    void DestroyAllBalls()
    {
        List<BallScript> balls = new List<BallScript>(FindObjectsOfType<BallScript>());
        while (balls.Count > 0)
        {
            Destroy(balls[0].gameObject);
            balls.RemoveAt(0);
        }
    }

    public void DestroyAllTowers()
    {
        while (parcaListesi.Count > 0)
        {
            Destroy(parcaListesi[0].gameObject);
            parcaListesi.RemoveAt(0);
        }
    }

    IEnumerator StartGameWithDelay()
    {
        // The next level is set up 1 second after the return to the main menu, and CurrentLevel
        // has already been raised by then.
        UIController.instance.GoToMainMenu();
        yield return new WaitForSeconds(1);
        SetupCurrentLevel();
    }
}
