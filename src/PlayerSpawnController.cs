/*
 * At start, gives each spawn transform to the GameManager under its array index, so spawn point i
 * is paired with player i.
 */
using UnityEngine;

public class PlayerSpawnController : MonoBehaviour
{
    [SerializeField]
    private Transform[] transforms;

    // Start is called before the first frame update
    void Start()
    {
        // Only logs the problem; execution still continues into the loop below.
        if (transforms == null || transforms.Length == 0)
        {
            Debug.LogError("No Player Spawn Positions Set");
        }

        for(int i = 0; i < transforms.Length; i++)
        {
            GameManager.instance.SetPlayerPosition(i, transforms[i]);
        }
    }
}
