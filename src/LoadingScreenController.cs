/*
 * Fills a slider from zero to the given time over that many seconds of game time. Start begins it
 * with GameManager.LOAD_TIME, so the bar fills as the manager's loading wait runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour
{
    [SerializeField]
    private Slider loadingSlider;

    // Start is called before the first frame update
    void Start()
    {
        //Find GameManager's load time
        StartLoading(GameManager.LOAD_TIME);
    }

    public void StartLoading(float timeToLoad)
    {
        if(loadingSlider == null)
        {
            Debug.LogError("No Loading Slider found");
            return;
        }
        // The slider's range is measured in seconds, so its value can be the elapsed time
        // directly.
        loadingSlider.maxValue = timeToLoad;
        loadingSlider.value = 0;
        StartCoroutine(LoadAsync());
    }

    IEnumerator LoadAsync()
    {
        float currentTime = 0;
        while (currentTime < loadingSlider.maxValue)
        {
            loadingSlider.value = currentTime;
            currentTime += Time.deltaTime;
            yield return null;
        }

        // The last loop step stops short of the end, so the bar is set full here.
        loadingSlider.value = loadingSlider.maxValue;
    }
}
