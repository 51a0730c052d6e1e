using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's HUD panel; its BoatController feeds the health and sail sliders.
/// </summary>
public class PlayerHudController : MonoBehaviour
{
    [SerializeField]
    private Slider healthSlider;
    [SerializeField]
    private Slider sailSlider;

    public void SetHealthSlider(float value)
    {
        healthSlider.value = value;
    }

    public void SetHealthSlider(float value, float maxValue)
    {
        // The maximum goes first, as the slider keeps its value within it.
        healthSlider.maxValue = maxValue;
        healthSlider.value = value;
    }

    public void ToggleHealthSlider(bool isShown)
    {
        healthSlider.gameObject.SetActive(isShown);
    }

    public void SetSailSlider(float value)
    {
        sailSlider.value = value;
    }
}
