using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// Holds the menu's selectable elements; it has no behaviour of its own.
/// </summary>
public class NavigatableMenu : MonoBehaviour
{
    [SerializeField]
    Selectable[] selectables;
    // Start is called before the first frame update
    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
