/// <summary>
/// The part of the game that GameManager is running.
/// </summary>
public enum GameManagerStates
{
    MainMenu,
    Lobby,
    Game
}
