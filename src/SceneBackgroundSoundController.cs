/*
 * At scene start, fades in every music and ambient source listed for the scene through the
 * GameAudioController. Calling VolumeChange again updates the volume of sources that are already
 * playing, without restarting them.
 */
using UnityEngine;

public class SceneBackgroundSoundController : MonoBehaviour
{
    public AudioSource[] music;
    public AudioSource[] ambient;
    public float fadeInTime = 3;
    // Start is called before the first frame update
    void Start()
    {
        VolumeChange();
    }

    public void VolumeChange()
    {
        // If no audio controller exists yet, no background sound starts.
        if (GameAudioController.instance == null)
            return;
        foreach(var m in music)
        {
            GameAudioController.instance.FadeSoundInAndPlay(m, GameSoundType.Music, fadeInTime);
        }
        foreach(var amb in ambient)
        {
            GameAudioController.instance.FadeSoundInAndPlay(amb, GameSoundType.Ambient, fadeInTime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
