/*
 * Forwards a stage id and star flag to the linked StageController, which must happen before its
 * Start.
 */
using UnityEngine;

public class TowerController : MonoBehaviour
{
    public StageController stageController;
    public int stageId = 100001;

    public void SetData(int stageId, bool showStar)
    {
        this.stageId = stageId;
        stageController.stageId = stageId;
        stageController.ShowStar(showStar);
    }
}
