/*
 * Drives the whole game through its host's text commands, such as "wait 1.5", "join gamepad" or
 * "pause 1", then checks the active scene, engine time, widget values and console log. The engine
 * and the joined players are held in static state, so each test's constructor resets the engine
 * and captures console output before building a fresh host, and the assembly attribute runs the
 * tests one at a time. Widgets are looked up by "Parent/Name" paths and are expected to match
 * exactly once, so a duplicated or missing object fails the test.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the start joins it: the scenes that example/ registers, played through its host.
/// </summary>
public class GameTests
{
    private readonly Host host;
    private readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Runs before every test. The reset comes before the host is built, and output is redirected
    /// first, so log assertions see only this test's messages.
    /// </summary>
    public GameTests()
    {
        Engine.Reset();
        Console.SetOut(log);
        host = new Host();
    }

    private void Run(params string[] lines)
    {
        foreach (string line in lines) host.Run(line);
    }

    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// A slider named LoadingSlider under LoadingScreen gives "LoadingScreen/LoadingSlider".
    /// </summary>
    private static string Path(Component c) => c.transform.parent.gameObject.name + "/" + c.gameObject.name;

    private static Slider Slider(string path) => Object.FindObjectsOfType<Slider>().Single(s => Path(s) == path);

    /// <summary>
    /// Only enabled images count as shown. The lobby test compares the result as an ordered array,
    /// so the order returned by FindObjectsOfType matters there.
    /// </summary>
    private static string[] ShownImages() => Object.FindObjectsOfType<Image>().Where(i => i.enabled).Select(Path).ToArray();

    private static TextMeshProUGUI LevelText => Object.FindObjectsOfType<TextMeshProUGUI>().Single(t => Path(t) == "LevelStart/Text");

    /// <summary>
    /// Single throws when there are zero matches or more than one.
    /// </summary>
    private static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().Single();

    /// <summary>Two players, from the lobby to Level1's first frame, its countdown ahead.</summary>
    private void EnterLevel1() => Run("wait 4", "coop", "wait 0.1", "join keyboard", "join gamepad", "start", "wait 2.05");

    [Fact]
    public void BootFillsTheLoadingSliderThenLoadsTheMainMenu()
    {
        // After 1.5 s of loading, the slider has climbed to between 1.4 and 1.5, and its maximum
        // is LOAD_TIME.
        Run("wait 1.5");
        Slider slider = Slider("LoadingScreen/LoadingSlider");
        Assert.InRange(slider.value, 1.4f, 1.5f);
        Assert.Equal(GameManager.LOAD_TIME, slider.maxValue);
        // At 3.1 s in total, the value sits at LOAD_TIME and the main menu is active.
        Run("wait 1.6");
        Assert.Equal(GameManager.LOAD_TIME, slider.value);
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(GameManagerStates.MainMenu, GameManager.instance.GetState());

        // A second loading controller, with no slider to find, must log an error rather than
        // throw.
        new GameObject().AddComponent<LoadingScreenController>();
        Run("wait 0.1");
        Assert.Contains("Error: No Loading Slider found", log.ToString());
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void PlayersJoinTheLobbyAndLeaveIt()
    {
        // A join before coop mode opens the lobby is ignored, so the count stays 0.
        Run("wait 4", "join keyboard");
        Assert.Equal(0, PlayerInputManagerController.instance.numberOfPlayers);
        Run("coop", "wait 0.1", "join keyboard", "join gamepad");
        Assert.Equal(GameManagerStates.Lobby, GameManager.instance.GetState());
        Assert.Equal(2, PlayerInputManagerController.instance.numberOfPlayers);
        // Icons follow join order: the keyboard player takes slot 0 and the gamepad player takes
        // slot 1.
        Assert.Equal(new[] { "Slot0/KeyboardIcon", "Slot1/ControllerIcon" }, ShownImages());
        Color[] colours = PlayerInput.all.Select(p => p.GetComponent<SpriteRenderer>().color).ToArray();
        Assert.NotEqual(colours[0], colours[1]);

        // An index of -1 is refused and logged; the later count of 1 shows it removed nobody.
        GameManager.instance.UnJoinPlayer(-1);
        Assert.Contains("Error: 2, Max is 2", log.ToString());
        Run("leave 0", "wait 0.1");
        Assert.Equal(1, PlayerInputManagerController.instance.numberOfPlayers);
        // The remaining player keeps the second colour, so leaving does not recolour anyone.
        Assert.Equal(colours[1], PlayerInput.all.Single().GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void StartCoopLoadsLevel1AndCountsDownThenSetsUpThePlayers()
    {
        // The level load lands between 1.9 s and 2.05 s after "start".
        Run("wait 4", "coop", "wait 0.1", "join keyboard", "start", "wait 1.9");
        Assert.Equal("MultiplayerLobby", Scene);
        Run("wait 0.15");
        Assert.Equal("Level1", Scene);
        // The player HUD does not exist yet during the countdown.
        Assert.DoesNotContain(Object.FindObjectsOfType<Slider>(), s => Path(s) == "PlayerHud0/Health");
        TextMeshProUGUI text = LevelText;
        // Cumulative times after the load are 1, 2.5, 3.5, 4.5, 5.25 and 5.8 s. Time.timeScale
        // stays 0 throughout, so the host's waits must advance the countdown even while time is
        // frozen.
        foreach ((string wait, string shown) in new[] { ("1", "Sink 1 enemy boat"), ("1.5", "Ready?"), ("1", "3"), ("1", "2"), ("0.75", "1"), ("0.55", "Go!") })
        {
            Run("wait " + wait);
            Assert.Equal((shown, 0f), (text.text, Time.timeScale));
        }
        Assert.Equal((100f, 100f), (Slider("PlayerHud0/Health").value, Slider("PlayerHud0/Health").maxValue));
        Assert.Equal("Player", PlayerInput.all[0].currentActionMap.name);
        // At about 6.5 s the text clears and time resumes.
        Run("wait 0.7");
        Assert.Equal(("", 1f), (text.text, Time.timeScale));
    }

    [Fact]
    public void PlayersStandAtTheSpawnPointsOfTheirNumber()
    {
        EnterLevel1();
        Assert.Equal(new Vector3(8, 3, 0), PlayerInput.all[0].transform.position);
        Assert.Equal(new Vector3(8, 1, 0), PlayerInput.all[1].transform.position);
        Assert.DoesNotContain("Error", log.ToString());
    }

    [Fact]
    public void WindDrivesBoatsAlongTheirHeadingAndSteeringTurnsThem()
    {
        EnterLevel1();
        // 7.2 s is past the countdown, so the boats move.
        Run("wait 7.2");
        BoatController withWind = Host.Boat("p0"), againstWind = Host.Boat("p1");
        // A heading of 180° points this boat against the wind.
        againstWind.transform.eulerAngles = new Vector3(0, 0, 180);
        Vector2 with0 = withWind.GetVelocity(), against0 = againstWind.GetVelocity();
        Run("wait 1");
        // Over one second, the heading-0 boat's x velocity drops by about twice what the 180°
        // boat's rises.
        float withGain = with0.x - withWind.GetVelocity().x, againstGain = againstWind.GetVelocity().x - against0.x;
        Assert.True(againstGain > 0);
        Assert.InRange(withGain, 1.9f * againstGain, 2.1f * againstGain);

        // Half a second of steering input turns boat 0 past 17°.
        Run("steer 0 1", "wait 0.5");
        Assert.True(withWind.transform.eulerAngles.z > 17);
        // The sail setting is held between 0.01 and 1, and the HUD slider shows it.
        withWind.ModifySail(-100);
        Assert.Equal(0.01f, Slider("PlayerHud0/Sail").value);
        withWind.ModifySail(100);
        Assert.Equal(1f, Slider("PlayerHud0/Sail").value);
    }

    [Fact]
    public void ImpactsCostHealthAndSunkBoatsLeaveTheLevel()
    {
        EnterLevel1();
        Run("wait 7.2");
        BoatController player = Host.Boat("p0"), enemy = Host.Boat("e0");
        Rigidbody2D playerBody = player.GetComponent<Rigidbody2D>(), enemyBody = enemy.GetComponent<Rigidbody2D>();
        Slider playerHealth = Slider("PlayerHud0/Health"), enemyHealth = Slider("Enemy0/HealthBar");
        // Frozen time keeps movement from changing health, so only the explicit rams and contacts
        // below count.
        Time.timeScale = 0;
        playerBody.velocity = new Vector2(1, 0);
        // A ram at speed 1 leaves the player unhurt and the enemy's bar at 20; the ram at speed 3
        // costs each side 10.
        Assert.True(Host.Ram(player, enemy));
        Assert.Equal((100f, 20f), (playerHealth.value, enemyHealth.value));
        playerBody.velocity = new Vector2(3, 0);
        Host.Ram(player, enemy);
        Assert.Equal((90f, 10f), (playerHealth.value, enemyHealth.value));
        // Ongoing contact at speed 3 costs the player 0.1.
        player.gameObject.SendMessage("OnCollisionStay2D", new Collision2D(enemy.gameObject));
        Assert.Equal(89.9f, playerHealth.value, 3);
        // Healing stops at the 100 maximum.
        player.Heal(50);
        Assert.Equal(100f, playerHealth.value);

        playerBody.velocity = new Vector2(0.3f, 0);
        player.gameObject.SendMessage("OnCollisionStay2D", new Collision2D(enemy.gameObject));
        // The enemy ramming at speed 3 leaves the player at 90 and sinks the enemy. Its health bar
        // hides at once.
        enemyBody.velocity = new Vector2(-3, 0);
        Host.Ram(player, enemy);
        Assert.Equal((90f, false), (playerHealth.value, enemyHealth.gameObject.activeSelf));
        player.TakeDamage(100, Vector2.zero);
        Time.timeScale = 1;
        // The sunk boat stays active for between 0.9 and 1.1 s, then deactivates.
        Run("wait 0.9");
        Assert.True(enemy.isDead && enemy.gameObject.activeSelf);
        Run("wait 0.2");
        Assert.False(enemy.gameObject.activeSelf);
        // The dead player is parked at (1000, 1000), where rams no longer register.
        Assert.Equal(new Vector3(1000, 1000, 0), player.transform.position);
        Assert.False(Host.Ram(player, Host.Boat("p1")));
    }

    [Fact]
    public void SinkingTheLastEnemyLoadsTheNextLevelAndLevel4EndsInVictory()
    {
        EnterLevel1();
        for (int level = 1; level <= 4; level++)
        {
            // 7 s clears each level's countdown.
            Run("wait 7");
            // Every enemy but the first takes a second hit after sinking. Since the level is
            // unchanged 2.1 s later, those extra hits and sinkings do not end it.
            Scenes.Enemies.Skip(1).ToList().ForEach(enemy => { enemy.TakeDamage(100, Vector2.zero); enemy.TakeDamage(1, Vector2.zero); });
            Run("wait 2.1");
            Assert.Equal("Level" + level, Scene);
            // Sinking the last enemy loads the next level within 2.1 s. After Level4 the game
            // returns to the main menu with every player removed.
            Scenes.Enemies[0].TakeDamage(100, Vector2.zero);
            Run("wait 2.1");
        }
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(GameManagerStates.MainMenu, GameManager.instance.GetState());
        Assert.Empty(PlayerInput.all);
    }

    [Fact]
    public void PauseFreezesTimeAndOnlyThePausingPlayerOrPlayer0Unpauses()
    {
        EnterLevel1();
        // Player 1 pauses, and a second press by player 1 only 0.5 s later leaves the game paused.
        Run("wait 7.2", "pause 1", "wait 0.5", "pause 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("PauseMenu/PausePanel", ShownImages());
        Assert.All(PlayerInput.all, p => Assert.Equal("PauseMenu", p.currentActionMap.name));
        // Player 0 can unpause a pause that player 1 started.
        Run("wait 0.6", "pause 0");
        Assert.Equal(1, Time.timeScale);
        Assert.DoesNotContain("PauseMenu/PausePanel", ShownImages());
        Assert.All(PlayerInput.all, p => Assert.Equal("Player", p.currentActionMap.name));
        // Player 0 pauses, and player 1 cannot unpause it even 1.1 s later.
        Run("wait 1.1", "pause 0", "wait 1.1", "pause 1");
        Assert.Equal(0, Time.timeScale);

        // Restarting from the pause menu reloads Level1 and shows its objective text again.
        Run("restart", "wait 2.1");
        Assert.Equal("Level1", Scene);
        Assert.Equal("Sink 1 enemy boat", LevelText.text);
        Run("wait 7");
        Scenes.Enemies[0].TakeDamage(100, Vector2.zero);
        Run("wait 2.1");
        Assert.Equal("Level2", Scene);
        Run("wait 7", "pause 0", "menu", "wait 0.1");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void DefeatScreenRestartsTheLevelOrQuitsToTheMainMenu()
    {
        EnterLevel1();
        Run("wait 1");
        // Restarting from the defeat screen sets timeScale back to 1 at once. The reloaded level
        // then freezes time again for its countdown.
        Find<DefeatScreenController>().RestartLevel();
        Assert.Equal(1, Time.timeScale);
        Run("wait 2.1");
        Assert.Equal(("Level1", 0f), (Scene, Time.timeScale));
        Find<DefeatScreenController>().QuitToMainMenu();
        Run("wait 0.1");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void SoundsPlayAtTheirCategoryVolumeAndMusicFadesIn()
    {
        Run("wait 0.1");
        GameAudioController audio = GameAudioController.instance;
        audio.masterVolume = 0.8f;
        audio.gameVolume = 0.5f;
        audio.ambienceVolume = 0.5f;
        // Each copy is a separate object, so both can play at the same time.
        AudioSource impact = audio.GetBoatImpactSoundCopy(), other = audio.GetBoatImpactSoundCopy();
        Assert.NotSame(impact.gameObject, other.gameObject);
        audio.PlaySound(impact, GameSoundType.Game);
        audio.PlaySound(other, (GameSoundType)3);
        // The game category plays at master × game, 0.8 × 0.5 = 0.4. The undefined type 3 gets
        // volume 0 and logs an error.
        Assert.Equal((0.4f, true, 0f), (impact.volume, impact.isPlaying, other.volume));
        Assert.Contains("Error: No soundtype found for sound", log.ToString());

        SceneBackgroundSoundController background = new GameObject().AddComponent<SceneBackgroundSoundController>();
        background.music = new[] { new GameObject().AddComponent<AudioSource>() };
        background.ambient = new[] { new GameObject().AddComponent<AudioSource>() };
        background.fadeInTime = 2;
        // Halfway through the 2 s fade, music is near 0.4 of its 0.8 target and ambience near 0.2
        // of its 0.4.
        Run("wait 1");
        Assert.InRange(background.music[0].volume, 0.39f, 0.4f);
        Assert.InRange(background.ambient[0].volume, 0.19f, 0.2f);
        Run("wait 1.1");
        Assert.Equal((0.8f, 0.4f), (background.music[0].volume, background.ambient[0].volume));
        audio.masterVolume = 0.5f;
        // VolumeChange reapplies the volumes at once: master 0.5 gives music 0.5 and ambience
        // 0.25.
        background.VolumeChange();
        Assert.Equal((0.5f, 0.25f), (background.music[0].volume, background.ambient[0].volume));
    }
}
