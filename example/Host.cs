// The engine's part at run time: frames, the players' input, clicks on shown buttons, physics
// contacts and what the screen would show, from commands typed one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps state between command lines: the single keyboard device and each player's held stick. Run
/// splits a line and Deliver dispatches it, while Wait is the only command that advances time, so
/// input given by other commands takes effect on the frames that a later wait runs.
/// </summary>
public class Host
{
    /// <summary>
    /// Wait turns seconds into whole frames of this length: "wait 0.5" runs 30 frames, and "wait
    /// 0.01" rounds 0.6 up to 1 frame.
    /// </summary>
    public const float FrameTime = 1 / 60f;

    /// <summary>
    /// Every "join keyboard" passes this same device, while each "join gamepad" makes a new
    /// Gamepad.
    /// </summary>
    private readonly Keyboard keyboard = new Keyboard();
    /// <summary>Each player's held stick: x steers, y trims the sail.</summary>
    private readonly Dictionary<PlayerInput, Vector2> sticks = new Dictionary<PlayerInput, Vector2>();

    /// <summary>Registers the scenes and asks for the first one, built on the first frame.</summary>
    public Host()
    {
        Scenes.Register();
        SceneManager.LoadScene("Loading");
    }

    public void Run(string line)
    {
        // Runs of spaces count as one separator, so "  steer  0   1" gives three words and a blank
        // line does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            // A line that matches no case, or fails its guard, is reported here. An exception
            // thrown while delivering is logged as an error, and the host goes on with the next
            // line.
            if (!Deliver(words)) Console.WriteLine($"cannot deliver: {line}");
        }
        catch (Exception e)
        {
            Debug.LogError($"{e.GetType().Name}: {e.Message}");
        }
    }

    private bool Deliver(string[] words)
    {
        // The second word is read as a player number for every command. It gives null when that
        // word is missing, not a number, or not below PlayerInput.all.Count.
        PlayerInput player = words.Length > 1 ? Player(words[1]) : null;
        float value = 0;
        switch (words[0])
        {
            // Exactly one number in invariant culture, so "wait 1.5" works and "wait 1,5" is not
            // delivered.
            case "wait" when words.Length == 2 && Number(words[1], out value):
                Wait(value);
                return true;
            case "coop":
            case "start":
            case "restart":
            case "menu":
                // False when no shown button carries this command, so the line is reported as
                // undeliverable.
                return Click(words[0]);
            case "join" when words.Length == 2 && (words[1] == "keyboard" || words[1] == "gamepad"):
                // Takes the first PlayerInputManager on an active object. With none, indexing
                // throws, and Run logs the error.
                Object.FindObjectsOfType<PlayerInputManager>()[0].PressJoin(words[1] == "keyboard" ? keyboard : new Gamepad());
                return true;
            case "leave" when player != null:
                // words[1] parses here, because Player already parsed it and checked its range.
                GameManager.instance.UnJoinPlayer(int.Parse(words[1]));
                return true;
            case "steer" when player != null && words.Length == 3 && Number(words[2], out value):
                // Replaces x and keeps the stored y, and a player not seen before starts at (0,
                // 0). For example, "steer 0 -1" then "sail 0 0.5" holds (-1, 0.5) for player 0.
                sticks[player] = new Vector2(value, sticks.GetValueOrDefault(player).y);
                return true;
            case "sail" when player != null && words.Length == 3 && Number(words[2], out value):
                sticks[player] = new Vector2(sticks.GetValueOrDefault(player).x, value);
                return true;
            case "pause" when player != null && Object.FindObjectsOfType<PauseMenuScript>().FirstOrDefault() is PauseMenuScript pauseMenu:
                pauseMenu.Pause(int.Parse(words[1]));
                return true;
            case "ram" when words.Length == 3:
                // Boat gives null for a malformed or unknown name, and Ram then returns false.
                return Ram(Boat(words[1]), Boat(words[2]));
            case "show":
                Show();
                return true;
        }
        return false;
    }

    /// <summary>Steps frames; after each, every held stick reaches its boat while the player is on
    /// its "Player" action map.</summary>
    public void Wait(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / FrameTime); frame++)
        {
            Engine.Step(FrameTime);
            // Iterates over a copy, so entries can be removed inside the loop.
            foreach (KeyValuePair<PlayerInput, Vector2> stick in sticks.ToArray())
            {
                // A destroyed PlayerInput tests false, for example after "leave", so its stick is
                // dropped.
                if (!stick.Key) sticks.Remove(stick.Key);
                else if (stick.Key.currentActionMap.name == "Player")
                {
                    BoatController boat = stick.Key.GetComponent<BoatController>();
                    // Sticks are applied after every step, so they reach the boat's updates from
                    // the next frame onward.
                    boat.SteerBoat(stick.Value.x);
                    boat.ModifySail(stick.Value.y);
                }
            }
        }
    }

    private static bool Number(string text, out float value) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    private static PlayerInput Player(string number) =>
        int.TryParse(number, out int index) && index >= 0 && index < PlayerInput.all.Count ? PlayerInput.all[index] : null;

    /// <summary>pN is player N's boat, eK the level's enemy K.</summary>
    public static BoatController Boat(string name)
    {
        if (name.StartsWith("p")) return Player(name.Substring(1))?.GetComponent<BoatController>();
        // "e1" is the second enemy of the current level. The list is rebuilt whenever a level is
        // built.
        return name.StartsWith("e") && int.TryParse(name.Substring(1), out int index) && index >= 0 && index < Scenes.Enemies.Count ? Scenes.Enemies[index] : null;
    }

    private static bool Click(string command)
    {
        (GameObject button, string command, Action click) shown = Scenes.Buttons.LastOrDefault(b => b.command == command && b.button && b.button.activeInHierarchy);
        shown.click?.Invoke();
        return shown.click != null;
    }

    /// <summary>A contact: OnCollisionEnter2D on both boats, only between simulated bodies with
    /// enabled colliders.</summary>
    public static bool Ram(BoatController first, BoatController second)
    {
        // False when either boat is missing, inactive, unsimulated or has a disabled collider, or
        // when both names give the same boat.
        if (!Touchable(first) || !Touchable(second) || first == second) return false;
        // Each boat's MonoBehaviours get a Collision2D that names the other boat's object.
        first.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(second.gameObject));
        second.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(first.gameObject));
        return true;
    }

    private static bool Touchable(BoatController boat) =>
        boat && boat.gameObject.activeInHierarchy && boat.GetComponent<Rigidbody2D>().simulated && boat.GetComponent<Collider2D>().enabled;

    private static void Show()
    {
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, state {GameManager.instance?.GetState()}, timeScale {Time.timeScale}");
        // Only enabled behaviours on active objects are listed, and texts that are empty are
        // skipped.
        foreach (TextMeshProUGUI text in Shown<TextMeshProUGUI>().Where(t => t.text != "")) Print("text", text, text.text);
        foreach (Slider slider in Shown<Slider>()) Print("slider", slider, $"{slider.value:F2} of {slider.maxValue:F2}");
        // Icons are hidden by disabling their Image, so they only appear here once enabled.
        foreach (Image image in Shown<Image>()) Print("image", image, "shown");
        foreach (AudioSource sound in Shown<AudioSource>().Where(s => s.isPlaying)) Print("sound", sound, $"volume {sound.volume:F2}");
        // Players come first, then enemies. With 2 players and 3 enemies, i = 3 is printed as e1.
        BoatController[] boats = PlayerInput.all.Select(p => p.GetComponent<BoatController>()).Concat(Scenes.Enemies).ToArray();
        for (int i = 0; i < boats.Length; i++)
        {
            // Skipped boats still use up their index, so the printed names stay the same as the
            // ones Boat accepts.
            if (!boats[i] || !boats[i].gameObject.activeInHierarchy) continue;
            Transform transform = boats[i].transform;
            Console.WriteLine($"  boat {(i < PlayerInput.all.Count ? "p" + i : "e" + (i - PlayerInput.all.Count))}: position {(Vector2)transform.position}, " +
                $"rotation {transform.eulerAngles.z:F1}, velocity {boats[i].GetComponent<Rigidbody2D>().velocity}, " +
                $"colour {boats[i].GetComponent<SpriteRenderer>().color}{(boats[i].isDead ? ", sunk" : "")}");
        }
    }

    private static IEnumerable<T> Shown<T>() where T : Behaviour => Object.FindObjectsOfType<T>().Where(b => b.enabled);

    /// <summary>
    /// A root object has no parent, so its line starts with "/".
    /// </summary>
    private static void Print(string kind, Component component, string what) =>
        Console.WriteLine($"  {kind} {component.transform.parent?.gameObject.name}/{component.gameObject.name}: {what}");
}
