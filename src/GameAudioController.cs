/*
 * Acts as a singleton that holds the game's volume settings and template audio sources. Other
 * scripts get their own instantiated copy of a template and play it through PlaySound or
 * FadeSoundInAndPlay. Both set the volume to the sound category's volume times the master volume.
 * A fade runs a coroutine on this controller that raises the volume from zero over the given time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAudioController : MonoBehaviour
{
    //KEEP AUDIO IN MONO

    public static GameAudioController instance;
    /// <summary>
    /// The master volume multiplies whichever category volume applies.
    /// </summary>
    public float masterVolume = 1;
    public float musicVolume = 1;
    public float ambienceVolume = 1;
    public float gameVolume = 1;

    [SerializeField]
    private AudioSource cannonFireSound;
    [SerializeField]
    private AudioSource cannonBallImpactBoatSound;
    [SerializeField]
    private AudioSource cannonBallImpactWaterSound;
    [SerializeField]
    private AudioSource cannonBallImpactGroundSound;
    [SerializeField]
    private AudioSource cannonReloadSound;
    [SerializeField]
    private AudioSource boatImpactBoatSound;

    // Start is called before the first frame update
    void Start()
    {
        // The first instance to start wins; a later one removes only its own component.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            //Must use destroy instead of DestroyImmediate for DontDestroyOnLoad objects
            Destroy(this);
        }
    }

    //DO NOT ALTER TO USE ENUM ONLY because external class is not loaded
    private float GetSoundModifier(GameSoundType soundType)
    {
        float soundCategoryModifier = 1;
        if (soundType == GameSoundType.Music)
        {
            soundCategoryModifier = musicVolume;
        }
        else if (soundType == GameSoundType.Ambient)
        {
            soundCategoryModifier = ambienceVolume;
        }
        else if (soundType == GameSoundType.Game)
        {
            soundCategoryModifier = gameVolume;
        }
        else
        {
            Debug.LogError("No soundtype found for sound");
            // An unknown sound type gives a modifier of 0, so that sound is silent.
            soundCategoryModifier = 0;
        }

        return soundCategoryModifier;
    }

    public void PlaySound(AudioSource sound, GameSoundType soundType)
    {

        float soundCategoryModifier = GetSoundModifier(soundType);

        // The volume is worked out again on every call, so changed settings take effect the next
        // time a sound plays.
        sound.volume = soundCategoryModifier * masterVolume;
        // A sound that is already playing is not restarted; repeated calls during playback only
        // update its volume.
        if(!sound.isPlaying)
        {
            sound.Play();
        }
    }

    //DO NOT ALTER TO USE ENUM ONLY because external class is not loaded
    public void FadeSoundInAndPlay(AudioSource sound, GameSoundType soundType, float fadeInTime)
    {
        float soundCategoryModifier = GetSoundModifier(soundType);

        float maxSoundVolume = soundCategoryModifier * masterVolume;

        // A null source is ignored, even though the modifier was already computed above.
        if (sound == null)
            return;

        // Starting at zero is what makes the fade audible; a source already playing just takes the
        // target volume.
        sound.volume = sound.isPlaying ? maxSoundVolume : 0;
        if (!sound.isPlaying)
        {
            // Example: with fadeInTime 3 and a target of 0.8, the volume is 0.4 at 1.5 seconds.
            StartCoroutine(FadeInSound(sound, maxSoundVolume, fadeInTime));
        }
    }

    private IEnumerator FadeInSound(AudioSource sound, float maxSoundVolume, float fadeInTime)
    {
        sound.Play();

        float currentTime = 0;
        // With a fadeInTime of 0 or less the loop is skipped and the target volume is set at once.
        while (currentTime < fadeInTime)
        {
            // A source destroyed during the fade, such as by a scene change, compares as null and
            // ends the coroutine.
            if (sound == null)
                yield break;

            sound.volume = (currentTime / fadeInTime) * maxSoundVolume;
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (sound == null)
            yield break;

        // The last loop step stops short of the target, so the volume is set exactly here.
        sound.volume = maxSoundVolume;
    }

    public AudioSource GetCannonFireSoundCopy()
    {
        // Each call creates a new scene object that the caller then holds and plays.
        return Instantiate(cannonFireSound);
    }

    public AudioSource GetCannonImpactBoatSoundCopy()
    {
        return Instantiate(cannonBallImpactBoatSound);
    }

    public AudioSource GetCannonImpactWaterSoundCopy()
    {
        return Instantiate(cannonBallImpactWaterSound);
    }

    public AudioSource GetCannonImpactGroundSoundCopy()
    {
        return Instantiate(cannonBallImpactGroundSound);
    }

    public AudioSource GetCannonReloadedSoundCopy()
    {
        return Instantiate(cannonReloadSound);
    }

    public AudioSource GetBoatImpactSoundCopy()
    {
        return Instantiate(boatImpactBoatSound);
    }
}
