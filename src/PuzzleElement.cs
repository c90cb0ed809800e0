using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One puzzle cell on the stage panel. Pressing an enterable cell sets the stage and puzzle to load
/// and opens LoadingScene, the only way from the lobby into a puzzle; a locked cell only explains
/// why with a message.
/// </summary>
public class PuzzleElement : MonoBehaviour
{
    public Button button;
    public Image boundaryImage;
    public Text indexText;
    public GameObject lockGo;
    public GameObject clearGo;

    private int stageId;
    private int index;

    void OnEnable()
    {
        button.onClick.AddListener(OnClick);
    }

    void OnDisable()
    {
        button.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// index is the puzzle's position in the stage, shown counting from 1; puzzleId is not needed
    /// here, since the stage scene finds the puzzle by stage and index. boundary names the
    /// corner or centre frame image under Images; an empty one leaves the frame as it is.
    /// </summary>
    public void SetData(int stageId, int puzzleId, int index, Vector2 cellSize, string boundary)
    {
        this.stageId = stageId;
        this.index = index;

        GetComponent<RectTransform>().sizeDelta = cellSize;

        if (!string.IsNullOrEmpty(boundary))
        {
            boundaryImage.sprite = Resources.Load<Sprite>("Images/" + boundary);
        }

        indexText.text = (index + 1).ToString();

        lockGo.SetActive(!NormalSingleton<UserManager>.Instance.IsEnterable(stageId, index));
        clearGo.SetActive(NormalSingleton<UserManager>.Instance.IsClearedPuzzle(stageId, index));
    }

    /// <summary>
    /// Enterability is checked again on the press, so it follows progress made after SetData.
    /// </summary>
    void OnClick()
    {
        if (!NormalSingleton<UserManager>.Instance.IsEnterable(stageId, index))
        {
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_HAVE_NOT_CLEARED), true);
            return;
        }

        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<UserManager>.Instance.SetLoadingStageId(stageId);
        NormalSingleton<UserManager>.Instance.SetLoadingPuzzleIndex(index);
        SceneManager.LoadScene("LoadingScene");
    }
}
