/*
 * Pauses and resumes the game on request from a player number. Pausing freezes time, switches
 * player input to the pause-menu controls and shows the menu; resuming undoes all three. After
 * each toggle, further presses are ignored for one second of real time, counted in Update.
 * Resuming is allowed only for the player who paused or for player 0.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem;

public class PauseMenuScript : MonoBehaviour
{
    [SerializeField]
    private GameObject pauseMenuObject;

    private bool isPaused;
    private int playerPaused;
    /// <summary>
    /// Seconds of real time after a toggle during which Pause ignores every call.
    /// </summary>
    private float timeGap = 1;
    private float currentTime;
    private bool pausePressed;
    private int selectedIndex;

    // Start is called before the first frame update
    void Start()
    {
        if (pauseMenuObject == null)
        {
            Debug.LogError("Incorrectly configured pause menu. Gameobject must be referenced");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (pausePressed)
        {
            // Unscaled time keeps this cooldown running while the game is paused at timeScale 0.
            currentTime += Time.unscaledDeltaTime;
            if (currentTime > timeGap)
            {
                pausePressed = false;
                currentTime = 0;
            }
        }
    }

    public void RestartLevel()
    {
        GameManager.instance.ReloadCurrentLevel();
    }

    public void QuitToMainMenu()
    {
        GameManager.instance.LoadMainMenu();
    }

    private void EnableMenu()
    {
        pauseMenuObject.SetActive(true);
    }

    private void DisableMenu()
    {
        pauseMenuObject.SetActive(false);
    }

    private void TogglePlayerInputsOff()
    {
        //Switch InputActionAsset to PauseMenu InputActionAsset
        PlayerInputManagerController.instance.SwitchToPauseMenuControls();
    }

    private void TogglePlayerInputsOn()
    {
        PlayerInputManagerController.instance.SwitchToPlayerControls();
    }

    public void Pause(int playerNumber)
    {
        if (pausePressed)
            return;
        
        if (isPaused)
        {
            // Example: if player 2 paused, player 1's press does nothing, while a press from
            // player 0 or player 2 resumes the game.
            if (playerNumber == playerPaused || playerNumber == 0)
            {
                TogglePlayerInputsOn();
                pausePressed = true;
                isPaused = false;
                Time.timeScale = 1;
                DisableMenu();
                return;
            }
        }

        // Reached while paused only by a player who may not resume, so that call is dropped.
        if (isPaused)
            return;

        TogglePlayerInputsOff();
        pausePressed = true;
        isPaused = true;
        playerPaused = playerNumber;
        Time.timeScale = 0;
        EnableMenu();
    }
}
