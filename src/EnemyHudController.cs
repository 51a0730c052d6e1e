/// <summary>
/// An enemy boat's health bar; BoatController keeps it as a PlayerHudController and never sets its
/// sail.
/// </summary>
public class EnemyHudController : PlayerHudController
{
}
