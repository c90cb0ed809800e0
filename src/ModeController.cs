/*
 * Toggles a cube between Check and Cross modes, animating its rotation and broadcasting the new
 * mode.
 */
using UnityEngine;

using DG.Tweening;


public class ModeController : MonoBehaviour
{
    CubeMode cubeMode;

    public CubeMode GetCubeMode()
    {
        return cubeMode;
    }

    public void ChangeMode()
    {
        if (cubeMode == CubeMode.Check)
        {
            cubeMode = CubeMode.Cross;
            // The rotation target is an absolute angle, so repeated toggles swing between 0 and 90
            // degrees.
            transform.DORotate(new Vector3(0, 90f, 0), 0.25f);
        }
        else if (cubeMode == CubeMode.Cross)
        {
            cubeMode = CubeMode.Check;
            transform.DORotate(new Vector3(0, 0, 0), 0.25f);
        }

        // The mode goes out as its integer enum value.
        GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnModeChanged", (int)cubeMode, ""));
    }
}
