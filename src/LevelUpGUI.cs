using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-up panel opened by GameUtility.OpenLevelUpGUI with the new level and what it brought;
/// closing destroys it.
/// </summary>
public class LevelUpGUI : MonoBehaviour
{
    public Text titleText;
    public Text levelText;
    public Text descriptionText;
    public Button closeButton;

    void OnEnable()
    {
        closeButton.onClick.AddListener(OnClose);
    }

    void OnDisable()
    {
        closeButton.onClick.RemoveAllListeners();
    }

    public void Open(string title, long level, string text)
    {
        titleText.text = title;
        levelText.text = level.ToString();
        descriptionText.text = text;
        gameObject.SetActive(true);
    }

    void OnClose()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        Destroy(gameObject);
    }
}
