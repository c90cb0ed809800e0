/*
 * At Start, spawns a star display under this object showing the stage's earned star count, unless
 * ShowStar(false) was called first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageController : MonoBehaviour
{
    private bool showStar = true;
    public int stageId;

    void Start()
    {
        if (showStar)
        {
            int starCount = NormalSingleton<UserManager>.Instance.GetStageStarCount(stageId);
            GameObject stars = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Stars"), transform);
            stars.transform.localPosition = Vector3.zero;
            stars.transform.localRotation = Quaternion.identity;
            stars.transform.localScale = Vector3.one;
            stars.GetComponent<StarController>().SetData(starCount);
        }
    }

    /// <summary>
    /// Only matters before Start runs, because the stars are built once.
    /// </summary>
    public void ShowStar(bool showStar)
    {
        this.showStar = showStar;
    }
}
