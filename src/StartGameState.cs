/// <summary>
/// Steps of the level start countdown, in the order GameManager runs them.
/// </summary>
public enum StartGameState
{
    DisplayObjective,
    StartCountDown,
    Three,
    Two,
    One,
    Go,
    Done
}
