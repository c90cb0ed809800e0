/*
 * Shows a text label that follows a world object on screen for a fixed time and then destroys
 * itself. Callers set the text, target, lifetime and offset through SetData and activate the label
 * with Display. Each frame Update ages the label; once it has a target, it looks up the scene's
 * Canvas and Dungeon Camera on first use, reparents itself under the canvas, and converts the
 * target's world position into canvas coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalloonGUI : MonoBehaviour
{
    public Text titleText;

    private float duration = 1f;
    private float elapsed;

    private GameObject target = null;
    private Vector3 offset = Vector3.zero;

    private Canvas canvas;
    private Camera dungeonCamera;

    public void SetData(GameObject target, string text, float duration, Vector3 offset)
    {
        titleText.text = text;
        this.duration = duration;
        this.target = target;
        this.offset = offset;
    }

    public void Display()
    {
        gameObject.SetActive(true);
    }

    void Update()
    {
        // Lifetime is counted even while target is null, so the label still removes itself after
        // its duration.
        elapsed += Time.deltaTime;
        if (elapsed > duration)
        {
            Destroy(gameObject);
            return;
        }

        if (target == null)
        {
            return;
        }

        if (canvas == null)
        {
            canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            dungeonCamera = GameObject.Find("Dungeon Camera").GetComponent<Camera>();

            transform.SetParent(canvas.gameObject.transform);
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            transform.SetSiblingIndex(0);

            if (canvas == null)
                return;
        }
        Vector2 canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;

        // Aims above the target by its scale magnitude: a unit-scaled object (magnitude about
        // 1.73) puts the anchor about 1.73 units up, before the offset is added.
        Vector3 pos = dungeonCamera.WorldToScreenPoint(target.transform.position + new Vector3(0, 1 * target.transform.localScale.magnitude, 0) + offset);

        Vector2 posOnCanvas = new Vector2(pos.x / Screen.width * canvasSize.x, pos.y / Screen.height * canvasSize.y);

        // Pixels are scaled to canvas units, then half the canvas size is subtracted to move the
        // origin from bottom-left to center; with a 1920x1080 screen and canvas, pixel (960, 540)
        // maps to (0, 0).
        GetComponent<RectTransform>().anchoredPosition = posOnCanvas - canvas.GetComponent<RectTransform>().sizeDelta / 2f;

        // Moved to last sibling every frame so it draws over the canvas's other children.
        transform.SetAsLastSibling();
    }
}
