/*
 * Drives the settings panel. Open sends OnHideWorldControl, activates the object and fills every
 * label from ResourceManager strings and UserManager flags. Activation runs OnEnable, which binds
 * each button to a private handler, and deactivation clears those bindings so reopening does not
 * stack duplicates. The language, sound, music and vibrate handlers write the new value to
 * UserManager and call UpdateData, so labels and icons match at once; the language handlers also
 * broadcast OnLanguageChanged. Reset asks through a message box and, on confirm, wipes user data,
 * reloads the title scene and restores the chosen language.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every button, text and image field must be assigned in the scene, because OnEnable and
/// UpdateData dereference all of them without null checks.
/// </summary>
public class SettingUI : MonoBehaviour
{
    [Header("UI Components")]
    public Button closeButton;
    public Button koreanButton;
    public Button englishButton;
    public Button chineseSimplifiedButton;
    public Button chineseTraditionalButton;
    public Button russianButton;
    public Button japaneseButton;
    public Button helpButton;
    public Button removeAdButton;
    public Button soundOnOffButton;
    public Button reviewButton;
    public Button resetButton;
    public Button musicOnOffButton;
    public Button achievementButton;
    public Button leaderboardButton;
    public Button vibrateOnOffButon;

    public Text titleText;
    public Text helpButtonText;
    public Text removeAdButtonText;
    public Text soundOnOffButtonText;
    public Text reviewButtonText;
    public Text resetButtonText;
    public Text musicOnOffButtonText;
    public Text achievementButtonText;
    public Text leaderboardButtonText;
    public Text vibrateOnOffButtonText;

    /// <summary>
    /// UpdateData swaps these between on and off sprites; vibrate has no matching image.
    /// </summary>
    public Image soundOnOffImage;
    public Image musicOnOffImage;

    /// <summary>
    /// Listeners are attached each time the panel becomes active, which Open triggers through
    /// SetActive(true).
    /// </summary>
    void OnEnable()
    {
        closeButton.onClick.AddListener(OnClose);
        koreanButton.onClick.AddListener(OnKorean);
        englishButton.onClick.AddListener(OnEnglish);
        chineseSimplifiedButton.onClick.AddListener(OnChineseSimplified);
        chineseTraditionalButton.onClick.AddListener(OnChineseTraditional);
        russianButton.onClick.AddListener(OnRussian);
        japaneseButton.onClick.AddListener(OnJapanese);
        helpButton.onClick.AddListener(OnHelp);
        removeAdButton.onClick.AddListener(OnRemoveAd);
        soundOnOffButton.onClick.AddListener(OnSoundOnOff);
        reviewButton.onClick.AddListener(OnReview);
        resetButton.onClick.AddListener(OnReset);
        musicOnOffButton.onClick.AddListener(OnMusicOnOff);
        achievementButton.onClick.AddListener(OnAchievement);
        leaderboardButton.onClick.AddListener(OnLeaderboard);
        vibrateOnOffButon.onClick.AddListener(OnVibrateOnOff);
    }

    /// <summary>
    /// RemoveAllListeners clears the listeners added from script, so the next OnEnable starts from
    /// an empty set and each click fires its handler once.
    /// </summary>
    void OnDisable()
    {
        closeButton.onClick.RemoveAllListeners();
        koreanButton.onClick.RemoveAllListeners();
        englishButton.onClick.RemoveAllListeners();
        chineseSimplifiedButton.onClick.RemoveAllListeners();
        chineseTraditionalButton.onClick.RemoveAllListeners();
        russianButton.onClick.RemoveAllListeners();
        japaneseButton.onClick.RemoveAllListeners();
        helpButton.onClick.RemoveAllListeners();
        removeAdButton.onClick.RemoveAllListeners();
        soundOnOffButton.onClick.RemoveAllListeners();
        reviewButton.onClick.RemoveAllListeners();
        resetButton.onClick.RemoveAllListeners();
        musicOnOffButton.onClick.RemoveAllListeners();
        achievementButton.onClick.RemoveAllListeners();
        leaderboardButton.onClick.RemoveAllListeners();
        vibrateOnOffButon.onClick.RemoveAllListeners();
    }

    public void Open()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Open);
        // Hides world input while the panel is up; OnClose sends the matching OnShowWorldControl.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnHideWorldControl", -1, ""));

        // Activating first runs OnEnable and binds the buttons before the labels are filled.
        gameObject.SetActive(true);
        UpdateData();
    }

    /// <summary>
    /// Re-reads every label from ResourceManager, so calling it after a language change redraws the
    /// panel in the new language.
    /// </summary>
    public void UpdateData()
    {
        titleText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_UI_TITLE);
        helpButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_HELP_BUTTON_TEXT);
        removeAdButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_REMOVE_AD_BUTTON_TEXT);

        if (NormalSingleton<UserManager>.Instance.GetIsSoundOn())
        {
            // Toggle labels put a fixed caption and the current state on two lines, with the
            // caption first and the ON or OFF string second.
            soundOnOffButtonText.text = string.Format("{0}\n{1}",
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_BUTTON_TEXT),
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_ON)
                                                    );
            // While sound is on the icon loads the off sprite, and while sound is off it loads the
            // on sprite, so the image shows the opposite of the label's state.
            soundOnOffImage.sprite = Resources.Load<Sprite>("Images/btn_sound_off");
        }
        else
        {
            soundOnOffButtonText.text = string.Format("{0}\n{1}",
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_BUTTON_TEXT),
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_OFF)
                                                    );
            soundOnOffImage.sprite = Resources.Load<Sprite>("Images/btn_sound_on");
        }

        if (NormalSingleton<UserManager>.Instance.GetIsMusicOn())
        {
            // Music reuses the sound ON and OFF state strings; only the caption differs.
            musicOnOffButtonText.text = string.Format("{0}\n{1}",
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_MUSIC_ON_OFF_BUTTON_TEXT),
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_ON)
                                                    );
            musicOnOffImage.sprite = Resources.Load<Sprite>("Images/btn_music_off");
        }
        else
        {
            musicOnOffButtonText.text = string.Format("{0}\n{1}",
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_MUSIC_ON_OFF_BUTTON_TEXT),
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_OFF)
                                                    );
            musicOnOffImage.sprite = Resources.Load<Sprite>("Images/btn_music_on");
        }

        if (NormalSingleton<UserManager>.Instance.GetIsVibrateOn())
        {
            // Vibrate follows the same label pattern but has no icon to swap.
            vibrateOnOffButtonText.text = string.Format("{0}\n{1}",
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.VIBRATE_ON_OFF_BUTTON_TEXT),
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_ON)
                                                    );
        }
        else
        {
            vibrateOnOffButtonText.text = string.Format("{0}\n{1}",
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.VIBRATE_ON_OFF_BUTTON_TEXT),
                                                    ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_SOUND_ON_OFF_OFF)
                                                    );
        }
        reviewButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_REVIEW_BUTTON_TEXT);
        resetButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SETTING_RESET_BUTTON_TEXT);
        achievementButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.ACHIEVEMENT_BUTTON_TEXT);
        leaderboardButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.LEADERBOARD_BUTTON_TEXT);
    }

    private void OnClose()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnShowWorldControl", -1, ""));
        // Hiding the panel runs OnDisable, which strips the button listeners.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each language handler stores the choice, broadcasts OnLanguageChanged for other listeners,
    /// and calls UpdateData so this panel's own labels switch at once. Choosing the current
    /// language again repeats all three steps.
    /// </summary>
    private void OnKorean()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<UserManager>.Instance.SetLanguage(SystemLanguage.Korean);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLanguageChanged", -1, ""));
        UpdateData();
    }


    private void OnEnglish()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<UserManager>.Instance.SetLanguage(SystemLanguage.English);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLanguageChanged", -1, ""));
        UpdateData();
    }

    private void OnChineseSimplified()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<UserManager>.Instance.SetLanguage(SystemLanguage.ChineseSimplified);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLanguageChanged", -1, ""));
        UpdateData();
    }

    private void OnChineseTraditional()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<UserManager>.Instance.SetLanguage(SystemLanguage.ChineseTraditional);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLanguageChanged", -1, ""));
        UpdateData();
    }

    private void OnRussian()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<UserManager>.Instance.SetLanguage(SystemLanguage.Russian);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLanguageChanged", -1, ""));
        UpdateData();
    }

    private void OnJapanese()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<UserManager>.Instance.SetLanguage(SystemLanguage.Japanese);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLanguageChanged", -1, ""));
        UpdateData();
    }

    private void OnHelp()
    {
        // Loads the help prefab and instantiates it with no parent on every click, so repeated
        // clicks create separate help panels; unlike most handlers it plays no click sound itself.
        GameObject help = Resources.Load<GameObject>("Prefabs/Panel - Help");
        GameObject go = Instantiate(help);

        HelpUI helpUI = go.GetComponent<HelpUI>();
        helpUI.Open();
    }

    private void OnSoundOnOff()
    {
        // The click plays before the flag flips.
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);

        bool isSoundOn = NormalSingleton<UserManager>.Instance.GetIsSoundOn();
        // Writes the inverted flag, so one click turns on into off or off into on; UpdateData then
        // redraws the label and the icon.
        NormalSingleton<UserManager>.Instance.SetIsSoundOn(!isSoundOn);

        UpdateData();
    }

    private void OnMusicOnOff()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);

        bool isMusicOn = NormalSingleton<UserManager>.Instance.GetIsMusicOn();
        NormalSingleton<UserManager>.Instance.SetIsMusicOn(!isMusicOn);


        UpdateData();
    }

    /// <summary>
    /// Callback from the reset message box; a false result only plays the click sound.
    /// </summary>
    private void OnConfirmReset(bool result)
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);

        if (result)
        {
            // The language is read before ResetData so the user's choice survives the wipe and can
            // be written back below.
            SystemLanguage language = NormalSingleton<UserManager>.Instance.GetLanguage();

            // Background music is stopped before data is cleared and the title scene is loaded.
            NormalSingleton<SoundManager>.Instance.StopBGM();
            NormalSingleton<UserManager>.Instance.ResetData();
            // A non-additive SceneManager.LoadScene completes on the next frame, so the
            // SetLanguage below still runs in this frame, after ResetData.
            SceneManager.LoadScene("TitleScene");
            NormalSingleton<UserManager>.Instance.SetLanguage(language);
        }
    }

    private void OnReset()
    {
        // Opens a confirm box and hands the answer to OnConfirmReset; nothing is reset until that
        // callback receives true.
        GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.ASK_RESET), false, OnConfirmReset);
    }

    private void OnRemoveAd()
    {
        // Shows a not-supported message only; no purchase logic runs here.
        GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_NOT_SUPPORTED), true);
    }

    private void OnReview()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        // Builds the store page address from Application.identifier, so it follows the bundle id
        // of the running build.
        Application.OpenURL(string.Format("http://play.google.com/store/apps/details?id={0}", Application.identifier));
    }

    private void OnAchievement()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        // The achievement and leaderboard handlers only play a click and defer to
        // PlayServiceManager.
        NormalSingleton<PlayServiceManager>.Instance.ShowAchievements();
    }

    private void OnLeaderboard()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<PlayServiceManager>.Instance.ShowLeaderboard();
    }

    private void OnVibrateOnOff()
    {
        // Toggles vibrate without a click sound, then redraws the label.
        if (NormalSingleton<UserManager>.Instance.GetIsVibrateOn())
        {
            NormalSingleton<UserManager>.Instance.SetIsVibrateOn(false);
        }
        else
        {
            NormalSingleton<UserManager>.Instance.SetIsVibrateOn(true);
        }

        UpdateData();
    }
}
