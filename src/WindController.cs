using UnityEngine;

/// <summary>
/// A level's wind on the "LevelWind" object; it blows along its transform's right.
/// </summary>
public class WindController : MonoBehaviour
{
    public float magnitude = 1;
}
