/*
 * Shows a two-tab help panel stretched over the scene's "Canvas" object, with one tab for controls
 * and one for rules. Open reparents and sizes the panel, fills every label from ResourceManager
 * strings and starts on the controls tab. The tab buttons then swap which of the two panels is
 * active. Button listeners are added in OnEnable and removed in OnDisable. Closing raises an
 * "OnHelpClosed" event and then destroys the object, so each instance can be opened only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpUI : MonoBehaviour
{
    public Button closeButton;

    public Text titleText;
    public Text descriptionText;
    public Text controlSection1Text;
    public Text controlSection2Text;
    public Text controlSection3Text;
    public Text ruleSection1Text;
    public Text ruleSection2Text;
    public Text ruleSection3Text;

    public Button controlTab;
    public Text controlTabText;
    public Button ruleTab;
    public Text ruleTabText;

    public GameObject controlPanel;
    public GameObject rulePanel;

    void OnEnable()
    {
        closeButton.onClick.AddListener(OnClose);
        controlTab.onClick.AddListener(OnControl);
        ruleTab.onClick.AddListener(OnRule);
    }

    void OnDisable()
    {
        // RemoveAllListeners clears only listeners added from script, so enabling the object again
        // does not stack duplicate handlers.
        closeButton.onClick.RemoveAllListeners();
        controlTab.onClick.RemoveAllListeners();
        ruleTab.onClick.RemoveAllListeners();
    }

    public void Open()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Open);
        var rectTransform = GetComponent<RectTransform>();
        rectTransform.SetAsLastSibling();
        this.transform.SetParent(GameObject.Find("Canvas").transform);
        this.transform.localPosition = Vector3.zero;
        this.transform.localScale = Vector3.one;
        // Anchors spanning 0 to 1 with a zero sizeDelta make the panel exactly the size of its new
        // parent.
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;

        // Labels are refreshed on every Open, so they pick up the current strings before the panel
        // is shown.
        UpdateData();
        controlPanel.SetActive(true);
        rulePanel.SetActive(false);
        gameObject.SetActive(true);
    }

    public void UpdateData()
    {
        titleText.text = ResourceManager.GetString(11);
        descriptionText.text = ResourceManager.GetString(33);
        controlSection1Text.text = ResourceManager.GetString(51);
        controlSection2Text.text = ResourceManager.GetString(52);
        controlSection3Text.text = ResourceManager.GetString(53);
        ruleSection1Text.text = ResourceManager.GetString(34);
        ruleSection2Text.text = ResourceManager.GetString(35);
        ruleSection3Text.text = ResourceManager.GetString(36);
        controlTabText.text = ResourceManager.GetString(54);
        ruleTabText.text = ResourceManager.GetString(55);
    }

    void OnControl()
    {
        controlPanel.SetActive(true);
        rulePanel.SetActive(false);
    }

    void OnRule()
    {
        controlPanel.SetActive(false);
        rulePanel.SetActive(true);
    }

    void OnClose()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnHelpClosed", -1, ""));
        Destroy(gameObject);
    }
}
