/// <summary>
/// Volume category of a sound in GameAudioController.
/// </summary>
public enum GameSoundType
{
    Music,
    Ambient,
    Game
}
