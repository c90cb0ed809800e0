/*
 * Runs the title scene. On first launch an intro text screen shows for introDelay seconds, or
 * until skipped, followed by the logo screen. Later launches go straight to the logo screen, which
 * starts Play Games sign-in and loads LobbyScene after logoDelay. Skip comes from the button or,
 * on Android and the Windows editor, the Escape key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class TitleManager : MonoBehaviour
{
    public float introDelay = 1.0f;
    public float logoDelay = 1.0f;

    public GameObject introGo;
    public GameObject logoGo;
    public Text introTitle;
    public Button skipButton;

    bool isSkip = false;

    void OnEnable()
    {
        skipButton.onClick.AddListener(OnSkip);
    }

    void OnDisable()
    {
        skipButton.onClick.RemoveAllListeners();
    }

    void Start()
    {
        introGo.SetActive(false);
        logoGo.SetActive(false);

        if(UserManager.Instance.GetIsShowIntro())
        {
            StartCoroutine(CoLogoScene());
        }
        else
        {
            // The flag is stored before the intro plays, so a skipped or interrupted intro is not
            // shown again.
            UserManager.Instance.SetIsShowIntro();

            StartCoroutine(CoIntroScene());
        }        
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            // The isSkip check stops the click sound from repeating every frame while the key is
            // held.
            if (Input.GetKey(KeyCode.Escape) && !isSkip)
            {
                OnSkip();
            }
        }
    }

    IEnumerator CoIntroScene()
    {
        introTitle.text = ResourceManager.GetString(10002);

        introGo.SetActive(true);

        float elapsed = 0;

        // Skip only shortens this wait; CoLogoScene does not check isSkip, so the logo delay
        // always runs in full.
        while(elapsed < introDelay)
        {
            if(isSkip)
            {
                break;
            }

            elapsed += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        yield return CoLogoScene();
    }



    IEnumerator CoLogoScene()
    {
        // Called without force, so a player who declined sign-in before is not prompted.
        PlayServiceManager.Instance.Authenticate();

        logoGo.SetActive(true);        

        yield return new WaitForSeconds(logoDelay);

        SceneManager.LoadScene("LobbyScene");
    }

    void OnSkip()
    {
        SoundManager.Instance.Play(AudioClipKey.Click);

        isSkip = true;
    }
}
