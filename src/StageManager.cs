/*
 * Runs one battle stage in which the player clears puzzles to damage an enemy. Start reads the
 * stage id and puzzle index stored in UserManager and builds both fighters, the HUD and the
 * background from table data. CoIntro then shows the spawn effects and, on a stage's first play,
 * an enemy intro; after that it starts the first puzzle and the enemy's timed attack loop. From
 * then on, play is driven by CommandGameEvent commands handled in OnGameEvent: a cleared puzzle
 * launches a player attack, whose OnMagicCompleted event advances the puzzle and heals the player,
 * while wrong answers and the enemy timer launch enemy attacks, and OnDeath ends the stage. The
 * shared flags isStageOver, isDirectingClear and the two pause flags gate the enemy loop and most
 * handlers, and every scene change first stores the target stage and puzzle index in UserManager.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using DG.Tweening;

public class StageManager : MonoBehaviour
{
    /// <summary>
    /// Receives this manager in SetData, and is cleaned and redisplayed for each puzzle in
    /// PlayPuzzle.
    /// </summary>
    public PuzzleManager puzzleManager;

    public Button pauseButton;
    public Button helpButton;

    public Transform playerRoot;
    public Transform enemyRoot;

    public Slider playerHpSlider;
    public Slider enemyHpSlider;
    /// <summary>
    /// Enemy charge bar: its maximum is the stage's Attackinterval, and CoEnemyAttack fills it one
    /// second at a time.
    /// </summary>
    public Slider enemyCtSlider;

    public HudController playerHud;
    public HudController enemyHud;

    public Text playerHpText;
    public Text enemyHpText;

    public StageClearUI stageClearUI;
    public StagePauseUI stagePauseUI;

    /// <summary>
    /// Indexed by world in Start: entry 0 for worlds 1 and 2, 1 for world 3, 2 for world 4 and 3
    /// for the tower world, so it needs four entries; any other world activates none.
    /// </summary>
    public List<GameObject> bgList = new List<GameObject>();

    public Camera dungeonCamera;

    public Text levelText;
    public Text worldText;
    public Text stageText;
    public Text goldText;

    /// <summary>
    /// Shown only during the first-play intro in CoIntro.
    /// </summary>
    public GameObject monsterInfoGo;
    public Text monsterName;

    /// <summary>
    /// Each base gets its own copy of the stage's environment prefab in Start.
    /// </summary>
    public Transform playerBase;
    public Transform enemyBase;

    private GameObject playerGo;
    private Transform playerHand;

    private GameObject enemyGo;
    private Transform enemyHand;

    /// <summary>
    /// Both values come from UserManager in Start; currentPuzzleIndex is a position in the stage's
    /// Puzzleidarray and puzzle data list, not a puzzle id.
    /// </summary>
    private int currentStageId;
    private int currentPuzzleIndex;

    /// <summary>
    /// Set by the first OnDeath and never cleared; it stops the enemy loop and PlayPuzzle, and
    /// makes later OnMagicCompleted, OnDeath and attack events return early.
    /// </summary>
    private bool isStageOver;

    /// <summary>
    /// Captured in Start and restored after the intro close-up and after the final attack's camera
    /// move.
    /// </summary>
    private Vector3 defaultCameraPosition;
    private Quaternion defaultCameraRotation;

    /// <summary>
    /// True from OnClearPuzzleStart until a non-final OnClearPuzzleFinish; while true the enemy
    /// timer skips its attack, and after the last puzzle it stays true.
    /// </summary>
    private bool isDirectingClear;
    /// <summary>
    /// Wrong answers on the current puzzle, saved with UpdatePuzzleStat and reset when the puzzle
    /// is cleared.
    /// </summary>
    private int wrongAnswer;

    /// <summary>
    /// Set by OnPause and OnHelp and cleared by the OnPauseClosed and OnHelpClosed events; they
    /// only suppress the enemy's attack event, while the charge timer keeps counting.
    /// </summary>
    bool isPausedByMenu;
    bool isPausedByHelp;

    /// <summary>
    /// Seconds counted by CoEnemyAttack; OnClearPuzzleStart zeroes it so the enemy's charge
    /// restarts after each cleared puzzle.
    /// </summary>
    private float enemyElapsedTime;

    /// <summary>
    /// Loaded on first use in DisplayBalloonUI and reused afterwards.
    /// </summary>
    private GameObject balloonPrefab;

    #region Unity event functions

    /// <summary>
    /// The buttons and the event listener are registered here and removed in OnDisable, so enabling
    /// and disabling keep them paired.
    /// </summary>
    void OnEnable()
    {
        pauseButton.onClick.AddListener(OnPause);
        helpButton.onClick.AddListener(OnHelp);

        NormalSingleton<GameEventManager>.Instance.AddListener<CommandGameEvent>(OnGameEvent);
        
        stagePauseUI.gameObject.SetActive(false);
        stageClearUI.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        pauseButton.onClick.RemoveAllListeners();
        helpButton.onClick.RemoveAllListeners();

        if (NormalSingleton<GameEventManager>.Instance != null)
            NormalSingleton<GameEventManager>.Instance.RemoveAll();
    }

    /// <summary>
    /// Unpacks a row-major array into a square grid of side floor(sqrt(length)); for 25 entries the
    /// side is 5 and map[1,2] is map1d[7], while for 27 entries the side is also 5 and the last two
    /// entries are ignored.
    /// </summary>
    int[,] GetMapFrom1D(int[] map1d)
    {
        int size = (int)Mathf.Sqrt(map1d.Length);
        int[,] map = new int[size, size];

        for (int i = 0; i < size; ++i)
        {
            for (int j = 0; j < size; ++j)
            {
                map[i, j] = map1d[i * size + j];
            }
        }

        return map;
    }

    /// <summary>
    /// Tries the lowercase bone name first, then the capitalized one, and returns null if neither
    /// exists; weapon parenting and projectile launch points both use the result.
    /// </summary>
    Transform FindHand(GameObject go)
    {
        Transform hand = go.transform.FindDeepChild("hand_r");
        if (null == hand) hand = go.transform.FindDeepChild("Hand_R");

        return hand;
    }

    /// <summary>
    /// Order matters: the camera pose is saved before any tween moves it, and both fighters are
    /// built and hidden before CoIntro reveals them.
    /// </summary>
    void Start()
    {
        NormalSingleton<Advertiser>.Instance.RequestInterstitial();
        NormalSingleton<UserManager>.Instance.IncreasePlayCount();
        defaultCameraPosition = dungeonCamera.transform.position;
        defaultCameraRotation = dungeonCamera.transform.rotation;

        currentPuzzleIndex = NormalSingleton<UserManager>.Instance.GetLoadingPuzzleIndex();
        currentStageId = NormalSingleton<UserManager>.Instance.GetLoadingStageId();

        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);
        WorldTableData worldData = NormalSingleton<ResourceManager>.Instance.GetWorldData(stageData.Worldid);

        // Create enemy GO and set position

        enemyGo = Instantiate(Resources.Load<GameObject>("Prefabs/Monsters/" + stageData.Monsterprefab), enemyRoot);
        enemyGo.transform.localPosition = Vector3.zero;
        enemyGo.transform.localRotation = Quaternion.identity;
        // The monster's scale from the table is also applied to its weapon below.
        enemyGo.transform.localScale = Vector3.one * stageData.Monsterscale;

        enemyHand = FindHand(enemyGo);

        // Equip weapon on enemy's hand

        if (!string.IsNullOrEmpty(stageData.Weaponprefab))
        {
            GameObject weaponGo = Instantiate(Resources.Load<GameObject>("Prefabs/Attacks/" + stageData.Weaponprefab));
            weaponGo.transform.localScale = Vector3.one * stageData.Monsterscale;
            weaponGo.transform.SetParent(enemyHand);
            // Weaponoffset holds six values, the local position x, y, z followed by the local
            // Euler rotation x, y, z relative to the hand, so it needs at least six entries.
            weaponGo.transform.localPosition = new Vector3(stageData.Weaponoffset[0], stageData.Weaponoffset[1], stageData.Weaponoffset[2]);
            weaponGo.transform.localRotation = Quaternion.Euler(stageData.Weaponoffset[3], stageData.Weaponoffset[4], stageData.Weaponoffset[5]);
        }

        // Create enemy controller

        EnemyController ec = enemyGo.AddComponent<EnemyController>();

        ec.SetMaxHealthPoint(stageData.Monsterhp);
        // The enemy resumes with the damage of the puzzles already cleared removed; for a 1000 HP
        // monster resumed at index 2 after puzzles dealing 100 and 150, it starts at 750.
        ec.SetHealthPoint(stageData.Monsterhp - GetAccumulatedDamage());

        enemyHpSlider.minValue = 0;
        enemyHpSlider.maxValue = stageData.Monsterhp;
        enemyHpSlider.value = stageData.Monsterhp - GetAccumulatedDamage();

        // The second argument is true only for monsters scaled 2.5 or more.
        enemyHud.SetData(enemyGo, (stageData.Monsterscale >= 2.5F));

        GameObject shadowGo1 = Instantiate(Resources.Load<GameObject>("Prefabs/Shadow"), enemyGo.transform);
        shadowGo1.transform.localPosition = new Vector3(0, 0.05F, 0);
        shadowGo1.transform.localRotation = Quaternion.Euler(90, 0, 0);

        enemyCtSlider.minValue = 0;
        // The bar's range equals the attack interval, because CoEnemyAttack feeds it elapsed
        // seconds.
        enemyCtSlider.maxValue = stageData.Attackinterval;
        enemyCtSlider.value = 0;

        // Add a BoxCollider to enemy GO

        BoxCollider boxCollider = enemyGo.AddComponent<BoxCollider>();
        // A 1 by 2 by 1 trigger box raised 1 unit so it spans the body from the feet up; the
        // player gets the same box below.
        boxCollider.center = new Vector3(0, 1, 0);
        boxCollider.size = new Vector3(1, 2, 1);
        boxCollider.isTrigger = true;

        // Create player GO and set position

        playerGo = Instantiate(
            Resources.Load<GameObject>("Prefabs/Players/" + NormalSingleton<UserManager>.Instance.GetPlayerPrefab()),
            playerRoot
        );
        playerGo.transform.localPosition = Vector3.zero;
        playerGo.transform.localRotation = Quaternion.identity;

        playerHand = FindHand(playerGo);
        
        // Create player controller

        PlayerController pc = playerGo.AddComponent<PlayerController>();

        // Only the maximum is set here; the slider starts full at the same value.
        pc.SetMaxHealthPoint(NormalSingleton<UserManager>.Instance.GetMaxHealth());

        playerHpSlider.minValue = 0;
        playerHpSlider.maxValue = NormalSingleton<UserManager>.Instance.GetMaxHealth();
        playerHpSlider.value = playerHpSlider.maxValue;

        playerHud.SetData(playerGo, false);

        GameObject shadowGo2 = Instantiate(Resources.Load<GameObject>("Prefabs/Shadow"), playerGo.transform);
        shadowGo2.transform.localPosition = new Vector3(0, 0.05F, 0);
        shadowGo2.transform.localRotation = Quaternion.Euler(90, 0, 0);

        // Add a BoxCollider to player GO

        boxCollider = playerGo.AddComponent<BoxCollider>();
        boxCollider.center = new Vector3(0, 1, 0);
        boxCollider.size = new Vector3(1, 2, 1);
        boxCollider.isTrigger = true;

        // Hide HUD

        playerGo.SetActive(false);
        enemyGo.SetActive(false);
        playerHud.gameObject.SetActive(false);
        enemyHud.gameObject.SetActive(false);

        // Setup UI

        levelText.text = NormalSingleton<UserManager>.Instance.GetLevel().ToString();
        worldText.text = worldData.Title();
        stageText.text = stageData.Title();
        goldText.text = NormalSingleton<UserManager>.Instance.GetGold().ToString();

        // Create basement

        GameObject basementGo = Instantiate(Resources.Load<GameObject>("Prefabs/Environment/" + stageData.Envprefab), playerBase);
        basementGo.transform.localPosition = Vector3.zero;
        basementGo.transform.localRotation = Quaternion.identity;

        GameObject basementGo2 = Instantiate(Resources.Load<GameObject>("Prefabs/Environment/" + stageData.Envprefab), enemyBase);
        basementGo2.transform.localPosition = Vector3.zero;
        basementGo2.transform.localRotation = Quaternion.identity;

        if (stageData.Stagetype.Contains(Define.TableData.StageType.Boss))
        {
            NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.BossStage);
        }
        else
        {
            NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.NormalStage);
        }

        // Chooses the backdrop from the world id using the bgList layout.
        if (stageData.Worldid == 1 || stageData.Worldid == 2)
        {
            bgList[0].SetActive(true);
        }
        else if (stageData.Worldid == 3)
        {
            bgList[1].SetActive(true);
        }
        else if (stageData.Worldid == 4)
        {
            bgList[2].SetActive(true);
        }
        else if (stageData.Worldid == ResourceManager.TowerWorldId)
        {
            bgList[3].SetActive(true);
        }

        StartCoroutine(CoIntro());
    }

    /// <summary>
    /// Waits for scaled time: the enemy appears 0.35 s in and the player at 0.7 s, followed by a
    /// 0.5 s pause and, on a stage's first play only, a 3 s intro.
    /// </summary>
    IEnumerator CoIntro()
    {
        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);

        // Display enemy spawn effect and activate enemy

        yield return new WaitForSeconds(.25F);
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Spawn);
        GameObject effectGo1 = Instantiate(Resources.Load<GameObject>("Prefabs/Attacks/SpawnRed"), enemyRoot);
        effectGo1.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(.1F);
        enemyGo.SetActive(true);

        // Display player spawn effect and activate player

        yield return new WaitForSeconds(.25F);
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Spawn);
        GameObject effectGo2 = Instantiate(Resources.Load<GameObject>("Prefabs/Attacks/SpawnBlue"), playerRoot);
        effectGo2.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(.1F);
        playerGo.SetActive(true);

        yield return new WaitForSeconds(.5F);

        // Show enemy dialogue if this is the first playing of this stage

        if (!NormalSingleton<UserManager>.Instance.GetIsPlayedStage(currentStageId)) // Get played stage information
        {
            // Moves the camera 2 units above and 7 units in front of the enemy on the negative z
            // side, with an identity rotation so it faces along +z toward the enemy.
            dungeonCamera.transform.DOMove(enemyRoot.position + new Vector3(0.0F, 2.0F, -7.0F), 1.0F);
            dungeonCamera.transform.DORotateQuaternion(Quaternion.identity, 1.0F);
            yield return new WaitForSeconds(1.0F);

            monsterName.text = stageData.Title();
            monsterInfoGo.SetActive(true);
            if (stageData.Stagetype.Contains(Define.TableData.StageType.Boss))
            {
                enemyGo.GetComponent<Animator>().SetTrigger("IntroBoss");
            }
            else
            {
                // The integer Random.Range excludes its upper bound, so this picks Intro1, Intro2
                // or Intro3.
                enemyGo.GetComponent<Animator>().SetTrigger("Intro" + Random.Range(1, 4));
            }

            DisplayBalloonUI(enemyGo, stageData.DialogueStart(), 1F, Vector3.right * .5F);
            yield return new WaitForSeconds(1.5F);

            monsterInfoGo.SetActive(false);
            dungeonCamera.transform.DOMove(defaultCameraPosition, 0.5F);
            dungeonCamera.transform.DORotateQuaternion(defaultCameraRotation, 0.5F);
            yield return new WaitForSeconds(0.5F);
        }

        // The puzzle is set up before the enemy loop starts, so the first enemy attack can only
        // come after the puzzle is on screen.
        PlayPuzzle();

        StartCoroutine(CoEnemyAttack(stageData.Attackinterval));

        playerHud.gameObject.SetActive(true);
        enemyHud.gameObject.SetActive(true);

        UpdateHpSliders();
    }

    /// <summary>
    /// Creates one attack effect; player attacks take their prefab, impact, damage and animation
    /// type from the current puzzle's data, and enemy attacks from the stage's data. The animation
    /// type decides how the effect travels: Projectile (and Throw for the enemy) fly from the hand
    /// under physics, while Blast appears fixed on the target.
    /// </summary>
    void LaunchAttack(Transform source, Transform sourceHand, Transform target, bool fromPlayer)
    {
        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);
        PuzzleTableData puzzleData = NormalSingleton<ResourceManager>.Instance.GetPuzzleDataList(currentStageId)[currentPuzzleIndex];

        string magicPath = string.Empty;
        if (fromPlayer)
        {
            magicPath = "Prefabs/Attacks/" + puzzleData.Attackprefab;
        }
        else
        {
            magicPath = "Prefabs/Attacks/" + stageData.Attackprefab;
        }
        GameObject magicGo = Instantiate(Resources.Load<GameObject>(magicPath));
        // All attack objects go on the Magic layer.
        magicGo.layer = LayerMask.NameToLayer("Magic");

        MagicController magic = magicGo.AddComponent<MagicController>();
        if (fromPlayer)
        {
            // IsLastPuzzle is passed on both branches, so MagicController learns whether the
            // current puzzle is the final one.
            magic.SetData(
                puzzleData.Attackprefab,
                puzzleData.Attackanimation,
                Resources.Load<GameObject>("Prefabs/Attacks/" + puzzleData.Impactprefab),
                puzzleData.Attackdamage,
                IsLastPuzzle(),
                playerGo
             );
        }
        else
        {
            magic.SetData(
                stageData.Attackprefab,
                stageData.Attackanimation,
                Resources.Load<GameObject>("Prefabs/Attacks/" + stageData.Impactprefab),
                stageData.Attackdamage,
                IsLastPuzzle(),
                enemyGo
            );
        }

        if (
            (fromPlayer && puzzleData.Attackanimation.Equals("Projectile")) ||
            (!fromPlayer && (stageData.Attackanimation.Equals("Projectile") || (stageData.Attackanimation.Equals("Throw"))))
        )
        {
            magicGo.transform.position = sourceHand.position;
            magicGo.AddComponent<SphereCollider>();
            Rigidbody rigidBody = magicGo.AddComponent<Rigidbody>();
            if (stageData.Attackanimation.Equals("Throw"))
            {
                magicGo.transform.DORotate(new Vector3(180, 0, 0), 0.3F, RotateMode.Fast).SetLoops(-1).SetDelay(0.1F);
            }

            // The aim is tilted 15 degrees about the x axis in the direction that raises it
            // whichever way along z the target lies, so gravity on the added Rigidbody gives an
            // arc; the impulse is randomized between 18 and 22.
            Vector3 direction = target.position - sourceHand.position;
            direction = Quaternion.AngleAxis(direction.z > 0 ? -15 : 15, Vector3.right) * direction;
            rigidBody.AddForce(direction.normalized * Random.Range(18.0F, 22.0F), ForceMode.Impulse);
        }
        else if (
            (fromPlayer && puzzleData.Attackanimation.Equals("Blast")) ||
            (!fromPlayer && stageData.Attackanimation.Equals("Blast"))
        )
        {
            magic.SetAdditionalData(3.0F);

            magicGo.transform.position = target.position;
            magicGo.AddComponent<SphereCollider>();
            Rigidbody rigidBody = magicGo.AddComponent<Rigidbody>();
            // Freezing every axis keeps the blast's physics body fixed where it was placed.
            rigidBody.constraints = RigidbodyConstraints.FreezeAll;

            if (fromPlayer && (puzzleData.Attackprefab.Equals("FrostSwords") || puzzleData.Attackprefab.Equals("Metheo")))
            {

                // The player's two falling prefabs drop diagonally from 30 units up and to the
                // right onto the enemy, then are destroyed when the move ends.
                magicGo.transform.position = new Vector3(enemyRoot.position.x + 30.0F, enemyRoot.position.y + 30.0F, enemyRoot.position.z);
                magicGo.transform.DOMove(new Vector3(-30.0F, -30.0F, 0.0F), 1.0F).SetRelative(true).OnComplete(() =>
                {
                    Object.Destroy(magicGo);
                });
            }
        }
    }

    /// <summary>
    /// Runs at 1.25x time scale until it finishes, so every WaitForSeconds here is shorter in real
    /// time; the 1.1 s blast wait lasts about 0.88 s. Ends by raising OnMagicCompleted with
    /// longParam 0 for a player attack and 1 for an enemy attack, which OnGameEvent uses to advance
    /// the puzzle or release wrong-answer input.
    /// </summary>
    IEnumerator CoLaunchAttack(float attackDelay, float reactDelay, bool lastAttack, GameObject owner, GameObject target, bool useAnimation = true)
    {
        Time.timeScale = 1.25F;
        bool fromPlayer = (owner == playerGo);

        if (fromPlayer)
        {
            bool isBlastAnimation = NormalSingleton<ResourceManager>.Instance.GetPuzzleDataList(currentStageId)[currentPuzzleIndex].Attackanimation.Equals("Blast");
            if (lastAttack)
            {
                // For the final attack the camera swings to a point beside and above the player,
                // turning to face the player every frame; the yield waits for that move to finish.
                yield return dungeonCamera.transform.DOMove(playerRoot.position + new Vector3(-5.0F, 3.0F, 5.0F), 1.0F).OnUpdate(() =>
                {
                    dungeonCamera.transform.LookAt(playerRoot.position);
                }).WaitForCompletion();
                NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Charge);
            }

            // The final attack and Blast-type puzzles use the Blast animation with a fixed 1.1 s
            // wind-up, while other player attacks use Cast with the given delay.
            if (lastAttack || isBlastAnimation)
            {
                owner.GetComponent<Animator>().SetTrigger("Blast");
                yield return new WaitForSeconds(1.1F);
            }
            else
            {
                owner.GetComponent<Animator>().SetTrigger("Cast");
                yield return new WaitForSeconds(attackDelay);
            }

            if (lastAttack)
            {
                Tween tween = dungeonCamera.transform.DOMove(defaultCameraPosition, 0.5F);
                dungeonCamera.transform.DORotateQuaternion(defaultCameraRotation, 0.5F);
                tween.WaitForCompletion();
                yield return new WaitForSeconds(0.5F);
            }

            LaunchAttack(owner.transform, FindHand(owner), target.transform, fromPlayer);
        }
        else
        {
            owner.GetComponent<Animator>().SetTrigger("Cast");
            yield return new WaitForSeconds(attackDelay);
            LaunchAttack(owner.transform, FindHand(owner), target.transform, fromPlayer);
        }

        // reactDelay leaves time for the effect to land before normal speed returns and completion
        // is announced.
        yield return new WaitForSeconds(reactDelay);

        Time.timeScale = 1.0F;

        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnMagicCompleted", fromPlayer ? 0 : 1, ""));
    }

    /// <summary>
    /// Plays the healing animation at 1.25x time scale, then spawns a light effect for 1 s and
    /// plays the heal sound; it re-applies the user's maximum health through SetMaxHealthPoint and
    /// refreshes the HP display.
    /// </summary>
    IEnumerator CoLaunchHealing(float healingDelay)
    {
        Time.timeScale = 1.25F;

        playerGo.GetComponent<Animator>().SetTrigger("Healing");
        yield return new WaitForSeconds(healingDelay);

        // Play light magic particle

        GameObject lightMagicGo = Instantiate(Resources.Load<GameObject>("Prefabs/Attacks/LightEnchant"));
        lightMagicGo.transform.position = playerGo.transform.position;
        Destroy(lightMagicGo, 1.0F);

        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Heal);

        playerGo.GetComponent<PlayerController>().SetMaxHealthPoint(NormalSingleton<UserManager>.Instance.GetMaxHealth());
        UpdateHpSliders();

        Time.timeScale = 1.0F;
    }

    /// <summary>
    /// Returns -1 when the current puzzle is the stage's last; with three puzzles, index 1 gives 2
    /// and index 2 gives -1.
    /// </summary>
    int GetNextPuzzleIndex()
    {
        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);

        if (currentPuzzleIndex + 1 >= stageData.Puzzleidarray.Length)
            return -1;

        return currentPuzzleIndex + 1;
    }

    /// <summary>
    /// Converts the position in the stage's puzzle list into the puzzle id used for the table
    /// lookup.
    /// </summary>
    int GetCurrentPuzzleId()
    {
        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);
        return stageData.Puzzleidarray[currentPuzzleIndex];
    }

    /// <summary>
    /// Sums Attackdamage over the puzzles before the current index, in GetPuzzleDataList order; at
    /// index 0 it returns 0.
    /// </summary>
    long GetAccumulatedDamage()
    {
        long damage = 0;

        List<PuzzleTableData> puzzleDataList = NormalSingleton<ResourceManager>.Instance.GetPuzzleDataList(currentStageId);

        for (int i = 0; i < currentPuzzleIndex; ++i)
        {
            damage += puzzleDataList[i].Attackdamage;
        }

        return damage;
    }

    bool IsLastPuzzle()
    {
        return GetNextPuzzleIndex() == -1;
    }

    /// <summary>
    /// With isNext it advances to the next index and saves the stage and index as the loading
    /// target, so a restart resumes at this puzzle. Callers pass true only when IsLastPuzzle is
    /// false, because GetNextPuzzleIndex would otherwise return -1.
    /// </summary>
    void PlayPuzzle(bool isNext = false)
    {
        if (isStageOver)
        {
            return;
        }
        
        if (isNext)
        {
            currentPuzzleIndex = GetNextPuzzleIndex();
            NormalSingleton<UserManager>.Instance.SetLoadingStageId(currentStageId);
            NormalSingleton<UserManager>.Instance.SetLoadingPuzzleIndex(currentPuzzleIndex);
        }

        // Save played puzzle information

        NormalSingleton<UserManager>.Instance.SetStartPuzzleInfo(currentStageId, currentPuzzleIndex);

        StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);
        PuzzleTableData puzzleData = NormalSingleton<ResourceManager>.Instance.GetPuzzleData(GetCurrentPuzzleId());

        int size = (int)Mathf.Sqrt(puzzleData.Mapdata.Length);

        puzzleManager.Clean();
        puzzleManager.SetData(this, GetMapFrom1D(puzzleData.Mapdata), size, currentStageId, GetCurrentPuzzleId(), currentPuzzleIndex);
        puzzleManager.Display();
        // Frames the grid by its side length: up to 5, up to 7, up to 10, and exactly 16 each get
        // a camera position and orthographic size. A 6-wide grid gets (3, 9, -18) with size 15.5,
        // while sizes 11 to 15 and above 16 leave the camera unchanged.
        if (size <= 5)
        {
            Camera.main.transform.position = new Vector3(2f, 9f, -18f);
            Camera.main.orthographicSize = 12f;
        }
        else if (size <= 7)
        {
            Camera.main.transform.position = new Vector3(3f, 9f, -18f);
            Camera.main.orthographicSize = 15.5f;
        }
        else if (size <= 10)
        {
            Camera.main.transform.position = new Vector3(4f, 9f, -18f);
            Camera.main.orthographicSize = 18.5f;
        }
        else if (size == 16) // Cups Stage
        {
            Camera.main.transform.position = new Vector3(9f, 9f, -18f);
            Camera.main.orthographicSize = 30f;
        }
    }

    #endregion

    /// <summary>
    /// Counts whole seconds until the count reaches the period, so a 5 s interval fires after five
    /// ticks and a 4.5 s interval also after five. It checks isStageOver after every tick, skips
    /// the attack while a clear is playing or the game is paused, and then starts a new cycle
    /// either way.
    /// </summary>
    IEnumerator CoEnemyAttack(float period)
    {
        while (!isStageOver)
        {
            enemyElapsedTime = 0;

            while (enemyElapsedTime < period)
            {
                enemyElapsedTime += 1.0F;
                yield return new WaitForSeconds(1.0F);

                enemyCtSlider.DOValue(enemyElapsedTime, 0.1F);

                if (isStageOver)
                {
                    yield break;
                }
            }

            // Snaps the bar full in case the last 0.1 s value tween has not finished.
            enemyCtSlider.value = enemyCtSlider.maxValue;

            if (isStageOver)
            {
                yield break;
            }

            if (!isDirectingClear && !IsPaused())
            {
                NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnEnemyAttack", -1, ""));
            }
        }
    }

    /// <summary>
    /// The balloon is created without a parent; SetData is given the target object, text, duration
    /// and offset.
    /// </summary>
    void DisplayBalloonUI(GameObject go, string text, float duration, Vector3 offset)
    {
        if (null == balloonPrefab)
        {
            balloonPrefab = Resources.Load<GameObject>("Prefabs/BalloonGUI");
        }

        GameObject balloonGO = Instantiate(balloonPrefab, null);
        if (null != balloonGO)
        {
            balloonGO.GetComponent<BalloonGUI>().SetData(go, text, duration, offset);
        }
    }

    /// <summary>
    /// Both bars tween over 0.5 s, and the texts show current HP over each slider's maximum.
    /// </summary>
    void UpdateHpSliders()
    {
        long enemyHp = enemyGo.GetComponent<EnemyController>().GetHealthPoint();
        long playerHp = playerGo.GetComponent<PlayerController>().GetHealthPoint();

        enemyHpSlider.DOValue(enemyHp, 0.5F);
        playerHpSlider.DOValue(playerHp, 0.5F);

        playerHpText.text = string.Format("{0} / {1}", playerHp, (long)playerHpSlider.maxValue);
        enemyHpText.text = string.Format("{0} / {1}", enemyHp, (long)enemyHpSlider.maxValue);
    }

    /// <summary>
    /// Schedules the result screen: a win shows it after 2.0 s (2.5 s for a boss) and a loss after
    /// 2.6 s. Level and gold are refreshed 4 s after that, once the clear rewards have been
    /// applied.
    /// </summary>
    IEnumerator CoDisplayStageClearUI(bool isCleared)
    {
        float delay = 0.5F;
        if (isCleared)
        {
            StageTableData stageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);
            if (stageData.Stagetype.Contains(Define.TableData.StageType.Boss))
            {
                delay += 1.0F;
            }

            DisplayBalloonUI(enemyGo, stageData.DialogueFinish(), 1.0F, Vector3.right * 2);
            yield return new WaitForSeconds(1.5F);

            NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Fall);
        }
        else
        {
            // The loss path hides the HUDs while the taunt plays and then restores whatever
            // visibility they had.
            bool isActive = playerHud.gameObject.activeInHierarchy;
            playerHud.gameObject.SetActive(false);
            enemyHud.gameObject.SetActive(false);

            DisplayBalloonUI(enemyGo, NormalSingleton<ResourceManager>.Instance.GetRandomPlayerLoseString(), 2.0F, Vector3.right * 2);
            yield return new WaitForSeconds(1.5F);

            NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Fall);
            yield return new WaitForSeconds(0.6F);

            playerHud.gameObject.SetActive(isActive);
            enemyHud.gameObject.SetActive(isActive);
        }

        yield return new WaitForSeconds(delay);
        stageClearUI.Display();

        yield return new WaitForSeconds(4.0F);
        levelText.text = NormalSingleton<UserManager>.Instance.GetLevel().ToString();
        goldText.text = NormalSingleton<UserManager>.Instance.GetGold().ToString();
    }

    #region GameEvent handler

    /// <summary>
    /// Every command first refreshes the HP display, and the branches below then decide the game
    /// flow.
    /// </summary>
    void OnGameEvent(CommandGameEvent gameEvent)
    {
        UpdateHpSliders();

        if (gameEvent.command.Equals("OnClearPuzzleStart"))
        {
            playerHud.gameObject.SetActive(false);
            enemyHud.gameObject.SetActive(false);

            // Save playing puzzle statistics

            NormalSingleton<UserManager>.Instance.UpdatePuzzleStat(currentStageId, currentPuzzleIndex, wrongAnswer);

            wrongAnswer = 0;

            enemyElapsedTime = 0;
            isDirectingClear = true;
        }
        else if (gameEvent.command.Equals("OnClearPuzzleFinish"))
        {
            // On the final puzzle the attack runs with the camera sequence, and isDirectingClear
            // and the hidden HUD are left as they are, so the enemy stays idle until OnDeath
            // arrives.
            if (IsLastPuzzle())
            {
                StartCoroutine(CoLaunchAttack(0.5F, 1.25F, true, playerGo, enemyGo));
            }
            else
            {
                StartCoroutine(CoLaunchAttack(0.5F, 1.25F, false, playerGo, enemyGo));
                isDirectingClear = false;

                playerHud.gameObject.SetActive(true);
                enemyHud.gameObject.SetActive(true);
            }
        }
        else if (gameEvent.command.Equals("OnMagicCompleted"))
        {
            if (isStageOver)
            {
                return;
            }

            // longParam 0 means the player's attack finished, so play moves to the next puzzle and
            // the player is healed; any other value means an enemy attack finished, which releases
            // the input lock set by OnWrongAnswer.
            if (gameEvent.longParam == 0)
            {
                if (!IsLastPuzzle())
                {
                    PlayPuzzle(true);
                    StartCoroutine(CoLaunchHealing(0.5F));
                }
            }
            else
            {
                isProcessingWrongAnswer = false;
            }
        }
        else if (gameEvent.command.Equals("OnUnderAttack"))
        {
            UpdateHpSliders();
        }
        // Handle an event in which the stage is ended by the player's victory or defeat.
        else if (gameEvent.command.Equals("OnDeath"))
        {
            if (isStageOver)
            {
                return;
            }

            UpdateHpSliders();
            isStageOver = true;

            // longParam 0 takes the defeat path with empty rewards, and 1 takes the victory path.
            if (gameEvent.longParam == 0)
            {
                stageClearUI.SetData(currentStageId, false, 0, 0, 0, 0, false);
                StartCoroutine(CoDisplayStageClearUI(false));
            }
            else if (gameEvent.longParam == 1)
            {
                long gainedExp = 0;
                long gainedGold = 0;
                // Stars and score are read before UpdateStageStat, and SetStageClearInfo returns
                // the gold and experience earned through its out parameters.
                int gainedStars = NormalSingleton<UserManager>.Instance.GetStarCount(currentStageId);
                long gainedScore = NormalSingleton<UserManager>.Instance.GetScore(currentStageId);

                NormalSingleton<UserManager>.Instance.UpdateStageStat(currentStageId, gainedStars, gainedScore);
                NormalSingleton<UserManager>.Instance.SetStageClearInfo(currentStageId, currentPuzzleIndex, out gainedGold, out gainedExp);

                // showLevelUp is shown only if OnLevelUp arrived before this event.
                stageClearUI.SetData(currentStageId, true, gainedStars, gainedGold, gainedExp, gainedScore, showLevelUp);
                StartCoroutine(CoDisplayStageClearUI(true));
            }
        }
        else if (gameEvent.command.Equals("OnWrongAnswer") || gameEvent.command.Equals("OnEnemyAttack"))
        {
            if (isStageOver)
            {
                return;
            }

            // A wrong answer locks input until the enemy's OnMagicCompleted arrives; both commands
            // then launch the same enemy attack.
            if (gameEvent.command.Equals("OnWrongAnswer"))
            {
                isProcessingWrongAnswer = true;

                if (NormalSingleton<UserManager>.Instance.GetIsVibrateOn())
                {
                    Handheld.Vibrate();
                }

                ++wrongAnswer;
            }
            // enemy attack case
            StartCoroutine(CoLaunchAttack(0.5F, 1.25F, false, enemyGo, playerGo));
        }
        else if (gameEvent.command.Equals("OnLobby"))
        {
            OnLobby();
        }
        else if (gameEvent.command.Equals("OnNext"))
        {
            OnNextStage(true);
        }
        else if (gameEvent.command.Equals("OnRestart"))
        {
            OnRestart(true);
        }
        else if (gameEvent.command.Equals("OnRestartFromStart"))
        {
            // Reloads the stage from its first puzzle through the loading scene.
            NormalSingleton<UserManager>.Instance.SetLoadingStageId(currentStageId);
            NormalSingleton<UserManager>.Instance.SetLoadingPuzzleIndex(0);
            SceneManager.LoadScene("LoadingScene");
        }
        else if (gameEvent.command.Equals("OnHelp"))
        {
            OnHelp();
        }
        else if (gameEvent.command.Equals("OnPauseClosed"))
        {
            isPausedByMenu = false;
        }
        else if (gameEvent.command.Equals("OnHelpClosed"))
        {
            isPausedByHelp = false;
        }
        else if (gameEvent.command.Equals("OnLevelUp"))
        {
            showLevelUp = true;
        }
        else if (gameEvent.command.Equals("OnReachMaximumStar"))
        {
            StartCoroutine(CoReachMaximumStar());
        }
    }

    #endregion

    bool IsPaused()
    {
        if (isPausedByHelp || isPausedByMenu) return true;
        return false;
    }

    void OnLobby()
    {
        SceneManager.LoadScene("LobbyScene");
    }

    /// <summary>
    /// Reloads at the current puzzle index, which PlayPuzzle has already saved as the loading
    /// target.
    /// </summary>
    void OnRestart(bool result)
    {
        NormalSingleton<UserManager>.Instance.SetLoadingStageId(currentStageId);
        NormalSingleton<UserManager>.Instance.SetLoadingPuzzleIndex(currentPuzzleIndex);
        SceneManager.LoadScene("LoadingScene");
    }

    void OnConfirmUnplayable(bool result)
    {
        OnLobby();
    }

    /// <summary>
    /// After a 3 s delay it opens a message box; a false answer returns to the lobby.
    /// </summary>
    IEnumerator CoReachMaximumStar()
    {
        yield return new WaitForSeconds(3.0F);
        GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(72), false, OnConfirmReachMaximumStar);
    }

    void OnConfirmReachMaximumStar(bool result)
    {
        if (!result)
        {
            OnLobby();
        }
    }

    /// <summary>
    /// Refuses an unplayable next stage, and for a Divine Island stage requires the user's level to
    /// be at least Requiredlevel; either refusal shows a message whose confirmation returns to the
    /// lobby. Otherwise it loads the next stage from puzzle 0.
    /// </summary>
    void OnNextStage(bool result)
    {
        StageTableData currentStageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageId);
        StageTableData nextStageData = NormalSingleton<ResourceManager>.Instance.GetStageData(currentStageData.Nextstageid);

        if (!nextStageData.Playable)
        {
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_CAN_NOT_SUPPORT), true, OnConfirmUnplayable);
            return;
        }
        else
        {
            // Only case to start Divine islands
            if (NormalSingleton<UserManager>.Instance.IsDivineIsland(nextStageData.Stageid))
            {
                if (NormalSingleton<UserManager>.Instance.GetLevel() < nextStageData.Requiredlevel)
                {
                    GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), string.Format(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_USER_LEVEL2), nextStageData.Requiredlevel), true, OnConfirmUnplayable);
                    return;
                }
            }
        }

        NormalSingleton<UserManager>.Instance.SetLoadingStageId(currentStageData.Nextstageid);
        NormalSingleton<UserManager>.Instance.SetLoadingPuzzleIndex(0);
        SceneManager.LoadScene("LoadingScene");
    }

    /// <summary>
    /// Pausing only sets the flag that CoEnemyAttack checks, and OnPauseClosed clears it.
    /// </summary>
    void OnPause()
    {
        isPausedByMenu = true;
        stagePauseUI.Open();
    }

    /// <summary>
    /// Sets the help pause flag and creates a new help panel from its prefab; OnHelpClosed clears
    /// the flag.
    /// </summary>
    void OnHelp()
    {
        isPausedByHelp = true;

        GameObject helpUIGo = Instantiate(Resources.Load<GameObject>("Prefabs/Panel - Help"));
        helpUIGo.GetComponent<HelpUI>().Open();
    }

    // User cannot take any other action while this function returns true.
    public bool IsProcessingWrongAnswer()
    {
        return isProcessingWrongAnswer;
    }

    /// <summary>
    /// Set by the OnLevelUp event and passed to the clear screen on victory.
    /// </summary>
    bool showLevelUp;
    /// <summary>
    /// True from OnWrongAnswer until the enemy's attack completes; read through
    /// IsProcessingWrongAnswer.
    /// </summary>
    bool isProcessingWrongAnswer;
}
