/*
 * Acts as a persistent singleton that runs the scene flow: a timed loading wait, the main menu,
 * the co-op lobby, and a fixed list of levels loaded in order. Loading a level waits two seconds,
 * loads the scene and freezes time, then sets up the players. After that, Update steps a countdown
 * shown through the level's LevelStartController and unfreezes time at "Go!". Enemy boats report
 * themselves through AddEnemy and RemoveEnemy. When the count falls to zero the next level loads,
 * and going past the last level returns to the main menu. Player joining is switched on and off
 * through the PlayerInputManagerController on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem;

[RequireComponent(typeof(PlayerInputManagerController))]
public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    /// <summary>
    /// Also read by LoadingScreenController, so its slider fills over the same time this manager
    /// waits.
    /// </summary>
    public const float LOAD_TIME = 3f;

    private PlayerInputManagerController playerInputManagerController;
    /// <summary>
    /// Counts up as enemy boats start, and is reset to 0 before each level load.
    /// </summary>
    private int enemiesInScene;
    private string[] levelNames = new string[] {"Level1", "Level2", "Level3", "Level4"};
    private string currentLevelName = string.Empty;
    /// <summary>
    /// Starts at -1 before any level; LoadNextLevel adds one to it.
    /// </summary>
    private int currentLevelIndex = -1;
    private GameManagerStates currentState;
    /// <summary>
    /// Any value other than Done makes Update run the countdown.
    /// </summary>
    private StartGameState startingState = StartGameState.Done;
    /// <summary>
    /// Countdown timer in unscaled seconds, reset to 0 at each stage.
    /// </summary>
    private float currentTime = 0;
    private LevelStartController levelStartController;


    // Start is called before the first frame update
    void Start()
    {
        // A duplicate manager deactivates itself and returns before DontDestroyOnLoad and before
        // the loading wait starts.
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            //Couldnt destroy immediately for some reason
            gameObject.SetActive(false);
            return;
        }
        DontDestroyOnLoad(gameObject);
        
        playerInputManagerController = GetComponent<PlayerInputManagerController>();

        //Send to loading screen
        StartCoroutine(LoadGame());
    }

    IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(LOAD_TIME);
        LoadMainMenu();
    }

    // Update is called once per frame
    void Update()
    {
        if (startingState != StartGameState.Done)
        {
            LevelStartRoutine();
        }
    }

    private void LevelStartRoutine()
    {
        // The controller is looked up lazily because it lives in the newly loaded level scene;
        // until it is found, an error is logged and the lookup is tried again each frame.
        if (levelStartController == null)
        {
            GameObject levelStartObject = GameObject.FindGameObjectWithTag("LevelStart");
            if (levelStartObject == null)
            {
                Debug.LogError("Unable to find GameObject tagged with LevelStart");
                return;
            }
            levelStartController = levelStartObject.GetComponent<LevelStartController>();

            if (levelStartController == null)
            {
                Debug.LogError("Unable to find LevelStartController");
                return;
            }
        }

        // Unscaled time is used because Time.timeScale is 0 for the whole countdown.
        currentTime += Time.unscaledDeltaTime;
        // Stage lengths: objective 2 seconds, "Ready?" 1, "3" 1, "2" 1, "1" 0.5 and "Go!" 0.5,
        // about 6 seconds in total.
        if (startingState == StartGameState.DisplayObjective)
        {
            if (currentTime > 2)
            {
                currentTime = 0;
                startingState = StartGameState.StartCountDown;
                levelStartController.SetText("Ready?");
            }
            return;
        }
        else if (startingState == StartGameState.StartCountDown)
        {
            if (currentTime > 1)
            {
                currentTime = 0;
                startingState = StartGameState.Three;
                levelStartController.SetText("3");
            }
        }

        if (startingState == StartGameState.Three)
        {
            if (currentTime > 1)
            {
                currentTime = 0;
                startingState = StartGameState.Two;
                levelStartController.SetText("2");
            }
        }

        if (startingState == StartGameState.Two)
        {
            if (currentTime > 1)
            {
                currentTime = 0;
                startingState = StartGameState.One;
                levelStartController.SetText("1");
            }
        }

        if (startingState == StartGameState.One)
        {
            if (currentTime > 0.5f)
            {
                currentTime = 0;
                startingState = StartGameState.Go;
                levelStartController.SetText("Go!");
            }
        }

        if (startingState == StartGameState.Go)
        {
            if (currentTime > 0.5f)
            {
                currentTime = 0;
                startingState = StartGameState.Done;
                // Game time resumes only when the countdown finishes.
                Time.timeScale = 1;
                levelStartController.SetText("");
                // The reference is cleared so that the next level looks up its own controller.
                levelStartController = null;
            }
        }


    }

    public void StartCoop()
    {
        LoadLevelIndex(0);
        currentState = GameManagerStates.Game;
    }

    /// <summary>
    /// The 0.5s wait after freezing time is realtime, so players are set up during the countdown.
    /// </summary>
    IEnumerator WaitForLevel()
    {
        // This wait uses scaled time and runs before time is frozen below.
        yield return new WaitForSeconds(2f);
        SceneManager.LoadScene(currentLevelName);
        // Setting the state starts the countdown, which keeps retrying until the new scene's
        // LevelStart object can be found.
        startingState = StartGameState.DisplayObjective;

        playerInputManagerController.TogglePlayersCanJoin(false);
        Time.timeScale = 0;
        yield return new WaitForSecondsRealtime(0.5f);
        playerInputManagerController.SetupPlayersForLevel();
        DisplayObjectiveFadeOut();
    }

    private void DisplayObjectiveFadeOut()
    {
    }

    private void DisplayStatsFadeOut()
    {
    }

    private void LoadLevelIndex(int index)
    {
        // An index out of range counts as victory: after Level4 (index 3), LoadNextLevel passes 4
        // and OnVictory returns to the menu.
        if (index >= 0 && index < levelNames.Length)
        {
            currentLevelName = levelNames[index];
            currentLevelIndex = index;
            StartCoroutine(WaitForLevel());
            return;
        }

        OnVictory();
    }

    public GameManagerStates GetState()
    {
        return currentState;
    }

    public void ReloadCurrentLevel()
    {
        // Time is unfrozen first because this can be called from the paused menu.
        Time.timeScale = 1;
        // The reloaded level counts its enemies again.
        enemiesInScene = 0;
        LoadLevelIndex(currentLevelIndex);
    }

    private void LoadNextLevel()
    {
        currentLevelIndex += 1;
        enemiesInScene = 0;
        LoadLevelIndex(currentLevelIndex);
    }

    public void LoadMainMenu()
    {
        // Stopping coroutines cancels any pending level load or lobby wait before the menu loads.
        StopAllCoroutines();
        StartCoroutine(LoadMainMenuAsync());
        enemiesInScene = 0;
    }

    public IEnumerator LoadMainMenuAsync()
    {
        // Waits one frame before tearing down the players and switching scenes.
        yield return null;
        playerInputManagerController.TogglePlayersCanJoin(false);
        DestroyAllPlayers();
        SceneManager.LoadScene("MainMenu");
        Time.timeScale = 1;
        // Clears any countdown that was running, so Update stops stepping it.
        startingState = StartGameState.Done;
        currentState = GameManagerStates.MainMenu;
    }

    public void LoadCoopLobby()
    {
        SceneManager.LoadScene("MultiplayerLobby");
        StartCoroutine(LoadCoopLobbyDelayed());
    }

    private IEnumerator LoadCoopLobbyDelayed()
    {
        // Polls each frame until the lobby scene's Lobby-tagged object exists.
        while(GameObject.FindGameObjectWithTag("Lobby") == null)
        {
            //Wait for lobby and try again
            yield return null;
        }
        // Joining opens only after the frame ends, once the lobby has finished setting up.
        yield return new WaitForEndOfFrame();
        currentState = GameManagerStates.Lobby;
        playerInputManagerController.TogglePlayersCanJoin(true);
    }

    private void OnAllPlayersDestroyed()
    {
        Debug.Log("This show should a defeat screen with an option to restart, main menu, continue for $5,000");
    }

    private void OnVictory()
    {
        Debug.Log("Nice");
        LoadMainMenu();
    }

    private void OnAllEnemiesDefeated()
    {
        Debug.Log("This should show statistics on a loading screen..\nPress A to continue.. etc.");

        LoadNextLevel();
    }

    private void UnloadCurrentSceneWind()
    {
        //Find Wind Controller for level and unload before destroying
        GameObject levelWind = GameObject.FindGameObjectWithTag("LevelWind");
        Destroy(levelWind);
    }
    public void EnableJoining()
    {
        playerInputManagerController.TogglePlayersCanJoin(true);
    }

    public void DisableJoining()
    {
        playerInputManagerController.TogglePlayersCanJoin(false);
    }

    public void UnJoinPlayer(int playerNumber)
    {
        // Only negative numbers are rejected here; any upper bound is left to RemovePlayer.
        if (playerNumber < 0)
        {
            Debug.LogError($"{playerInputManagerController.numberOfPlayers}, Max is {playerInputManagerController.numberOfPlayers}");
            return;
        }
        playerInputManagerController.RemovePlayer(playerNumber);
    }

    public void DestroyAllPlayers()
    {
        playerInputManagerController.DestroyPlayers();
    }

    public void AddEnemy()
    {
        enemiesInScene += 1;
    }

    public void RemoveEnemy()
    {
        enemiesInScene -= 1;
        // Example: with 3 enemies registered, the third death brings the count to 0 and loads the
        // next level.
        if (enemiesInScene <= 0)
        {
            LoadNextLevel();
        }
    }

    public void SetPlayerPosition(int index, Transform transform)
    {
        // Indices at or above the joined player count are ignored, so extra spawn points do
        // nothing.
        if(index < 0 || index >= playerInputManagerController.numberOfPlayers)
        {
            return;
        }

        playerInputManagerController.SetPlayerPosition(index, transform);
    }
}
