using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stars over a stage marker: as many shown, in list order, as the stage has earned.
/// </summary>
public class StarController : MonoBehaviour
{
    public List<GameObject> starList;

    /// <summary>
    /// Shows the first stars entries and hides the rest; for example, 2 of 3 shows the first two.
    /// </summary>
    public void SetData(int stars)
    {
        for (int i = 0; i < starList.Count; i++)
        {
            starList[i].SetActive(i < stars);
        }
    }
}
