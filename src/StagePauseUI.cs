/*
 * Runs the in-stage pause menu, where each button plays a click sound. Every button except the
 * sound toggle announces its choice by triggering a named CommandGameEvent through
 * GameEventManager. Open refreshes the labels before activating the object, and only the close
 * button hides the panel again. Listeners are added in OnEnable and removed in OnDisable, so
 * hiding and reopening the panel wires each button exactly once.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagePauseUI : MonoBehaviour
{
    public Button closeButton;
    public Button lobbyButton;
    public Button helpButton;
    public Button restartButton;
    public Button soundOnOffButton;

    public Text lobbyButtonText;
    public Text helpButtonText;
    public Text restartButtonText;
    public Text soundOnOffButtonText;
    public Image soundOnOffImage;

    void OnEnable()
    {
        closeButton.onClick.AddListener(OnClose);
        lobbyButton.onClick.AddListener(OnLobby);
        helpButton.onClick.AddListener(OnHelp);
        restartButton.onClick.AddListener(OnRestart);
        soundOnOffButton.onClick.AddListener(OnSoundOnOff);
    }

    void OnDisable()
    {
        closeButton.onClick.RemoveAllListeners();
        lobbyButton.onClick.RemoveAllListeners();
        helpButton.onClick.RemoveAllListeners();
        restartButton.onClick.RemoveAllListeners();
        soundOnOffButton.onClick.RemoveAllListeners();
    }

    public void Open()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Open);
        UpdateData();
        gameObject.SetActive(true);
    }

    public void UpdateData()
    {
        helpButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_HELP_BUTTON_TEXT);
        if (NormalSingleton<UserManager>.Instance.GetIsSoundOn())
        {
            soundOnOffButtonText.text = string.Format("{0} {1}", ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_BUTTON_TEXT), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_ON));
            // The icon shows the state a press would switch to: with sound on the off image is
            // loaded, and the reverse.
            soundOnOffImage.sprite = Resources.Load<Sprite>("Images/btn_sound_off");
        }
        else
        {
            soundOnOffButtonText.text = string.Format("{0} {1}", ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_BUTTON_TEXT), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_OFF));
            soundOnOffImage.sprite = Resources.Load<Sprite>("Images/btn_sound_on");
        }
        restartButtonText.text = ResourceManager.GetString(31);
        lobbyButtonText.text = ResourceManager.GetString(32);
    }

    void OnClose()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnPauseClosed", -1, ""));
        // The panel is only deactivated, not destroyed, so the same instance can be opened again.
        gameObject.SetActive(false);
    }

    void OnLobby()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        // Lobby and help only raise their events; this method leaves the pause panel active.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLobby", -1, ""));
    }

    void OnHelp()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnHelp", -1, ""));
    }

    void OnRestart()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        // An interstitial ad is requested only when the loading stage id has reached
        // EnableAdStageId. The restart event fires in both cases, right after the ad call returns.
        if (NormalSingleton<UserManager>.Instance.GetLoadingStageId() >= ResourceManager.EnableAdStageId)
        {
            NormalSingleton<Advertiser>.Instance.ShowInterstitial();
        }
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnRestart", -1, ""));
    }

    void OnSoundOnOff()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        // The stored setting is flipped first, so UpdateData reads the new value when it redraws
        // the label and icon.
        NormalSingleton<UserManager>.Instance.SetIsSoundOn(!NormalSingleton<UserManager>.Instance.GetIsSoundOn());
        UpdateData();
    }
}
