using UnityEngine;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem;
using TMPro;

/// <summary>
/// Shows the countdown text that GameManager drives.
/// </summary>
public class LevelStartController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetText(string str)
    {
        text.text = str;
    }
}
