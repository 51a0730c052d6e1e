/// <summary>
/// The kind of device a player joined with, shown on its lobby slot.
/// </summary>
public enum ControllerType
{
    Controller,
    Keyboard
}
