/*
 * Shows the stage result screen. SetData picks the clear or defeat panel and stores the results,
 * and Display activates the object. Activation makes OnEnable wire the buttons and their localized
 * labels, and Start then plays either the clear sequence or the defeat sound. Because Start reads
 * isCompleted only once, SetData has to be called before Start runs. Each button may show an
 * interstitial ad on later stages and then raises a named command event for other code to handle.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StageClearUI : MonoBehaviour
{
    public GameObject completeRoot;
    public GameObject defeatRoot;
    /// <summary>
    /// Both lists are indexed by star position and each must hold at least starCount entries,
    /// because CoClearDirecting indexes them from 0 to starCount - 1.
    /// </summary>
    public List<GameObject> starEffectList = new List<GameObject>();
    public List<GameObject> starImageList = new List<GameObject>();
    /// <summary>ロビーボタン</summary>
    public Button lobbyButton;
    /// <summary>次へボタン</summary>
    public Button nextButton;
    /// <summary>リトライボタン</summary>
    public Button restartButton;
    /// <summary>ロビーボタン(敗北時)</summary>
    public Button defeatLobbyButton;
    /// <summary>リトライボタン(敗北時)</summary>
    public Button defeatRestartButton;
    /// <summary>ロビーボタンテキスト</summary>
    public Text lobbyButtonText;
    /// <summary>次へボタンテキスト</summary>
    public Text nextButtonText;
    /// <summary>リトライボタンテキスト</summary>
    public Text restartButtonText;
    /// <summary>ロビーボタンテキスト(敗北時)</summary>
    public Text defeatLobbyButtonText;
    /// <summary>リトライボタンテキスト(敗北時)</summary>
    public Text defeatRestartButtonText;
    public Text scoreText;
    public Text rewardGoldText;
    public Text rewardExpText;

    /// <summary>
    /// SetData writes these result fields only on a clear, so after a defeat they keep their
    /// defaults. stageId keeps 1001 if SetData is never called.
    /// </summary>
    bool isCompleted = false;
    int starCount = 0;
    long rewardGold = 0;
    long rewardExp = 0;
    long score = 0;
    bool showLevelUp = false;
    int stageId = 1001;

    /// <summary>
    /// Listeners are added on every enable and cleared on disable, so hiding and showing the screen
    /// again does not stack duplicate handlers.
    /// </summary>
    private void OnEnable()
    {
        lobbyButton.onClick.AddListener(OnLobby);
        nextButton.onClick.AddListener(OnNext);
        restartButton.onClick.AddListener(OnRestartFromStart);
        defeatLobbyButton.onClick.AddListener(OnLobby);
        // The defeat retry raises "OnRestart", while the clear-panel retry raises
        // "OnRestartFromStart". The two differ only in the event name.
        defeatRestartButton.onClick.AddListener(OnRestart);

        // ボタンテキストを設定します.
        lobbyButtonText.text = ResourceManager.GetString(32);  // ロビー
        nextButtonText.text = ResourceManager.GetString(71);   // 次へ
        restartButtonText.text = ResourceManager.GetString(31);    // リトライ

        defeatLobbyButtonText.text = ResourceManager.GetString(32);    // ロビー
        defeatRestartButtonText.text = ResourceManager.GetString(31);  // リトライ
    }

    private void OnDisable()
    {
        // RemoveAllListeners clears the listeners added in code by OnEnable, not ones set up in
        // the inspector.
        lobbyButton.onClick.RemoveAllListeners();
        nextButton.onClick.RemoveAllListeners();
        restartButton.onClick.RemoveAllListeners();
        defeatLobbyButton.onClick.RemoveAllListeners();
        defeatRestartButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Waits 0.75 s and then 0.5 s per star, so with 3 stars the score counter starts after 2.25 s.
    /// Each counter tween runs for 1 s, but the coroutine waits only 0.5 s before the next one, so
    /// the counters overlap.
    /// </summary>
    IEnumerator CoClearDirecting()
    {
        // 勝利SE.
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Victory);

        // 順番に演出.
        yield return new WaitForSeconds(0.75f);
        for (int i = 0; i < starCount; i++)
        {
            starEffectList[i].SetActive(true);
            starImageList[i].SetActive(true);
            // Clip names are numbered from 1, so the star at index 0 plays OrchestraStar1.
            NormalSingleton<SoundManager>.Instance.PlaySFX("Sounds/Menu/Etc/OrchestraStar" + (i + 1));

            yield return new WaitForSeconds(0.5f);
        }

        if (score > 0)
        {
            long scoreValue = 0;
            // Tweens a captured local from 0 to score and rewrites the label on every update. "N0"
            // adds digit grouping with no decimals, so 12345 shows as 12,345 where the culture
            // uses commas.
            DOTween.To(() => scoreValue, (x) => scoreValue = x, score, 1).OnUpdate(() =>
            {
                scoreText.text = scoreValue.ToString("N0");
            });
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            // A zero or negative value is written directly without animation, and no wait is
            // added.
            scoreText.text = score.ToString("N0");
        }

        if (rewardGold > 0)
        {
            long rewardGoldValue = 0;
            DOTween.To(() => rewardGoldValue, (x) => rewardGoldValue = x, rewardGold, 1).OnUpdate(() =>
            {
                rewardGoldText.text = rewardGoldValue.ToString("N0");
            });
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            rewardGoldText.text = rewardGold.ToString("N0");
        }

        if (rewardExp > 0)
        {
            long rewardExpValue = 0;
            DOTween.To(() => rewardExpValue, (x) => rewardExpValue = x, rewardExp, 1).OnUpdate(() =>
            {
                rewardExpText.text = rewardExpValue.ToString("N0");
            });
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            rewardExpText.text = rewardExp.ToString("N0");
        }

        if (showLevelUp)
        {
            // Compares the current level with the level below it, so this relies on UserManager
            // already holding the new level.
            LevelTableData prevLevelData = NormalSingleton<ResourceManager>.Instance.GetLevelData(NormalSingleton<UserManager>.Instance.GetLevel() - 1);
            LevelTableData currentLevelData = NormalSingleton<ResourceManager>.Instance.GetLevelData(NormalSingleton<UserManager>.Instance.GetLevel());
            string changedParamText = string.Empty;
            long hp = currentLevelData.Healthpoint - prevLevelData.Healthpoint;
            // The HP line is added only when HP increased; otherwise the level-up dialog gets an
            // empty parameter text.
            if (hp > 0)
            {
                changedParamText = string.Format(ResourceManager.GetString(28), hp.ToString());
            }
            GameUtility.OpenLevelUpGUI(ResourceManager.GetString(27), NormalSingleton<UserManager>.Instance.GetLevel(), changedParamText);
            NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.LevelUp);
            NormalSingleton<PlayServiceManager>.Instance.ReportLevel((int)NormalSingleton<UserManager>.Instance.GetLevel());
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // BGM停止.
        NormalSingleton<SoundManager>.Instance.StopBGM();

        // A clear returns here, so the first-loss achievement and the defeat sound run only on a
        // defeat.
        if (isCompleted)
        {
            StartCoroutine(CoClearDirecting());
            return;
        }

        // 初敗北.
        if (NormalSingleton<UserManager>.Instance.GetIsFirstLose())
        {
            // The flag is cleared before the unlock, so the achievement is attempted only on the
            // first recorded loss.
            NormalSingleton<UserManager>.Instance.SetIsFirstLose(false);
            NormalSingleton<PlayServiceManager>.Instance.UnlockAchievement("YOUR_FIRST_LOSE_ACHIEVEMENT_ID");
        }

        // 敗北SE.
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Lose);
    }

    /// <summary>
    /// ステージ結果設定
    /// </summary>
    /// <param name="isCompleted">クリアしたか</param>
    /// <param name="starCount">星数</param>
    /// <param name="rewardGold">獲得ゴールド</param>
    /// <param name="rewardExp">獲得経験値</param>
    /// <param name="score">スコア</param>
    /// <param name="showLevelUp">レベルアップ表示</param>
    public void SetData(int stageId, bool isCompleted, int starCount, long rewardGold = 0, long rewardExp = 0, long score = 0, bool showLevelUp = false)
    {
        this.stageId = stageId;
        // On a defeat, isCompleted is not written and keeps its current value.
        if (isCompleted)
        {
            completeRoot.SetActive(true);
            defeatRoot.SetActive(false);
            this.isCompleted = isCompleted;
            this.starCount = starCount;
            this.rewardGold = rewardGold;
            this.rewardExp = rewardExp;
            this.score = score;
            this.showLevelUp = showLevelUp;
            // Labels are reset to "0" so they read zero until their counters start.
            scoreText.text = "0";
            rewardGoldText.text = "0";
            rewardExpText.text = "0";
        }
        else
        {
            completeRoot.SetActive(false);
            defeatRoot.SetActive(true);
        }
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Display()
    {
        // Activation triggers OnEnable every time, but Unity runs Start only once per component,
        // so displaying again does not replay the result sequence.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// ロビーボタン押下
    /// </summary>
    void OnLobby()
    {
        // Ads appear only from EnableAdStageId onward. The event is raised right after
        // ShowInterstitial without waiting for the ad.
        if (stageId >= ResourceManager.EnableAdStageId)
        {
            NormalSingleton<Advertiser>.Instance.ShowInterstitial();
        }

        // ロビーへコマンドイベント発行.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLobby", -1, ""));
    }

    /// <summary>
    /// 次へボタン押下
    /// </summary>
    void OnNext()
    {
        // Uses the same ad gate as OnLobby and raises "OnNext".
        if (stageId >= ResourceManager.EnableAdStageId)
        {
            NormalSingleton<Advertiser>.Instance.ShowInterstitial();
        }

        // 次ステージへのコマンドイベント発行.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnNext", -1, ""));
    }

    /// <summary>
    /// リトライボタン押下
    /// </summary>
    void OnRestart()
    {
        // Uses the same ad gate and raises "OnRestart", the defeat-panel retry.
        if (stageId >= ResourceManager.EnableAdStageId)
        {
            NormalSingleton<Advertiser>.Instance.ShowInterstitial();
        }

        // リトライへのコマンドイベント発行.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnRestart", -1, ""));
    }

    /// <summary>
    /// リトライボタン押下(最初から)
    /// </summary>
    void OnRestartFromStart()
    {
        // Uses the same ad gate and raises "OnRestartFromStart", the clear-panel retry.
        if (stageId >= ResourceManager.EnableAdStageId)
        {
            NormalSingleton<Advertiser>.Instance.ShowInterstitial();
        }

        // リトライへのコマンドイベント発行.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnRestartFromStart", -1, ""));
    }
}
