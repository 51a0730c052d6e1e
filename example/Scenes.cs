// The engine's part: the game's scenes, built in code with the objects, tags and serialized fields
// that the scripts look up, and registered by name with the stand-in's SceneManager.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code when Engine runs the Action registered for its name. Host reads the
/// Buttons and Enemies lists filled here to click buttons and to name enemy boats.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One figure sizes the join limit, the lobby slots, the HUD panels and the spawn points. The
    /// four player colours match it.
    /// </summary>
    public const int Players = 4;

    /// <summary>Every button built, with its command and click; one counts while it is shown.</summary>
    public static readonly List<(GameObject button, string command, Action click)> Buttons = new List<(GameObject, string, Action)>();
    /// <summary>The current level's enemy boats, e0 first.</summary>
    public static readonly List<BoatController> Enemies = new List<BoatController>();

    public static void Register()
    {
        // These names are the strings that SceneManager.LoadScene is given.
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("MultiplayerLobby", Lobby);
        for (int level = 1; level <= 4; level++)
        {
            // A copy made per iteration, because a C# for variable is shared, so lambdas capturing
            // level would all see 5 after the loop. Level N gets N enemies.
            int enemies = level;
            Engine.RegisterScene("Level" + level, () => Level(enemies));
        }
    }

    private static void Loading()
    {
        GameObject manager = Make("GameManager");
        GameAudioController audio = manager.AddComponent<GameAudioController>();
        // Each name is both the child AudioSource's name and the GameAudioController field it
        // fills. Engine.Set throws MissingFieldException for a name that no field has.
        foreach (string sound in new[] { "cannonFireSound", "cannonBallImpactBoatSound", "cannonBallImpactWaterSound", "cannonBallImpactGroundSound", "cannonReloadSound", "boatImpactBoatSound" })
            Engine.Set(audio, sound, Add<AudioSource>(Make(sound, manager)));

        // A prefab: inactive, kept across scene loads, and only copied when the PlayerInputManager
        // instantiates a joining player's boat.
        GameObject playerBoat = Engine.Asset(Make("PlayerBoat"));
        // "Player" is the action map that Host.Wait checks before it applies sticks.
        Add<PlayerInput>(playerBoat, "defaultActionMap", "Player");
        Boat(playerBoat, false);
        PlayerInputManager joining = manager.AddComponent<PlayerInputManager>();
        joining.playerPrefab = playerBoat;
        joining.maxPlayerCount = Players;
        Add<PlayerInputManagerController>(manager, "playerColors", new[] { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.8f, 0.3f), new Color(0.9f, 0.8f, 0.2f) });
        manager.AddComponent<GameManager>();

        GameObject screen = Make("LoadingScreen");
        Add<LoadingScreenController>(screen, "loadingSlider", Add<Slider>(Make("LoadingSlider", screen)));
    }

    private static void MainMenu()
    {
        GameObject menu = Make("MainMenu");
        Add<NavigatableMenu>(menu, "selectables", new[] { Button(menu, "Co-op", "coop", () => GameManager.instance.LoadCoopLobby()) });
        Background("MenuMusic", "MenuAmbience");
    }

    private static void Lobby()
    {
        // The "Lobby" tag is what PlayerInputManagerController looks up to fill the slots. Slots
        // are built in order, so the depth-first GetComponentsInChildren gives slot i to player i.
        GameObject lobby = Make("Lobby", null, "Lobby");
        for (int i = 0; i < Players; i++)
        {
            GameObject slot = Make("Slot" + i, lobby);
            Add<LobbySlotController>(slot, "controller", Icon(slot, "ControllerIcon"), "keyboard", Icon(slot, "KeyboardIcon"));
        }
        Button(lobby, "Start", "start", () => GameManager.instance.StartCoop());
    }

    /// <summary>Players sail with the wind from their spawn points on the right towards the
    /// enemies on the left, which head into it.</summary>
    private static void Level(int enemies)
    {
        // Cleared first, so "eK" names refer to this level's boats only.
        Enemies.Clear();
        GameObject levelStart = Make("LevelStart", null, "LevelStart");
        Add<LevelStartController>(levelStart, "text", Text(levelStart, $"Sink {enemies} enemy boat{(enemies == 1 ? "" : "s")}"));
        // An angle of 180 makes transform.right (-1, 0), so the wind blows left, from the spawn
        // points at x = 8 towards the enemies at x = -4.
        GameObject wind = Make("Wind", null, "LevelWind", 0, 0, 180);
        Add<WindController>(wind).magnitude = 2;

        GameObject hud = Make("Hud", null, "Hud");
        PlayerHudController[] panels = new PlayerHudController[Players];
        Transform[] spawnPoints = new Transform[Players];
        GameObject spawn = Make("PlayerSpawn");
        for (int i = 0; i < Players; i++)
        {
            GameObject panel = Make("PlayerHud" + i, hud);
            Slider sail = Add<Slider>(Make("Sail", panel));
            // The sail slider starts full.
            sail.value = 1;
            panels[i] = Add<PlayerHudController>(panel, "healthSlider", Add<Slider>(Make("Health", panel)), "sailSlider", sail);
            panel.SetActive(false);
            // Spawn point i sits at (8, 3 - 2i), so its y is 3, 1, -1 and -3.
            spawnPoints[i] = Make("SpawnPoint" + i, spawn, "Untagged", 8, 3 - 2 * i).transform;
        }
        // Panels and spawn points are indexed by player number.
        Add<PlayerHudMasterController>(hud, "playerHuds", panels);
        Add<PlayerSpawnController>(spawn, "transforms", spawnPoints);

        for (int i = 0; i < enemies; i++)
        {
            // Enemy i sits at (-4, 3 - 2i), level with spawn point i.
            GameObject enemy = Make("Enemy" + i, null, "Untagged", -4, 3 - 2 * i, 180);
            Add<EnemyHudController>(enemy, "healthSlider", Add<Slider>(Make("HealthBar", enemy)));
            // Its place in Enemies is its "e" index.
            Enemies.Add(Boat(enemy, true));
        }

        GameObject pause = Make("PauseMenu");
        // The click lambdas look the script up when clicked, because Panel is built before Add
        // puts the script on the object.
        Add<PauseMenuScript>(pause, "pauseMenuObject", Panel(pause, "PausePanel", () => pause.GetComponent<PauseMenuScript>().RestartLevel(), () => pause.GetComponent<PauseMenuScript>().QuitToMainMenu()));
        GameObject defeat = Make("DefeatScreen");
        Add<DefeatScreenController>(defeat, "defeatScreen", Panel(defeat, "DefeatPanel", () => defeat.GetComponent<DefeatScreenController>().RestartLevel(), () => defeat.GetComponent<DefeatScreenController>().QuitToMainMenu()));
        Background("LevelMusic", "Waves");
    }

    private static BoatController Boat(GameObject boat, bool isEnemy)
    {
        Add<Rigidbody2D>(boat);
        Add<Collider2D>(boat);
        // Rigidbody2D and Collider2D are what Host.Touchable needs. The SpriteRenderer is passed
        // as "boatCircle", and Show prints its colour.
        BoatController controller = Add<BoatController>(boat, "sailTransform", Make("Sail", boat).transform, "boatCircle", Add<SpriteRenderer>(boat));
        controller.IsEnemy = isEnemy;
        // Only enemies get maxHealth 20; player boats keep the class default.
        if (isEnemy) Engine.Set(controller, "maxHealth", 20f);
        return controller;
    }

    private static void Background(string music, string ambient)
    {
        GameObject background = Make("BackgroundSound");
        SceneBackgroundSoundController sound = background.AddComponent<SceneBackgroundSoundController>();
        sound.music = new[] { Add<AudioSource>(Make(music, background)) };
        sound.ambient = new[] { Add<AudioSource>(Make(ambient, background)) };
    }

    /// <summary>A hidden panel with the restart and main menu buttons.</summary>
    private static GameObject Panel(GameObject parent, string name, Action restart, Action menu)
    {
        GameObject panel = Make(name, parent);
        // The Image makes Show list the panel while it is shown.
        Add<Image>(panel);
        Button(panel, "Restart", "restart", restart);
        Button(panel, "Main Menu", "menu", menu);
        // Hidden after its buttons are made. Being children, they are inactive as well, so Click
        // ignores them until the panel is shown.
        panel.SetActive(false);
        return panel;
    }

    private static Selectable Button(GameObject parent, string label, string command, Action click)
    {
        GameObject button = Make(label, parent);
        // The label as a text child, so Show prints it.
        Text(button, label);
        Buttons.Add((button, command, click));
        return Add<Selectable>(button);
    }

    private static Image Icon(GameObject parent, string name)
    {
        Image icon = Add<Image>(Make(name, parent));
        // Hidden by disabling the Image, not its object.
        icon.enabled = false;
        return icon;
    }

    private static TextMeshProUGUI Text(GameObject parent, string text) => Add<TextMeshProUGUI>(Make("Text", parent), "text", text);

    private static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", float x = 0, float y = 0, float angle = 0)
    {
        GameObject gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.parent = parent?.transform;
        // A world position, so setting the parent first does not shift it.
        gameObject.transform.position = new Vector3(x, y, 0);
        gameObject.transform.eulerAngles = new Vector3(0, 0, angle);
        return gameObject;
    }

    /// <summary>Adds a component and sets its fields, given as name and value pairs.</summary>
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        // On an active object Awake is sent inside AddComponent, before the fields below are set.
        T component = gameObject.AddComponent<T>();
        // Fields come as name, value pairs, so Add<T>(go, "a", 1, "b", 2) sets a and then b.
        for (int i = 0; i < fields.Length; i += 2) Engine.Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }
}
