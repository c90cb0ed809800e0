/*
 * Builds and runs one grid puzzle with a number clue beside each row and above each column, and
 * plays its clear sequence. SetData must run before Display, which creates the cubes, the clue
 * texts and the mode button, and then may open the tutorial dialogue. EasyTouch taps and straight
 * drags rotate cubes in the current mode, and each one ends in CheckGameClear. That check turns
 * fully correct rows and columns to their answer. When every cell matches, it sets
 * isDirectingClear and starts CoStartDirection, which ignores input until its closing
 * OnClearPuzzleFinish event comes back through OnGameEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using Stores;
using TMPro;
using UnityEngine;

#pragma warning disable 612
/// <summary>
/// Expects cubePrefab to carry a CubeController, textPrefab a TextMeshPro, dragPrefab a DragQuad
/// and modePrefab a ModeController, because the code fetches each with GetComponent and does not
/// check for null.
/// </summary>
public class PuzzleManager : MonoBehaviour
{
    public Camera puzzleCamera;
    public GameObject cubePrefab;
    public GameObject textPrefab;
    public GameObject dragPrefab;
    public GameObject modePrefab;

    /// <summary>
    /// Holds the grid cubes in row-major order, so the cube at row y, column x is at index y * unit
    /// + x. CheckGameClear and CoStartDirection both index it this way.
    /// </summary>
    private List<GameObject> cubeList = new();
    /// <summary>
    /// Holds the clue text objects so that CoStartDirection can destroy them before it gathers the
    /// cubes.
    /// </summary>
    private List<GameObject> numberList = new();
    /// <summary>
    /// Stores the grid side length. It stays at -1 until SetData runs, and the Display loops then
    /// create nothing.
    /// </summary>
    private int unit = -1;
    /// <summary>
    /// Stores the answer colours, indexed [y, x]. A cell holding PuzzleUtility.Blank counts as
    /// correct only when its cube is Off or Cross.
    /// </summary>
    private int[,] map;
    private int stageId = 1;
    private int puzzleId = 1;
    private int puzzleIndex = 0;
    /// <summary>
    /// Becomes true in CheckGameClear once the puzzle is solved, and the input handlers return
    /// early while it is set. Only an OnClearPuzzleFinish event clears it again.
    /// </summary>
    private bool isDirectingClear = false;
    private GameObject modeGo;
    private GameObject dragGo;
    private GameObject dragRootGo;
    /// <summary>
    /// Starts with the mode button's value in Display and changes when an OnModeChanged event
    /// arrives. Every tap and drag rotation passes it on.
    /// </summary>
    private CubeMode cubeMode;
    /// <summary>
    /// Holds the cubes that the current drag covers. OnDrag rebuilds it on every call, and
    /// OnDragEnd uses the last version.
    /// </summary>
    private List<GameObject> selectedList = new();
    /// <summary>
    /// Holds the world position of the cube the drag started on, not the finger's position, so the
    /// selection always lines up with that cube.
    /// </summary>
    private Vector3 dragStartPosition = Vector3.zero;
    /// <summary>
    /// Holds the tutorial hand. It is destroyed when the clear sequence starts, and
    /// CoSecondTutorial stops once it reads as null.
    /// </summary>
    private GameObject fingerGo;
    private StageManager stageManager;
    /// <summary>
    /// Keeps the selection size from the previous OnDrag call, so the click sound plays only when
    /// the size changes.
    /// </summary>
    private int selectedCount = 0;

    /// <summary>
    /// Only stores the values. Nothing is rebuilt until Display is called.
    /// </summary>
    public void SetData(StageManager stageManager, int[,] newMap, int newUnit, int stageId, int puzzleId, int puzzleIndex)
    {
        this.map = newMap;
        this.unit = newUnit;
        this.stageId = stageId;
        this.puzzleId = puzzleId;
        this.puzzleIndex = puzzleIndex;
        this.stageManager = stageManager;
    }

    /// <summary>
    /// Destroys every child, including the clue texts, the mode button, the boss preview cubes and
    /// the tutorial hand. dragGo is created without a parent, so it survives.
    /// </summary>
    public void Clean()
    {
        Utility.DestroyChild(transform);
        cubeList.Clear();
    }

    /// <summary>
    /// Lays out the grid from the top-left corner with cells 1.5 apart. Row clues grow to the left
    /// and column clues grow upward.
    /// </summary>
    public void Display()
    {
        List<List<int>> rowList;
        List<List<int>> colList;
        // The out arguments come in the order columns, then rows.
        PuzzleUtility.CreateMap(unit, map, out colList, out rowList);

        // Sets the y position of the top row, with each row 1.5 lower. For unit 5 the rows sit at
        // y 8, 6.5, 5, 3.5 and 2.
        float height = 8.0f;
        for (int y = 0; y < unit; y++)
        {
            for (int x = 0; x < unit; x++)
            {
                GameObject newGameObject = Instantiate(cubePrefab,
                    new Vector3(x * 1.5f, height - y * 1.5f, 0), Quaternion.identity, transform);
                // Each cube receives a state taken from whether the map cell is Blank, plus the
                // map value converted to a colour.
                newGameObject.GetComponent<CubeController>().SetData(
                    map[y, x] == PuzzleUtility.Blank ? CubeState.Off : CubeState.On,
                    PuzzleUtility.ConvertAndroidColor(
                        (uint)map[y, x]));
                cubeList.Add(newGameObject);
            }
        }

        for (int y = 0; y < unit; y++)
        {
            // Places the row clues from x -1.5 leftward in steps of 0.8, so the first clue sits
            // nearest the grid.
            for (int x = 0; x < rowList[y].Count; x++)
            {
                GameObject newGameObject = Instantiate(textPrefab,
                    new Vector3(-1.5f - x * 0.8f, height - y * 1.5f, 0), Quaternion.identity, transform);
                newGameObject.GetComponent<TextMeshPro>().text = rowList[y][x].ToString();
                numberList.Add(newGameObject);
            }

            // Here y is used as a column index, so colList needs unit entries. The clues for
            // column y start 1.5 above the top row and rise in steps of 0.8.
            for (int x = 0; x < colList[y].Count; x++)
            {
                GameObject newGameObject = Instantiate(textPrefab,
                    new Vector3(y * 1.5f, height + 1.5f + x * 0.8f, 0), Quaternion.identity, transform);
                newGameObject.GetComponent<TextMeshPro>().text = colList[y][x].ToString();
                numberList.Add(newGameObject);
            }
        }

        //! 캐릭터 선택 모드 버튼
        modeGo = Instantiate(modePrefab, new Vector3(-1.75f, height + 2 - 0.25f, 0), Quaternion.identity, transform);
        cubeMode = modeGo.GetComponent<ModeController>().GetCubeMode();

        // Runs last, so the dialogue opens over a grid that is already built.
        CheckTutorial();
    }

    /// <summary>
    /// Repeats a hint animation: three taps along the top row, then drags along the second and
    /// third rows. Each yield gives CoStartDirection a chance to destroy the hand, so the reference
    /// is checked again after every step, and the loop and the coroutine end once it reads as null.
    /// </summary>
    private IEnumerator CoSecondTutorial()
    {
        while (fingerGo != null)
        {
            if (fingerGo == null) break;
            fingerGo.transform.localPosition = new Vector3(0, 6, -1);
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOScale(1.5f, 0.5f).WaitForCompletion();
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOScale(1f, 0.5f).WaitForCompletion();
            if (fingerGo == null) break;
            fingerGo.transform.localPosition = new Vector3(3, 6, -1);
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOScale(1.5f, 1f).WaitForCompletion();
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOScale(1f, 0.5f).WaitForCompletion();
            if (fingerGo == null) break;
            fingerGo.transform.localPosition = new Vector3(6, 6, -1);
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOScale(1.5f, 1f).WaitForCompletion();
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOScale(1f, 0.5f).WaitForCompletion();
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOLocalMove(new Vector3(0, 4.5f, -1), 0.5f).WaitForCompletion();
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOLocalMove(new Vector3(6, 4.5f, -1), 1f).WaitForCompletion();
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOLocalMove(new Vector3(0, 3, -1), 0.5f).WaitForCompletion();
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOLocalMove(new Vector3(1.5f, 3, -1), 1f).WaitForCompletion();
            if (fingerGo == null) break;
            fingerGo.transform.localPosition = new Vector3(4.5f, 3, -1);
            yield return new WaitForSeconds(0.5f);
            if (fingerGo == null) break;
            yield return fingerGo.transform.DOLocalMove(new Vector3(6, 3, -1), 1f).WaitForCompletion();
        }

        yield return null;
    }

    /// <summary>
    /// Runs as the dialogue's close callback. Only puzzles 0 and 1 of stage 1001 get a hand, and
    /// puzzle 2's dialogue shows none.
    /// </summary>
    private void OnDialogueEnd()
    {
        if (stageId != 1001)
        {
            return;
        }

        if (puzzleIndex == 0)
        {
            fingerGo = Instantiate(Resources.Load<GameObject>("Prefabs/Finger"), gameObject.transform);
            fingerGo.transform.localPosition = new Vector3(0, 4.5f, -1);
            // Loops forever, sliding the hand 6 units right along the second row and then
            // restarting. It is only removed when CoStartDirection destroys the hand.
            fingerGo.transform.DOMoveX(6, 1).SetRelative(true).SetLoops(-1);
        }
        else if (puzzleIndex == 1)
        {
            fingerGo = Instantiate(Resources.Load<GameObject>("Prefabs/Finger"), gameObject.transform);
            fingerGo.transform.localPosition = new Vector3(0, 6, -1);
            StartCoroutine(CoSecondTutorial());
        }
    }

    /// <summary>
    /// Opens a dialogue only for the first three puzzles of stage 1001. Every other stage and
    /// puzzle shows nothing.
    /// </summary>
    private void CheckTutorial()
    {
        if (stageId != 1001)
        {
            return;
        }

        if (puzzleIndex == 0)
        {
            GameUtility.OpenDialogueGUI(new List<DialogueData>
            {
                new DialogueData(ResourceManager.GetString(Define.String._3_Rotate)),
                new DialogueData(ResourceManager.GetString(Define.String._4_Rotate))
            }, OnDialogueEnd);
        }
        else if (puzzleIndex == 1)
        {
            GameUtility.OpenDialogueGUI(new List<DialogueData>
            {
                new DialogueData(ResourceManager.GetString(Define.String._7_FillCube)),
                new DialogueData(ResourceManager.GetString(Define.String._8_Rule)),
                new DialogueData(ResourceManager.GetString(Define.String._9_NumberRule))
            }, OnDialogueEnd);
        }
        else if (puzzleIndex == 2)
        {
            GameUtility.OpenDialogueGUI(new List<DialogueData>
            {
                new DialogueData(ResourceManager.GetString(Define.String._10_MultipleSelect)),
                new DialogueData(ResourceManager.GetString(Define.String._11_SwitchMode)),
                new DialogueData(ResourceManager.GetString(Define.String._12_Cross)),
                new DialogueData(ResourceManager.GetString(Define.String._13_YouCanSendSpirit))
            }, OnDialogueEnd);
        }
    }

    /// <summary>
    /// Runs once per clear. It shrinks the unused cells, gathers the On cubes into a tighter grid,
    /// and, on a boss stage's last puzzle, shows the whole stage picture with a blast. It then
    /// shows the title, pulls every cube into one point, clears the board and raises the finish
    /// event.
    /// </summary>
    private IEnumerator CoStartDirection()
    {
        if (fingerGo != null)
        {
            Destroy(fingerGo);
        }

        NormalSingleton<GameEventManager>.Instance.TriggerEvent(
            new CommandGameEvent(PuzzleCommand.OnClearPuzzleStart, -1));

        // This is read before anything is destroyed, and it decides whether the boss layout runs.
        bool isLastAttack = NormalSingleton<ResourceManager>.Instance.IsLastPuzzleIndex(stageId, puzzleIndex);

        for (int i = 0; i < numberList.Count; i++)
        {
            Destroy(numberList[i]);
        }

        numberList.Clear();
        Destroy(modeGo);

        Vector3 cameraPosition = puzzleCamera.transform.position;
        // Centres the gathered grid on the camera with a spacing of 1. For unit 5 this adds -2 to
        // x and 3 to y, so the cubes run from camera x - 2 to camera x + 2.
        cameraPosition.x += -unit / 2f + 0.5f;
        cameraPosition.y += unit / 2f + 0.5f;
        float scale = 1f;
        // Starts at 100 as a sentinel and tracks the lowest row reached, so the clear text can be
        // placed beneath it.
        float minY = 100;
        for (int y = 0; y < unit; y++)
        {
            for (int x = 0; x < unit; x++)
            {
                GameObject go = cubeList[y * unit + x];
                go.GetComponent<CubeController>().SetRotateToAnswer(false, false);
                go.GetComponent<CubeController>().colorCube.transform.localScale = new Vector3(0.1f, 1f, 1f);
                // Shrinks the Off and Cross cubes away and moves only the On cubes. minY is still
                // updated for every cell, because the same loop covers them all.
                if (go.GetComponent<CubeController>().GetCubeState() == CubeState.Off ||
                    go.GetComponent<CubeController>().GetCubeState() == CubeState.Cross)
                {
                    cubeList[y * unit + x].transform.DOScale(Vector3.zero, 0.5f);
                }
                else
                {
                    cubeList[y * unit + x].transform.DOMove(
                        new Vector3(
                            cameraPosition.x + x * scale,
                            cameraPosition.y - y * scale,
                            0), 0.5f);
                }

                if (cameraPosition.y - y * scale < minY)
                {
                    minY = cameraPosition.y - y * scale;
                }
            }
        }

        List<GameObject> previousList = new();

        yield return new WaitForSeconds(1f);

        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(stageId);

        // Runs only when this is the stage's last puzzle and the stage type contains Boss.
        if (isLastAttack && stageData.Stagetype.Contains(Define.TableData.StageType.Boss))
        {
            // Makes the layout smaller for tall stages: stages 9 or more puzzles high use 0.3, and
            // the rest use 0.5.
            scale = 0.5f;
            if (stageData.Height >= 9)
            {
                scale = 0.3f;
            }

            Vector3 bossStageCameraPos = puzzleCamera.transform.position;
            // Centres the full stage picture on the camera. For unit 5, Width 3 and scale 0.5, x
            // changes by (-7.5 + 0.5) * 0.5 = -3.5.
            bossStageCameraPos.x += (-unit * stageData.Width / 2f + 0.5f) * scale;
            bossStageCameraPos.y += (unit * stageData.Height / 2f + 0.5f) * scale;

            List<PuzzleTableData> puzzleDataList = NormalSingleton<ResourceManager>.Instance.GetPuzzleDataList(stageId);

            // 가장 위 한 줄은 제외하고 보스 아래의 퍼즐 만들기.
            for (int y = 0; y < stageData.Height; y++)
            {
                for (int x = 0; x < stageData.Width; x++)
                {
                    // Leaves the last slot (Width - 1, Height - 1) empty, because the current
                    // puzzle's own cubes move into it below.
                    if (y == stageData.Height - 1 && x == stageData.Width - 1)
                    {
                        break;
                    }

                    for (int cubeY = 0; cubeY < unit; cubeY++)
                    {
                        for (int cubeX = 0; cubeX < unit; cubeX++)
                        {
                            // Assumes puzzleDataList is ordered slot by slot, row-major, and that
                            // each Mapdata is a flat unit-by-unit array in row-major order.
                            int index = y * stageData.Width + x;
                            Color color = PuzzleUtility.ConvertAndroidColor((uint)puzzleDataList[index].Mapdata[cubeY * unit + cubeX]);
                            // Skips cells whose converted colour is white, so they get no cube at
                            // all.
                            if (color == Color.white)
                            {
                                continue;
                            }

                            // Offsets each cell by its slot, which is unit * scale wide and high.
                            // Slots go right as x grows and down as y grows.
                            Vector3 targetPos = new Vector3(
                                bossStageCameraPos.x + cubeX * scale + (x * unit * scale),
                                bossStageCameraPos.y - cubeY * scale - (y * unit * scale));

                            GameObject go = Instantiate(cubePrefab, targetPos, Quaternion.identity, transform);
                            go.transform.localScale = Vector3.one * scale;
                            CubeState state = puzzleDataList[index].Mapdata[cubeY * unit + cubeX]
                                                  == PuzzleUtility.Blank
                                ? CubeState.Off
                                : CubeState.On;
                            go.GetComponent<CubeController>().SetData(state, color);
                            go.GetComponent<CubeController>().SetRotateToAnswer(false, false);
                            go.GetComponent<CubeController>().colorCube.transform.localScale =
                                new Vector3(0.1f, 1f, 1f);
                            previousList.Add(go);

                            if (targetPos.y < minY)
                            {
                                minY = targetPos.y;
                            }
                        }
                    }
                }
            }

            // 가장 위 한 줄만 보스퍼즐을 정답 처리 하기.
            for (int cubeY = 0; cubeY < unit; cubeY++)
            {
                for (int cubeX = 0; cubeX < unit; cubeX++)
                {
                    GameObject go = cubeList[cubeY * unit + cubeX];

                    Vector3 targetPos = new Vector3(
                        bossStageCameraPos.x + cubeX * scale + (stageData.Width - 1) * unit * scale,
                        bossStageCameraPos.y - cubeY * scale - (stageData.Height - 1) * unit * scale);

                    if (go.GetComponent<CubeController>().GetCubeState() == CubeState.On)
                    {
                        go.transform.DOMove(targetPos, 0.5f);
                        go.transform.DOScale(Vector3.one * scale, 0.5f);
                    }
                }
            }

            yield return new WaitForSeconds(1f);

            // 폭발 이펙트
            GameObject attackObject =
                Instantiate(Resources.Load<GameObject>("Prefabs/Attacks/FirePillarBlast"), puzzleCamera.transform);
            attackObject.SetLayer(LayerMask.NameToLayer("MainCameraEffect"), true);
            attackObject.transform.localPosition =
                new Vector3(0, -2, -puzzleCamera.transform.position.z - 1.0f);
            attackObject.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            // A FinalBoss stage makes the blast twice as large as other boss stages.
            if (stageData.Stagetype.Equals(Define.TableData.StageType.FinalBoss))
            {
                attackObject.transform.localScale = Vector3.one * 5;
            }
            else
            {
                attackObject.transform.localScale = Vector3.one * 2.5f;
            }

            SoundManager.Instance.Play(AudioClipKey.CollectCubeBoss);

            yield return new WaitForSeconds(1f);
        }

        // Shows the puzzle title 1.5 below the lowest cube, centred on the camera's x.
        GameObject textGo = Instantiate(Resources.Load<GameObject>("Prefabs/Text - Clear"), transform);
        textGo.transform.localPosition = new Vector3(puzzleCamera.transform.position.x, minY - 1.5f, 0);
        PuzzleTableData puzzleData = NormalSingleton<ResourceManager>.Instance.GetPuzzleData(puzzleId);
        textGo.GetComponent<TextMeshPro>().text = puzzleData.Title();

        yield return new WaitForSeconds(1f);

        Destroy(textGo);

        // Picks a collection point by grid size. Units other than 7, 9 and 11 use (5, 13, -12),
        // and unit 9 uses (9, 16, -12).
        Vector3 targetVector = new Vector3(5, 13, -12);
        if (unit == 7)
        {
            targetVector = new Vector3(7, 14, -12);
        }
        else if (unit == 9)
        {
            targetVector = new Vector3(9, 16, -12);
        }
        else if (unit == 11)
        {
            targetVector = new Vector3(11, 18, -12);
        }

        SoundManager.Instance.Play(AudioClipKey.CollectCube);

        // Pulls both the grid cubes and the boss preview cubes into that point over 0.2 s. Clean
        // then destroys them once that time has passed.
        foreach (GameObject go in cubeList)
        {
            go.transform.DOMove(targetVector, 0.2f);
            go.transform.DOScale(Vector3.zero, 0.2f);
        }

        foreach (GameObject go in previousList)
        {
            go.transform.DOMove(targetVector, 0.2f);
            go.transform.DOScale(Vector3.zero, 0.2f);
        }

        yield return new WaitForSeconds(0.2f);

        Clean();

        // OnGameEvent receives this event and resets isDirectingClear. That only works while the
        // component is enabled, because OnDisable removes the listener.
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(
            new CommandGameEvent(PuzzleCommand.OnClearPuzzleFinish, -1));
    }

    /// <summary>
    /// Returns true only on the call that starts the clear. It returns false while the clear is
    /// running or before Display has run. A cell matches when it is Blank and Off or Cross, or
    /// non-Blank and On.
    /// </summary>
    private bool CheckGameClear()
    {
        if (isDirectingClear || cubeList.Count == 0 )
        {
            return false;
        }

        // Only the row pass counts toward totalCount. The column pass below just turns completed
        // columns. For unit 5, all 25 cells must match.
        int totalCount = 0;

        for (int y = 0; y < unit; y++)
        {
            int correctCount = 0;

            for (int x = 0; x < unit; x++)
            {
                CubeState cubeState = cubeList[y * unit + x].GetComponent<CubeController>().GetCubeState();

                //! 색상이 -1 로 되어있을경우, Off 또는 Cross 상태로만 처리
                if (map[y, x] == PuzzleUtility.Blank && (cubeState == CubeState.Off || cubeState == CubeState.Cross))
                {
                }
                else if (map[y, x] != PuzzleUtility.Blank && cubeState == CubeState.On)
                {
                }
                else
                {
                    continue;
                }

                totalCount++;
                correctCount++;
            }

            // 세로축 정답 처리
            if (correctCount == unit)
            {
                for (int x = 0; x < unit; x++)
                {
                    // This runs on every check for every complete row, not only when a row first
                    // becomes complete.
                    cubeList[y * unit + x].GetComponent<CubeController>().SetRotateToAnswer(true);
                }
            }
        }

        for (int x = 0; x < unit; x++)
        {
            int correctCount = 0;

            for (int y = 0; y < unit; y++)
            {
                CubeState cubeState = cubeList[y * unit + x].GetComponent<CubeController>().GetCubeState();

                //! 색상이 -1 로 되어있을경우, Off 또는 Cross 상태로만 처리
                if (map[y, x] == PuzzleUtility.Blank && (cubeState == CubeState.Off || cubeState == CubeState.Cross))
                {
                }
                else if (map[y, x] != PuzzleUtility.Blank && cubeState == CubeState.On)
                {
                }
                else
                {
                    continue;
                }

                correctCount++;
            }

            // 가로축 정답 처리
            if (correctCount == unit)
            {
                for (int y = 0; y < unit; y++)
                {
                    cubeList[y * unit + x].GetComponent<CubeController>().SetRotateToAnswer(true);
                }
            }
        }

        // Setting the flag before starting the coroutine makes a second check in the same frame
        // return false.
        if (totalCount == unit * unit)
        {
            isDirectingClear = true;
            StartCoroutine(CoStartDirection());
            return true;
        }

        return false;
    }

    /// <summary>
    /// These subscriptions are mirrored in OnDisable, so a disabled manager receives no touch or
    /// game events.
    /// </summary>
    private void OnEnable()
    {
        EasyTouch.On_SimpleTap += OnSimpleTap;
        EasyTouch.On_DragStart += OnDragStart;
        EasyTouch.On_Drag += OnDrag;
        EasyTouch.On_DragEnd += OnDragEnd;
        EasyTouch.On_TouchDown2Fingers += OnTouchDown2Fingers;
        NormalSingleton<GameEventManager>.Instance.AddListener<CommandGameEvent>(OnGameEvent);
    }

    private void OnDisable()
    {
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        EasyTouch.On_DragStart -= OnDragStart;
        EasyTouch.On_Drag -= OnDrag;
        EasyTouch.On_DragEnd -= OnDragEnd;
        EasyTouch.On_TouchDown2Fingers -= OnTouchDown2Fingers;
        //! 씬 이동시 OnDisable 이 불러지는데 이미 파괴된 상태라 Crash 발생
        if (NormalSingleton<GameEventManager>.Instance != null)
        {
            NormalSingleton<GameEventManager>.Instance.RemoveListener<CommandGameEvent>(OnGameEvent);
        }
    }

    private void Start()
    {
        // Created without a parent so that Clean does not destroy it. The drag handlers show and
        // hide it.
        dragGo = Instantiate(dragPrefab);
    }

    /// <summary>
    /// Ignores taps while the stage manager is handling a wrong answer or while the clear is
    /// running. Cube taps rotate with the current mode, and mode-button taps switch modes.
    /// CheckGameClear runs even when nothing was hit.
    /// </summary>
    private void OnSimpleTap(Gesture gesture)
    {
        if (stageManager != null && stageManager.IsProcessingWrongAnswer())
        {
            return;
        }

        if (isDirectingClear)
        {
            return;
        }

        GameObject targetGameObject = gesture.pickedObject;
        if (targetGameObject != null)
        {
            if (targetGameObject.layer == LayerMask.NameToLayer("Cube"))
            {
                targetGameObject.GetComponent<CubeController>().Rotate(cubeMode);
            }

            if (targetGameObject.layer == LayerMask.NameToLayer("Mode"))
            {
                targetGameObject.GetComponent<ModeController>().ChangeMode();
                SoundManager.Instance.Play(AudioClipKey.RotateCube);
            }
        }

        CheckGameClear();
    }

    //! OnTriggerEnter2D를 이용해서 찾지 않고 애초에 거리값이 1.5이내인것으로 찾은 이유는?
    //! - 드래그 시작시 위치의 임의의 박스를 선택시키고, 그 박스와 커서사이의 거리로 선택 여부를 결정함.
    //! - 두개를 이어서 하나의 길쭉한 박스로 만들때 퀵드로우(커서와 주변게임오브젝트포함)를 묶는다고 생각하면 될듯
    private GameObject FindClosest(Vector3 position, float maxDistance = 1.5f)
    {
        float minDistance = 1000;
        GameObject result = null;

        foreach (GameObject g in cubeList)
        {
            float distance = Vector2.Distance(position, g.transform.position);

            if (distance < maxDistance && distance < minDistance)
            {
                minDistance = distance;
                result = g;
            }
        }

        return result;
    }

    private void OnDragStart(Gesture gesture)
    {
        if (stageManager != null && stageManager.IsProcessingWrongAnswer())
        {
            return;
        }

        if (isDirectingClear)
        {
            return;
        }

        // Projects the touch at a depth equal to the main camera's negative z, which is the z = 0
        // plane for an unrotated camera placed at negative z. The camera used is Camera.main, not
        // puzzleCamera.
        Vector3 focusPoint = gesture.GetTouchToWorldPoint(-Camera.main.transform.position.z);
        GameObject rootGameObject = FindClosest(focusPoint);
        if (rootGameObject != null)
        {
            if (dragGo != null)
            {
                dragGo.SetActive(true);
            }

            // The ±0.75 offset is half the 1.5 cell spacing, so the quad spans from the start
            // cube's top-left edge to its bottom-right edge.
            dragGo.GetComponent<DragQuad>().Set(rootGameObject.transform.position - new Vector3(0.75f, -0.75f),
                rootGameObject.transform.position + new Vector3(0.75f, -0.75f));
            dragStartPosition = rootGameObject.transform.position;
            dragRootGo = rootGameObject;
        }

        // Resets the selection even when no start cube was found. In that case dragRootGo stays
        // null from the last drag end, so OnDrag does nothing.
        selectedCount = 0;
        selectedList.Clear();
    }

    /// <summary>
    /// Recomputes the selection from scratch on every move. The drag box runs from the start cube
    /// to the finger, widened by half a cell, and only cubes in the start cube's column or row are
    /// kept. For example, a start at (3, 5) and a finger at (7, 5.4) give dx 4 &gt; dy 0.4, so the
    /// drag is horizontal.
    /// </summary>
    private void OnDrag(Gesture gesture)
    {
        if (isDirectingClear)
        {
            return;
        }

        if (dragRootGo == null || dragGo == null || !dragGo.activeSelf)
        {
            return;
        }

        selectedList.Clear();

        Vector3 focusPoint = gesture.GetTouchToWorldPoint(-Camera.main.transform.position.z);
        Rect3D rect = new Rect3D(dragStartPosition, focusPoint);
        rect.v1 -= new Vector2(0.75f, -0.75f);
        rect.v2 += new Vector2(0.75f, -0.75f);

        // 직선으로만 드래그 가능 하도록.
        var dragDelta = dragStartPosition - focusPoint;
        bool isVertical = true;
        if (Mathf.Abs(dragDelta.x) > Mathf.Abs(dragDelta.y))
        {
            isVertical = false;
        }

        foreach (GameObject g in cubeList)
        {
            // Each cube's box is 1 unit square while the cells are 1.5 apart, so the finger must
            // reach well into a cell before it is selected.
            Vector2 v1 = new Vector2(g.transform.position.x - 0.5f, g.transform.position.y + 0.5f);
            Vector2 v2 = new Vector2(g.transform.position.x + 0.5f, g.transform.position.y - 0.5f);
            Rect3D subRect = new Rect3D(v1, v2);

            if (rect.Overlaps(subRect))
            {
                if (selectedList.Contains(g))
                {
                    continue;
                }

                // The exact float comparison works because every cube in a column or row got its x
                // or y from the same expression in Display.
                if (isVertical && dragRootGo.transform.position.x != g.transform.position.x)
                {
                    continue;
                }

                if (isVertical == false && dragRootGo.transform.position.y != g.transform.position.y)
                {
                    continue;
                }

                selectedList.Add(g);
            }
        }

        if (selectedList.Count == 0)
        {
            return;
        }

        //! 직사각형의 좌상단을 찾기 위함
        GameObject left = selectedList[0];
        //! 직사각형의 우하단을 찾기 위함
        GameObject right = selectedList[0];
        foreach (GameObject g in selectedList)
        {
            if (g.transform.position.x <= left.transform.position.x && g.transform.position.y >= left.transform.position.y)
            {
                left = g;
            }

            if (g.transform.position.x >= right.transform.position.x && g.transform.position.y <= right.transform.position.y)
            {
                right = g;
            }
        }

        dragGo.GetComponent<DragQuad>().Set(left.transform.position - new Vector3(0.75f, -0.75f),
            right.transform.position + new Vector3(0.75f, -0.75f));

        if (selectedCount != selectedList.Count)
        {
            SoundManager.Instance.Play(AudioClipKey.Click);
        }

        selectedCount = selectedList.Count;
    }

    /// <summary>
    /// Rotates the selected cubes in selection order, passing the multi-select flag and each cube's
    /// index. It stops at the first Rotate that returns false, then clears the selection and checks
    /// for a clear.
    /// </summary>
    private void OnDragEnd(Gesture gesture)
    {
        if (isDirectingClear)
        {
            return;
        }

        if (dragGo != null)
        {
            dragGo.SetActive(false);
        }

        dragRootGo = null;

        if (selectedList.Count == 0)
        {
            return;
        }

        bool isMultiple = false;

        if (selectedList.Count > 1)
        {
            isMultiple = true;
        }

        for (int i = 0; i < selectedList.Count; ++i)
        {
            if (!selectedList[i].GetComponent<CubeController>().Rotate(cubeMode, isMultiple, i))
            {
                break;
            }
        }

        selectedCount = 0;
        selectedList.Clear();

        CheckGameClear();
    }

    /// <summary>
    /// A second finger cancels the drag in progress without rotating anything.
    /// </summary>
    private void OnTouchDown2Fingers(Gesture gesture)
    {
        if (isDirectingClear)
        {
            return;
        }

        if (dragGo != null)
        {
            dragGo.SetActive(false);
        }

        dragRootGo = null;
        selectedCount = 0;
        selectedList.Clear();
    }

    private void OnGameEvent(CommandGameEvent gameEvent)
    {
        if (gameEvent.command.Equals(PuzzleCommand.OnClearPuzzleFinish))
        {
            isDirectingClear = false;
        }
        else if (gameEvent.command.Equals(PuzzleCommand.OnModeChanged))
        {
            // The event's long parameter holds the new mode as a CubeMode value.
            cubeMode = (CubeMode)gameEvent.longParam;
        }
    }
}
