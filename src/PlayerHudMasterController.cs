using UnityEngine;

/// <summary>
/// The level's HUD on the "Hud" object, holding a panel per player number.
/// </summary>
public class PlayerHudMasterController : MonoBehaviour
{
    [SerializeField]
    private PlayerHudController[] playerHuds;

    /// <summary>
    /// Null past the last panel; BoatController logs that.
    /// </summary>
    public PlayerHudController GetPlayerHudByIndex(int index)
    {
        if (index < 0 || index >= playerHuds.Length)
        {
            return null;
        }
        return playerHuds[index];
    }
}
