using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the shared panels (message box, dialogue, input block, level-up). Each call makes a new
/// panel from its prefab over the whole canvas; the panel destroys itself when it closes.
/// </summary>
public static class GameUtility
{
    /// <summary>
    /// Shows a message with OK, and Cancel too unless okOnly. callback, when given, receives true
    /// for OK and false for Cancel.
    /// </summary>
    public static void OpenMessageBox(string title, string message, bool okOnly, System.Action<bool> callback = null)
    {
        GameObject go = OpenPanel("Prefabs/Panel - MessageBox");
        go.GetComponent<MessageBoxGUI>().Open(title, message, okOnly, callback);
    }

    /// <summary>
    /// Shows the lines one at a time; onEnd, when given, runs after the last one is closed.
    /// </summary>
    public static void OpenDialogueGUI(List<DialogueData> lines, System.Action onEnd)
    {
        GameObject go = OpenPanel("Prefabs/Panel - Dialogue");
        go.GetComponent<DialogueGUI>().Open(lines, onEnd);
    }

    /// <summary>
    /// Covers the screen so nothing can be pressed, for the given seconds or until CloseBlockGUI.
    /// </summary>
    public static void OpenBlockGUI(float seconds)
    {
        GameObject go = OpenPanel("Prefabs/Panel - Block");
        go.GetComponent<BlockGUI>().Open(seconds);
    }

    /// <summary>
    /// Removes every input block that is open.
    /// </summary>
    public static void CloseBlockGUI()
    {
        foreach (BlockGUI blockGUI in Object.FindObjectsOfType<BlockGUI>())
        {
            Object.Destroy(blockGUI.gameObject);
        }
    }

    public static void OpenLevelUpGUI(string title, long level, string text)
    {
        GameObject go = OpenPanel("Prefabs/Panel - LevelUp");
        go.GetComponent<LevelUpGUI>().Open(title, level, text);
    }

    /// <summary>
    /// Makes the panel from its prefab and stretches it over the object named "Canvas", drawn over
    /// the canvas's other children.
    /// </summary>
    private static GameObject OpenPanel(string prefabPath)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(prefabPath));
        var rectTransform = go.GetComponent<RectTransform>();
        rectTransform.SetAsLastSibling();

        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            go.transform.SetParent(canvas.transform);
        }
        else
        {
            Debug.Log("GameUtility::OpenPanel: Canvas Not Found for " + prefabPath);
        }

        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        // Anchors at both corners with zero size delta stretch the panel over the whole canvas.
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;
        return go;
    }
}
