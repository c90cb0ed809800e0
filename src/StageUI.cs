/*
 * Shows a stage's puzzle grid and lets the player page between stages. SetData picks the stage and
 * the first-stage hint; Open calls UpdateData and shows the panel only if it returns true.
 * UpdateData sets the prev and next buttons, then rejects unplayable, level-locked or
 * not-yet-enterable stages with a message box. Otherwise it hides world input, rebuilds one
 * PuzzleElement per puzzle id, sets the title and boss text, and broadcasts OnStageChange. The
 * prev and next handlers call SetData and UpdateData on the open panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StageUI : MonoBehaviour
{
    [Header("UIs")]
    public Text titleText;
    public Text bossText;
    public Button closeButton;
    public Button prevStageButton;
    public Button nextStageButton;
    public RectTransform stageScroll;
    public RectTransform stageContent;
    public GameObject firstFingerGo;

    /// <summary>
    /// Used until SetData runs; 1001 is also the only stage that can show the first-finger hint.
    /// </summary>
    private int stageId = 1001;

    void OnEnable()
    {
        closeButton.onClick.AddListener(OnClose);
        prevStageButton.onClick.AddListener(OnPrevStage);
        nextStageButton.onClick.AddListener(OnNextStage);        
    }

    void OnDisable()
    {
        closeButton.onClick.RemoveAllListeners();
        prevStageButton.onClick.RemoveAllListeners();
        nextStageButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Only stores the id and toggles the hint; Open or UpdateData must follow to redraw.
    /// </summary>
    public void SetData(int stageId)
    {
        this.stageId = stageId;

        // The hint shows on stage 1001 only while its puzzle at index 0 is not cleared.
        if ( stageId == 1001 && NormalSingleton<UserManager>.Instance.IsClearedPuzzle(stageId, 0) == false)
        {
            firstFingerGo.SetActive(true);
        }
        else
        {
            firstFingerGo.SetActive(false);
        }
    }

    public void Open()
    {
        // On failure UpdateData has already shown a message, and the panel is not activated.
        if (UpdateData())
        {
            NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Open);
            gameObject.SetActive(true);
        }
    }

    private bool UpdateData()
    {
        int prevStageId = NormalSingleton<ResourceManager>.Instance.GetPrevStage(stageId);
        // A result of -1 from GetPrevStage or GetNextStage hides the matching button.
        prevStageButton.gameObject.SetActive(prevStageId != -1);

        int nextStageId = NormalSingleton<ResourceManager>.Instance.GetNextStage(stageId);
        nextStageButton.gameObject.SetActive(nextStageId != -1);

        // Next is also hidden when the next stage's first puzzle cannot yet be entered.
        if (nextStageId != -1 && NormalSingleton<UserManager>.Instance.IsEnterable(nextStageId, 0) == false)
        {
            nextStageButton.gameObject.SetActive(false);
        }

        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(stageId);

        // The button visibility above is already set by the time these checks reject a stage and
        // return false.
        if ( stageData.Playable == false)
        {
            // 현재 이용할 수 없는 맵입니다.
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_CAN_NOT_SUPPORT), true);
            return false;
        }

        // The level check applies only to stages for which IsDivineIsland returns true.
        if (NormalSingleton<UserManager>.Instance.IsDivineIsland(stageData.Stageid) && NormalSingleton<UserManager>.Instance.GetLevel() < stageData.Requiredlevel)
        {
            // x 레벨 이상이 되어야 시도해 볼 수 있다.
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), string.Format( ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_USER_LEVEL2), stageData.Requiredlevel), true);
            return false;
        }

        if ( NormalSingleton<UserManager>.Instance.IsEnterable(stageId, 0) == false)
        {
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_HAVE_NOT_CLEARED), true);
            return false;
        }
        // World input is hidden only after every check passes.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnHideWorldControl", -1, ""));

        Utility.DestroyChild(stageContent);
        GameObject puzzleElement = Resources.Load<GameObject>("Prefabs/PuzzleElement");

        // Grid stages size the scroll at 150 per cell; for example, Width 4 and Height 3 give 600
        // by 450, with 150 by 150 cells in four columns.
        if (stageData.Height > 1)
        {
            // 정방형일 때
            stageScroll.sizeDelta = new Vector3(stageData.Width * 150, stageData.Height * 150);
            stageContent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(stageScroll.sizeDelta.x / stageData.Width, stageScroll.sizeDelta.y / stageData.Height);
            stageContent.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, 0);
            stageContent.GetComponent<GridLayoutGroup>().constraintCount = stageData.Width;
        }
        else
        {
            // 단층일 때
            float addSpace = 20 * (stageData.Puzzleidarray.Length - 1);
            // Single-row stages use 200 by 200 cells in three columns with 10 spacing. The width
            // adds 20 per extra puzzle, and the height uses integer division: 3 puzzles give 640
            // by 250, and 4 puzzles give 660 by 250.
            stageScroll.sizeDelta = new Vector3(600 + addSpace, 200 * (stageData.Puzzleidarray.Length / 3) + 50);
            stageContent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(600, 600) / 3;
            stageContent.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 0);
            stageContent.GetComponent<GridLayoutGroup>().constraintCount = 3;
        }

        int index = 0;
        foreach (var id in stageData.Puzzleidarray)
        {
            // Column and row come from the running index; for example, Width 3 and index 4 give
            // column 1, row 1.
            int wValue = index % stageData.Width;
            int hValue = index / stageData.Width;
            GameObject go = Instantiate(puzzleElement);
            go.transform.SetParent(stageContent, false);
            string boundary = string.Empty;

            // Only the four corners get corner styles; edge and inner cells share UI_Center, and
            // single-row stages pass an empty string.
            if (stageData.Height > 1)
            {
                if ( wValue == 0 && hValue == 0)
                {
                    boundary = "UI_LT";
                }
                else if( wValue == (stageData.Width-1) && hValue == 0)
                {
                    boundary = "UI_RT";
                }
                else if( wValue == 0 && hValue == (stageData.Height-1))
                {
                    boundary = "UI_LB";
                }
                else if( wValue == (stageData.Width-1) && hValue == (stageData.Height-1))
                {
                    boundary = "UI_RB";
                }
                else
                {
                    boundary = "UI_Center";
                }
            }

            // index++ passes the current index and then advances it for the next cell.
            go.GetComponent<PuzzleElement>().SetData(stageId, id, index++, stageContent.GetComponent<GridLayoutGroup>().cellSize, boundary);
        }

        titleText.text = stageData.Title();

        bossText.gameObject.SetActive(false);
        // The boss label shows only when the last puzzle is cleared and the stage type includes
        // Boss, and it takes that last puzzle's title.
        if (NormalSingleton<UserManager>.Instance.IsClearedPuzzle(stageData.Stageid, stageData.Puzzleidarray.Length - 1) && stageData.Stagetype.Contains(Define.TableData.StageType.Boss))
        {
            bossText.gameObject.SetActive(true);
            PuzzleTableData puzzleData = NormalSingleton<ResourceManager>.Instance.GetPuzzleData(stageData.Puzzleidarray[stageData.Puzzleidarray.Length - 1]);
            bossText.text = puzzleData.Title();
        }

        // Sent only after a successful rebuild, carrying the new stage id.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnStageChange", stageId, ""));

        return true;
    }

    private void OnPrevStage()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);

        int prevStageId = NormalSingleton<ResourceManager>.Instance.GetPrevStage(stageId);
        if (prevStageId == -1)
        {
            return;
        }

        SetData(prevStageId);
        // Redraws the already open panel without replaying the open sound.
        UpdateData();
    }

    private void OnNextStage()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);

        int nextStageId = NormalSingleton<ResourceManager>.Instance.GetNextStage(stageId);
        if (nextStageId == -1)
        {
            return;
        }

        SetData(nextStageId);
        UpdateData();
    }

    private void OnClose()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        // Restores the world input that UpdateData hid.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnShowWorldControl", -1, ""));
        gameObject.SetActive(false);
    }
}
