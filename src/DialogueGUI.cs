using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialogue opened by GameUtility.OpenDialogueGUI: shows the lines one at a time, the next button
/// stepping on; after the last line the panel destroys itself and runs onEnd.
/// </summary>
public class DialogueGUI : MonoBehaviour
{
    public Text dialogueText;
    public Button nextButton;

    private List<DialogueData> lines;
    private int index;
    private System.Action onEnd;

    void OnEnable()
    {
        nextButton.onClick.AddListener(OnNext);
    }

    void OnDisable()
    {
        nextButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Starts on the first line; with no lines the panel closes at once.
    /// </summary>
    public void Open(List<DialogueData> lines, System.Action onEnd)
    {
        this.lines = lines;
        this.onEnd = onEnd;
        index = 0;
        gameObject.SetActive(true);

        if (this.lines.Count == 0)
        {
            Close();
            return;
        }

        ShowLine();
    }

    private void ShowLine()
    {
        dialogueText.text = lines[index].text;
    }

    void OnNext()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);

        index++;
        if (index < lines.Count)
        {
            ShowLine();
            return;
        }

        Close();
    }

    /// <summary>
    /// onEnd runs once, after the panel is marked for destruction.
    /// </summary>
    private void Close()
    {
        Destroy(gameObject);

        if (onEnd != null)
        {
            System.Action end = onEnd;
            onEnd = null;
            end();
        }
    }
}
