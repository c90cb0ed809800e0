/*
 * Open parents this panel under the scene's Canvas, stretches it to fill the screen, fills in the
 * texts and starts a coroutine that loads every listed scene asynchronously with activation held
 * back. The coroutine averages the operations' progress into the slider, then activates all scenes
 * at once, shows a full bar, and after 0.3 seconds hides and destroys the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingGUI : MonoBehaviour
{
    public Text loadingTitle;
    public Slider loadingSlider;
    public Text loadingTip;

    private List<string> sceneList;
    
    private IEnumerator LoadingProgress()
    {
        float totalProgress = 0;
        var loadMode = LoadSceneMode.Single;
        List<AsyncOperation> loadingOperations = new List<AsyncOperation>();
        foreach (var scene in sceneList)
        {
            var ao = SceneManager.LoadSceneAsync(scene,loadMode);
            // Unity stops an operation's progress at 0.9 while activation is withheld.
            ao.allowSceneActivation = false;
            loadingOperations.Add(ao);
            // Only the first scene replaces what is loaded; later ones are added alongside it.
            loadMode = LoadSceneMode.Additive;
        }

        while (true){
            totalProgress = 0;
            foreach (var sceneLoadingOperation in loadingOperations)
            {
                // The running sum is pushed on each pass, so early partial sums are lower than the
                // last frame's value. For two scenes at 0.9 and 0.7: 0.45 + 0.35 = 0.8, which ends
                // the wait.
                totalProgress += sceneLoadingOperation.progress / loadingOperations.Count;
                SetPercent(totalProgress);
            }
            if (totalProgress>=0.8f)
            {
                break;
            }
            yield return null;
        }
            
        //一次性激活所有场景
        foreach (var sceneLoadingOperation in loadingOperations)
        {
            sceneLoadingOperation.allowSceneActivation = true;
        }
        
        SetPercent(1f);
        yield return new WaitForSeconds(0.3f);
        Close();
        Destroy(this.gameObject);
        Resources.UnloadUnusedAssets();
        yield return null;
    }
    public void Open(string title, string tip, List<string> sceneList)
    {
        RectTransform rect = GetComponent<RectTransform>();
        rect.SetAsLastSibling();
        // Requires a GameObject named "Canvas"; without one, Find returns null and this line
        // throws.
        transform.SetParent(GameObject.Find("Canvas").transform); //父节点设置为UICanvas
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        //拉伸图片以适应屏幕
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        loadingTitle.text = title;
        loadingSlider.value = 0;
        loadingTip.text = tip;
        this.sceneList = sceneList;
        gameObject.SetActive(true);
        StartCoroutine(LoadingProgress());

    }
    public void Close()
    {
        gameObject.SetActive(false);
    }
    public void SetPercent(float percent)
    {
        // Keeps the bar from moving backward when the partial sums from the loop are smaller than
        // the current value.
        if (loadingSlider.value>percent)
        {
            return;
        }
        loadingSlider.value = percent;
    }
       
}
