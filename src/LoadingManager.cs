/*
 * Runs a loading screen that shows the first title string and a random detail string, then fakes
 * progress over 31 frames before loading StageScene.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;


public class LoadingManager : MonoBehaviour
{
    public List<int> titleStringIdList = new List<int>();
    public List<int> detailStringIdList = new List<int>();
    public Text titleText;
    public Text detailText;
    public Slider progressSlider;
    public Text percentText;

    void Start()
    {
        SoundManager.Instance.StopBGM();

        progressSlider.value = 0f;
        titleText.text = ResourceManager.GetString(titleStringIdList[0]);

        // The integer Random.Range excludes its upper bound, so every index stays valid.
        var index = UnityEngine.Random.Range(0, detailStringIdList.Count);
        detailText.text = ResourceManager.GetString(detailStringIdList[index]);

        StartCoroutine(CoStartLoading());
    }

    IEnumerator CoStartLoading()
    {
        var maxValue = 30;
        // stopValue falls in 15..29, so there is exactly one pause partway through.
        var stopValue = UnityEngine.Random.Range(maxValue / 2, maxValue);
        // i runs 0..30 inclusive, 31 steps; the percent text reads 0% at i=0 and 100% at i=30,
        // e.g. 50% at i=15.
        for (int i = 0; i <= maxValue; i ++)
        {
            progressSlider.value += 1f / maxValue;
            percentText.text = string.Format("{0}%", (int)(i * (100f / maxValue)));

            if (stopValue == i)
            {
                // A single 0.3 second pause at stopValue makes the bar appear to stall.
                yield return new WaitForSeconds(0.3f);
            }
            yield return new WaitForEndOfFrame();
        }
        SceneManager.LoadScene("StageScene");
        yield return null;
    }
}
