using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Player manager beside GameManager: joins players through the PlayerInputManager, fills the lobby
/// slots and hands each boat its level, position and controls.
/// </summary>
[RequireComponent(typeof(PlayerInputManager))]
public class PlayerInputManagerController : MonoBehaviour
{
    public static PlayerInputManagerController instance;

    /// <summary>
    /// Boat colour by player number.
    /// </summary>
    [SerializeField]
    private Color[] playerColors;

    private PlayerInputManager playerInputManager;
    /// <summary>
    /// A player's number is its place here, so later players move up one when a player leaves.
    /// </summary>
    private List<PlayerInput> players = new List<PlayerInput>();

    public int numberOfPlayers
    {
        get { return players.Count; }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The first instance wins.
        if (instance == null)
        {
            instance = this;
        }
        playerInputManager = GetComponent<PlayerInputManager>();
    }

    public void TogglePlayersCanJoin(bool canJoin)
    {
        if (canJoin)
        {
            playerInputManager.EnableJoining();
        }
        else
        {
            playerInputManager.DisableJoining();
        }
    }

    /// <summary>
    /// Sent by the PlayerInputManager once it has instantiated the joining player's boat.
    /// </summary>
    private void OnPlayerJoined(PlayerInput playerInput)
    {
        players.Add(playerInput);
        int playerNumber = players.Count - 1;
        playerInput.GetComponent<BoatController>().SetBoatColor(playerColors[playerNumber]);

        GameObject lobbyObject = GameObject.FindGameObjectWithTag("Lobby");
        if (lobbyObject == null)
        {
            Debug.LogError("Unable to find GameObject tagged with Lobby");
            return;
        }
        LobbySlotController[] slots = lobbyObject.GetComponentsInChildren<LobbySlotController>();
        slots[playerNumber].SetControllerImage(playerInput.devices[0] is Gamepad ? ControllerType.Controller : ControllerType.Keyboard);
    }

    public void RemovePlayer(int playerNumber)
    {
        Destroy(players[playerNumber].gameObject);
        players.RemoveAt(playerNumber);
    }

    public void DestroyPlayers()
    {
        foreach (PlayerInput player in players)
        {
            Destroy(player.gameObject);
        }
        players.Clear();
    }

    public void SetPlayerPosition(int index, Transform transform)
    {
        players[index].transform.position = transform.position;
    }

    /// <summary>
    /// Boats outlive their scene, so each new level hands them its wind, HUD and sounds.
    /// </summary>
    public void SetupPlayersForLevel()
    {
        SwitchToPlayerControls();
        for (int i = 0; i < players.Count; i++)
        {
            players[i].GetComponent<BoatController>().GetLevelAssets(i);
        }
    }

    public void SwitchToPauseMenuControls()
    {
        SwitchActionMaps("PauseMenu");
    }

    public void SwitchToPlayerControls()
    {
        SwitchActionMaps("Player");
    }

    private void SwitchActionMaps(string actionMapName)
    {
        foreach (PlayerInput player in players)
        {
            player.SwitchCurrentActionMap(actionMapName);
        }
    }
}
