using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message box opened by GameUtility.OpenMessageBox. Either button closes it, destroying it, and
/// then answers the callback: true for OK, false for Cancel.
/// </summary>
public class MessageBoxGUI : MonoBehaviour
{
    public Text titleText;
    public Text messageText;
    public Button okButton;
    public Button cancelButton;

    private System.Action<bool> callback;

    void OnEnable()
    {
        okButton.onClick.AddListener(OnOk);
        cancelButton.onClick.AddListener(OnCancel);
    }

    void OnDisable()
    {
        okButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// With okOnly the cancel button is hidden, so the box can only be acknowledged.
    /// </summary>
    public void Open(string title, string message, bool okOnly, System.Action<bool> callback)
    {
        titleText.text = title;
        messageText.text = message;
        this.callback = callback;

        okButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(!okOnly);
        gameObject.SetActive(true);
    }

    void OnOk()
    {
        Close(true);
    }

    void OnCancel()
    {
        Close(false);
    }

    /// <summary>
    /// The box is destroyed before the callback runs, so a callback that opens another box puts
    /// it over a box already on its way out.
    /// </summary>
    private void Close(bool result)
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        Destroy(gameObject);

        if (callback != null)
        {
            System.Action<bool> answer = callback;
            callback = null;
            answer(result);
        }
    }
}
