/*
 * Keeps a UI element positioned over a world-space target on screen. On the first update with a
 * target, it finds the scene canvas and dungeon camera, reparents itself under the canvas and
 * moves to the back of the draw order. Each frame it projects a point above or below the target
 * into canvas coordinates.
 */
using UnityEngine;



public class HudController : MonoBehaviour
{
    public GameObject target;

    Canvas canvas;
    Camera dungeonCamera;
    bool showBottom;

    void OnEnable()
    {
        UpdateData();
    }

    void Update()
    {
        UpdateData();
    }

    void UpdateData()
    {
        // Target 객체가 없으면 위치를 갱신하지 않음
        if (!target)
        {
            return;
        }

        // Canvas and camera are looked up by object name once, then cached.
        if (!canvas)
        {
            canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            dungeonCamera = GameObject.Find("Dungeon Camera").GetComponent<Camera>();
            transform.SetParent(canvas.gameObject.transform);
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            transform.SetSiblingIndex(0);

            if (!canvas)
            {
                return;
            }
        }

        var screenSize = canvas.GetComponent<RectTransform>().sizeDelta;
        var targetPos = Vector3.zero;

        if (showBottom)
        {
            // The offset scales with the target's scale magnitude; scale (1,1,1) has magnitude
            // about 1.73, so this point is about 0.37 units below the target's position.
            targetPos = dungeonCamera.WorldToScreenPoint(target.transform.position + new Vector3(0, -0.5f * target.transform.localScale.magnitude + 0.5f, 0f));
        }
        else
        {
            // With scale (1,1,1) this point is about 2.23 units above the target's position.
            targetPos = dungeonCamera.WorldToScreenPoint(target.transform.position + new Vector3(0, 1f * target.transform.localScale.magnitude + 0.5f, 0f));
        }

        // Screen pixels become canvas units; e.g. x=960 on a 1920-wide screen with a 960-wide
        // canvas gives 480.
        var resizePos = new Vector2(targetPos.x / Screen.width * screenSize.x, targetPos.y / Screen.height * screenSize.y);
        // Subtracting half the canvas size moves the origin from the bottom-left corner to the
        // canvas center.
        GetComponent<RectTransform>().anchoredPosition = resizePos - canvas.GetComponent<RectTransform>().sizeDelta / 2f;
    }

    public void SetData(GameObject target, bool showBottom)
    {
        this.target = target;
        this.showBottom = showBottom;
        UpdateData();
    }
}
