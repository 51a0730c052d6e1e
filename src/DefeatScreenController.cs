using UnityEngine;

/// <summary>
/// Drives the defeat menu; restart and quit defer to the persistent GameManager singleton.
/// </summary>
public class DefeatScreenController : MonoBehaviour
{
    [SerializeField]
    private GameObject defeatScreen;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Reload resets time scale to 1 before the level coroutine starts.
    /// </summary>
    public void RestartLevel()
    {
        GameManager.instance.ReloadCurrentLevel();
    }

    public void QuitToMainMenu()
    {
        GameManager.instance.LoadMainMenu();
    }

    private void EnableMenu()
    {
        defeatScreen.SetActive(true);
    }

    private void DisableMenu()
    {
        defeatScreen.SetActive(false);
    }
}
