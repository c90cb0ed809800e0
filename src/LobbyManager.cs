/*
 * Runs the lobby scene, where the player pans a camera across a row of stage worlds or up a stack
 * of tower floors, picks stages and opens the shop, settings, reward video and exit dialogs.
 * OnEnable subscribes the touch and button handlers, rebuilds the tower floors from stage data and
 * decides from the saved last world whether the camera starts in the tower. Start then finds the
 * furthest stage, places the marker and player model there, and picks its world. UpdateWorldIndex
 * moves the camera and updates the title and arrow buttons for whichever view is active. Drag
 * handlers and game events change worldIndex, currentTowerFloorIndex and isEnterTower, and the
 * camera bounds depend on them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HedgehogTeam.EasyTouch;

public class LobbyManager : MonoBehaviour {

	public GameObject firstUI;
	public StageUI stageUI;
	public SettingUI settingUI;
	public ShopUI shopUI;
	
	public Text levelText;
	public Text expText;
	public Text goldText;
	public Button moreGoldButton;
	
	public List<Image> hpImageList = new List<Image>();		

	// topright
	public Text	adText;
	public Text	shareText;
	public Text	shopText;
	public Text	settingText;
	public Text towerText;
	public Text exitText;
	
	public Button giftButton;
	public Button shopButton;
	public Button settingButton;
	public Button shareButton;
	public Button exitButton;
	public Button towerEnterButton;
	public Button towerExitButton;

	public GameObject marker;
	public GameObject worldControl;
	public Text	worldTitleText;
	public Button prevWorldButton;
	public Button nextWorldButton;
	
	public GameObject towerWorld;
	/// <summary>
	/// Camera Y bounds while in the tower; GenerateTower overwrites towerMaxY so the camera can
	/// rise only as far as the current floor.
	/// </summary>
	public float towerMinY = 10;
	public float towerMaxY = 15;

	/// <summary>
	/// Camera X bounds per world, indexed by worldIndex, so both lists must line up with worldList.
	/// </summary>
	public List<float> minXList = new List<float>();
	public List<float> maxXList = new List<float>();
	public List<GameObject> worldList = new List<GameObject>();
	public List<GameObject> towerFloorList = new List<GameObject>();
	
	/// <summary>
	/// Index into worldList, not a world id; FindWorldIndexFromWorldId converts ids to indexes.
	/// </summary>
	private int worldIndex;
	private bool isEnterTower;
	/// <summary>
	/// currentTowerFloorIndex is the floor the camera aims at, while maxTowerFloorIndex stays at
	/// the floor GenerateTower found playable, and entering the tower resets the first to the
	/// second.
	/// </summary>
	private int currentTowerFloorIndex;
	private int maxTowerFloorIndex;

	private GameObject playerGo;
	private GameObject towerCap;

	
	void Awake() {

		// The drag threshold is set to half a centimetre in pixels: cm × dpi / 2.54, truncated by
		// the int cast. At 320 dpi that is 0.5 × 320 / 2.54 ≈ 62.99, so 62 pixels.
		float INCHCONSTANT = 2.54f;
        float THRESHOLDCM = 0.5f;

		var eventSystem = GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();  
		if(eventSystem != null) eventSystem.pixelDragThreshold = (int)(THRESHOLDCM * Screen.dpi / INCHCONSTANT);

		// Keeps the screen from dimming while the lobby is open.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void GenerateTower() {

		var floorPrefab = Resources.Load<GameObject> ("Prefabs/TowerFloor");
		var floorClearedPrefab = Resources.Load<GameObject> ("Prefabs/TowerFloorCleared");
		var floorYetPrefab = Resources.Load<GameObject> ("Prefabs/TowerFloorYet");
		var capPrefab = Resources.Load<GameObject> ("Prefabs/TowerCap");

		var list = ResourceManager.Instance.GetStageList (ResourceManager.TowerWorldId);

		// A later enable builds the tower again, so the floors and cap built before are removed.
		foreach (var floor in towerFloorList)
			Destroy (floor);
		towerFloorList.Clear ();
		if (towerCap != null)
			Destroy (towerCap);

		// Each stage in the tower world gets one floor: cleared if its last puzzle is cleared,
		// playable if its first puzzle can be entered, otherwise locked and passed to
		// TowerController as not enterable.
		for (var i = 0; i < list.Count; i++) {

			var data = list [i];
			GameObject newObj;
			var isEnterable = true;
			if (UserManager.Instance.IsClearedPuzzle (data.Stageid, data.Puzzleidarray.Length - 1)) 
				newObj = Instantiate (floorClearedPrefab, towerWorld.transform);
			else if (UserManager.Instance.IsEnterable (data.Stageid, 0)) {
				newObj = Instantiate (floorPrefab, towerWorld.transform);
				// Later playable floors overwrite earlier ones, so both indexes end on the highest
				// playable floor; with none, they keep their previous values.
				currentTowerFloorIndex = i;
				maxTowerFloorIndex = i;
			} 
			else {
				newObj = Instantiate (floorYetPrefab, towerWorld.transform);
				isEnterable = false;
			}
						
			newObj.GetComponent<TowerController> ().SetData (data.Stageid, isEnterable);
			// Floors stack 1.75 units apart starting at -3, so floor 0 sits at -3 and floor 2 at
			// 0.5.
			newObj.transform.localPosition = new Vector3 (0f, -3f + 1.75f * i, 3);
			towerFloorList.Add (newObj);
		}

		towerCap = Instantiate (capPrefab, towerWorld.transform);
		// The cap takes the slot just above the last floor, -3 + 1.75 × list.Count.
		towerCap.transform.localPosition = new Vector3 (0f, -3f + 1.75f * list.Count, 3);

		// With towerMinY 10 and current floor 3, the camera may pan up to 10 + 5.25 = 15.25.
		towerMaxY = towerMinY + 1.75f * currentTowerFloorIndex;
	}

	void OnEnable() {
	
		EasyTouch.On_SimpleTap += OnSimpleTap;
		EasyTouch.On_Drag += OnDrag;
		EasyTouch.On_DragEnd += OnDragEnd;

		prevWorldButton.onClick.AddListener(OnPrevWorld);
		nextWorldButton.onClick.AddListener(OnNextWorld);
		
		moreGoldButton.onClick.AddListener (OnMoreGold);
		
		giftButton.onClick.AddListener (OnGift);
		shopButton.onClick.AddListener (OnShop);
		settingButton.onClick.AddListener (OnSetting);
		shareButton.onClick.AddListener (OnShare);
		exitButton.onClick.AddListener (OnExit);

		towerEnterButton.onClick.AddListener (OnEnterTower);
		towerExitButton.onClick.AddListener (OnExitTower);

		// The panels start closed each time the lobby is enabled.
		stageUI.gameObject.SetActive (false);
		shopUI.gameObject.SetActive (false);
		settingUI.gameObject.SetActive (false);
		worldControl.SetActive (true);

		UpdateText ();

		// The intro UI shows only until the isLogoPlayed flag is set, which happens right after.
		firstUI.SetActive (!UserManager.Instance.isLogoPlayed);
		UserManager.Instance.isLogoPlayed = true;

		// The tower is built before the view is chosen, so the floor indexes are ready when
		// UpdateWorldIndex reads them from Start.
		GenerateTower ();

		isEnterTower = false;
		// The lobby reopens in the tower when the last saved world was the tower world.
		if (UserManager.Instance.GetLastWorldId () == ResourceManager.TowerWorldId)
			isEnterTower = true;
		
		towerEnterButton.gameObject.SetActive (!isEnterTower);
		towerExitButton.gameObject.SetActive (isEnterTower);
	
		GameEventManager.Instance.AddListener<CommandGameEvent>(OnGameEvent);

		// play BG music
		SoundManager.Instance.Play(AudioClipKey.Lobby, null);

		// The three-line introduction dialogue plays once, since the first-lobby flag is set
		// before it opens.
		if (UserManager.Instance.GetIsFirstLobby ()) {
			UserManager.Instance.SetIsFirstLobby ();
			var dialogueList = new List<DialogueData> ();
			dialogueList.Add (new DialogueData(ResourceManager.GetString(65)));
			dialogueList.Add (new DialogueData(ResourceManager.GetString(66)));
			dialogueList.Add (new DialogueData(ResourceManager.GetString(67)));
			GameUtility.OpenDialogueGUI (dialogueList, null);
		}
	}

	void OnDisable() {
		
		// Mirrors OnEnable so a later re-enable does not register the handlers twice.
		EasyTouch.On_SimpleTap -= OnSimpleTap;
		EasyTouch.On_Drag -= OnDrag;
		EasyTouch.On_DragEnd -= OnDragEnd;

		prevWorldButton.onClick.RemoveAllListeners ();
		nextWorldButton.onClick.RemoveAllListeners ();
			
		moreGoldButton.onClick.RemoveAllListeners ();
		
		giftButton.onClick.RemoveAllListeners ();
		shopButton.onClick.RemoveAllListeners ();
		settingButton.onClick.RemoveAllListeners ();
		shareButton.onClick.RemoveAllListeners ();
		exitButton.onClick.RemoveAllListeners ();

		towerEnterButton.onClick.RemoveAllListeners ();
		towerExitButton.onClick.RemoveAllListeners ();

		if (GameEventManager.Instance != null)
			GameEventManager.Instance.RemoveAll ();
	}

	void SpawnPlayer() {

		// The old model is destroyed first, so a costume change replaces it instead of adding a
		// second one.
		if (playerGo != null)
			Destroy (playerGo);
		
		var furthestStageId = UserManager.Instance.GetMaxStageId ();

		var stageList = FindObjectsOfType<StageController> ();
		// The model is placed on the StageController whose id is the furthest stage; if no stage
		// in the scene matches, no player is spawned.
		foreach (var stageController in stageList) {
			if (stageController.stageId == furthestStageId) {
				// The prefab path comes from the user's chosen player prefab, so a costume change
				// only needs this method to run again.
				playerGo = Instantiate (Resources.Load<GameObject> ("Prefabs/Players/" + UserManager.Instance.GetPlayerPrefab ()));
				playerGo.transform.position = stageController.gameObject.transform.position + new Vector3(0f, 0.2f, 0.1f);
				playerGo.transform.rotation = Quaternion.Euler(-10, 150, 10);
				playerGo.transform.localScale = Vector3.one * 0.8f;
				playerGo.GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Animator - Model") as RuntimeAnimatorController;
				break;	
			}
		}
	}

	void Start () {
	
		// Purchaser and Advertiser are loaded before the lobby needs them.
		Purchaser.Instance.Load ();
		Advertiser.Instance.Load ();

		var furthestStageId = UserManager.Instance.GetMaxStageId ();
		

		var stageList = FindObjectsOfType<StageController> ();
		foreach (var stageController in stageList) {
			if(stageController.stageId == furthestStageId) {
				// The marker floats 2 units above the furthest stage.
				marker.transform.position = stageController.gameObject.transform.position + new Vector3(0f, 2f, 0f);
				SpawnPlayer();
				break;
			}
		}

		var data = ResourceManager.Instance.GetStageData (furthestStageId);

		// worldIndex becomes the world holding the furthest stage; without a match it stays at its
		// default of 0.
		for (int i = 0; i < worldList.Count; ++i) {
			if (worldList [i].GetComponent<WorldController> ().worldId == data.Worldid) {
				worldIndex = i;
				break;
			}
		}

		// True makes the camera centre on the furthest stage inside that world.
		UpdateWorldIndex (true);

		// update user data
		UpdateUserData ();
	}

	void Update() {

		// Escape is the Android back key; GetKey fires every frame it is held, and OnExit's popup
		// flag stops repeated dialogs.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {

			if (Input.GetKey(KeyCode.Escape))
			{
				OnExit();
			}
		}
	}
	
	void OnDragEnd(Gesture gesture) {

		// When a drag ends outside the bounds, the camera eases back to the nearest bound over
		// 0.25 seconds.
		if (isEnterTower) {
			if (Camera.main.transform.position.y < towerMinY)
				Camera.main.transform.DOMoveY (towerMinY, 0.25f);
			if (Camera.main.transform.position.y > towerMaxY)
				Camera.main.transform.DOMoveY (towerMaxY, 0.25f);
		} 
		else {			
			if (Camera.main.transform.position.x < minXList [worldIndex])
				Camera.main.transform.DOMoveX (minXList [worldIndex], 0.25f);
			if (Camera.main.transform.position.x > maxXList [worldIndex])
				Camera.main.transform.DOMoveX (maxXList [worldIndex], 0.25f);
		}
	}

	void OnDrag(Gesture gesture) {

		// The camera may overshoot a bound by up to 5 units; beyond that, only drags that move it
		// back inward are applied.
		if (isEnterTower) {
			if (( (Camera.main.transform.position.y < towerMinY - 5)  && (-gesture.deltaPosition.y < 0) ) 
					|| ( (Camera.main.transform.position.y > towerMaxY + 5) && (-gesture.deltaPosition.y > 0)))
				return;
			
			var p = Camera.main.transform.position;
			// The camera moves against the finger at 1/100 scale: a deltaPosition.y of 50 lowers
			// it by 0.5.
			p.y += -gesture.deltaPosition.y / 100f;
			Camera.main.transform.position = p; 
		} 
		else {
			if ( Camera.main.transform.position.x < minXList[worldIndex] - 5 && -gesture.deltaPosition.x < 0 || Camera.main.transform.position.x > maxXList[worldIndex] + 5 && -gesture.deltaPosition.x > 0)
				return;
			
			var p = Camera.main.transform.position;
			p.x += -gesture.deltaPosition.x / 100f;
			Camera.main.transform.position = p; 
		}

	}
	
	void OnSimpleTap(Gesture gesture) {

		var go = gesture.pickedObject;

		// Only taps on objects in the Stage layer that carry a StageController open the stage
		// panel.
		if (go != null && go.layer  == LayerMask.NameToLayer("Stage")) {
			var stageController = go.GetComponent<StageController>();
			if (stageController != null)
			{
				stageUI.SetData(stageController.stageId);
				stageUI.Open();
			}
		}
	}

	void UpdateUserData() {
	
		levelText.text = UserManager.Instance.GetLevel().ToString ();
		var exp = UserManager.Instance.GetExpToLevelUp ();
		// -1 from GetExpToLevelUp is shown as 0 in the "exp/needed" text.
		if (exp == -1)
			exp = 0L;
		expText.text = string.Format("{0}/{1}", UserManager.Instance.GetExp (), exp);
		goldText.text = UserManager.Instance.GetGold ().ToString ();

		// chage basic health icon
		var maxHealth = (int)UserManager.Instance.GetMaxHealth ();
		// Every icon is reset to empty first, so slots past maxHealth stay empty.
		for (int i = 0; i < hpImageList.Count; ++i) {
			hpImageList[i].sprite = Resources.Load<Sprite>("Images/status_icon_life_empty");
		}
		// With max health 5 and basic health 3, icons 0–2 show the normal life sprite, 3–4 the
		// added-life sprite, and the rest stay empty.
		for (int i = 0; i < maxHealth; ++i) {
			if(i < UserManager.Instance.GetBasicHealth())
				hpImageList[i].sprite = Resources.Load<Sprite>("Images/status_icon_life");
			else 
				hpImageList[i].sprite = Resources.Load<Sprite>("Images/status_icon_life_add");
		}
	}

	void UpdateText() {
		adText.text = ResourceManager.GetString (5);
		shareText.text = ResourceManager.GetString (8);
		shopText.text = ResourceManager.GetString (6);
		settingText.text = ResourceManager.GetString (7); 
		towerText.text = ResourceManager.GetString (69); 
		exitText.text = ResourceManager.GetString (70); 
	}
	
	void OnGameEvent(CommandGameEvent gameEvent) {

		// Events are matched by their command string; unknown commands are ignored.
		if (gameEvent.command.Equals ("OnUpdateUserData")) {
			UpdateUserData ();
		} 
		else if(gameEvent.command.Equals ("OnLanguageChanged")) {
			// After a language change the title is re-read through UpdateWorldIndex and the other
			// labels through UpdateText.
			UpdateWorldIndex (true);
			UpdateText ();
		}
		else if (gameEvent.command.Equals ("OnShowWorldControl")) {
			worldControl.SetActive (true);
		} 
		else if (gameEvent.command.Equals ("OnHideWorldControl")) {
			worldControl.SetActive (false);
		} 
		else if (gameEvent.command.Equals ("OnUpdateCostume")) {
			SpawnPlayer();
		} 
		else if (gameEvent.command.Equals ("OnRewardVideoLoaded")) {			
			Advertiser.Instance.ShowRewardBasedVideo ();
			GameUtility.CloseBlockGUI();
		} 
		else if(gameEvent.command.Equals ("OnRewardVideoRewarded")) {
			// The gold from ProcessAdReward is formatted into string 43 for the message.
			var gold = UserManager.Instance.ProcessAdReward();
			UpdateUserData();

			GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), string.Format(ResourceManager.GetString(43), gold), true);
		}
		else if(gameEvent.command.Equals("OnStageChange")) {
			// longParam carries the stage id. Each index changes only when the stage is found,
			// then the camera refocuses on that stage.
			var data = ResourceManager.Instance.GetStageData((int)gameEvent.longParam);
			if(data != null) {
				// find world index
				var wIndex = 0;
				wIndex = FindWorldIndexFromWorldId(data.Worldid);
				if(wIndex != -1) {
					worldIndex = wIndex;
				}

				// find tower floor index
				wIndex = FindTowerFloorIndexFromStageId(data.Stageid);
				if(wIndex != -1) {
					currentTowerFloorIndex = wIndex;
				}

				UpdateWorldIndex(true, data.Stageid);
			}
		}
	}

	/// <summary>
	/// Returns the position in towerFloorList of the floor with this stage id, or -1.
	/// </summary>
	int FindTowerFloorIndexFromStageId(int stageId) {
		for (var i = 0; i < towerFloorList.Count; i++) {
			if(towerFloorList[i].GetComponent<TowerController>().stageId == stageId)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Returns the position in worldList of the world with this id, or -1.
	/// </summary>
	int FindWorldIndexFromWorldId(int worldId) {
		for (int i = 0; i < worldList.Count; ++i) {
			if (worldList [i].GetComponent<WorldController> ().worldId == worldId) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Places the camera for the current view and refreshes the title, arrows and saved last world.
	/// isFirstLoad lets the camera centre on a stage, desiredStageId if given, else the furthest
	/// stage.
	/// </summary>
	void UpdateWorldIndex(bool isFirstLoad = false, int desiredStageId = -1) {

		if (isEnterTower) {
			var p = towerWorld.transform.position;
			// Tower camera target: tower position plus 10 + 1.75 × floor up and 10 back, so floor
			// 2 puts it 13.5 above.
			p += new Vector3 (0, 10 + currentTowerFloorIndex * 1.75f, -10);
			Camera.main.transform.DOMove (p, 1f);

			var worldId = towerWorld.GetComponent<WorldController> ().worldId;
			var wdata = ResourceManager.Instance.GetWorldData (worldId);
			worldTitleText.text = wdata.Title ();

			prevWorldButton.gameObject.SetActive(false);
			nextWorldButton.gameObject.SetActive(false);

			UserManager.Instance.SetLastWorldId (worldId);
		} 
		else {			
			// check current stage
			var wp = worldList [worldIndex].transform.position;
			wp += new Vector3 (0f, 10f, -9f);

			if (isFirstLoad) {
				var sId = UserManager.Instance.GetMaxStageId ();
				if(desiredStageId != -1) {
					sId = desiredStageId;
				}

				var data = ResourceManager.Instance.GetStageData (sId);
				// The camera shifts to the stage only when that stage is in the world being shown;
				// otherwise it stays at the world's base position.
				if(FindWorldIndexFromWorldId(data.Worldid) == worldIndex) {
					var stageList = FindObjectsOfType<StageController> ();
					foreach (var stageController in stageList) {
						if(stageController.stageId == sId) {
							wp += new Vector3(stageController.transform.localPosition.x, 0f, 0f);
							break;
						}
					}
				}
			}

			Camera.main.transform.DOMove (wp, 1f);

			var wId = worldList [worldIndex].GetComponent<WorldController> ().worldId;

			var wData = ResourceManager.Instance.GetWorldData (wId);
			if (wData != null) {
				worldTitleText.text = wData.Title ();
			}

			prevWorldButton.gameObject.SetActive(true);
			nextWorldButton.gameObject.SetActive(true);
			// Arrows are hidden at the ends of worldList so the index cannot leave its range.
			if (worldIndex <= 0) {
				prevWorldButton.gameObject.SetActive(false);
			} 
			if (worldIndex >= worldList.Count - 1) {
				nextWorldButton.gameObject.SetActive(false);
			} 

			UserManager.Instance.SetLastWorldId (wId);
		}
	}

	void OnPrevWorld() {

		SoundManager.Instance.Play(AudioClipKey.Click, null);

		if (worldIndex - 1 < 0)
			return;

		worldIndex--;
		UpdateWorldIndex ();
	}

	void OnNextWorld() {

		SoundManager.Instance.Play(AudioClipKey.Click, null);

		if (worldIndex + 1 >= worldList.Count)
			return;

		var furthestStageId = UserManager.Instance.GetMaxStageId ();
		var data = ResourceManager.Instance.GetStageData (furthestStageId);

		var wid = worldList [worldIndex + 1].GetComponent<WorldController> ().worldId;
		// World ids are compared as numbers: if the furthest stage is in world 2, moving to a
		// world with id 3 shows string 40 and stops.
		if (wid > data.Worldid) {
			GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(40), true);
			return;
		}

		worldIndex++;

		// Arriving at the furthest stage's world centres the camera on that stage; other worlds
		// show their base position.
		if (FindWorldIndexFromWorldId (data.Worldid) == worldIndex) {
			UpdateWorldIndex (true);
		} else {
			UpdateWorldIndex ();
		}
	}

	void OnEnterTower() {
		SoundManager.Instance.Play(AudioClipKey.Click, null);

		towerEnterButton.gameObject.SetActive (false);
		towerExitButton.gameObject.SetActive (true);
		// Entering the tower always jumps to the playable floor, whatever the last stage event
		// set.
		currentTowerFloorIndex = maxTowerFloorIndex;
		isEnterTower = true;
		UpdateWorldIndex (true);
	}

	void OnExitTower() {
		SoundManager.Instance.Play(AudioClipKey.Click, null);

		towerEnterButton.gameObject.SetActive (true);
		towerExitButton.gameObject.SetActive (false);

		var furthestStageId = UserManager.Instance.GetMaxStageId ();
		var data = ResourceManager.Instance.GetStageData (furthestStageId);
		// Leaving the tower returns to the world of the furthest stage. If that world is not in
		// worldList, worldIndex keeps its current value.
		var wIndex = FindWorldIndexFromWorldId (data.Worldid);
		if (wIndex != -1)
			worldIndex = wIndex;
		isEnterTower = false;
		UpdateWorldIndex (true);
	}

	void OnShop() {
		shopUI.Open ();
	}

	void OnSetting() {
		settingUI.Open ();
	}
	
	void OnConfirmGift(bool result) {

		if(result) {
			Advertiser.Instance.RequestRewardBasedVideo();
			// Blocks input for 30 while the video loads; the OnRewardVideoLoaded event closes the
			// block.
			GameUtility.OpenBlockGUI(30f);
		}
	}

	void OnGift() {
		// OnConfirmGift runs with the user's answer, and only a confirm requests the video.
		GameUtility.OpenMessageBox (ResourceManager.GetString (ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString (68), false, OnConfirmGift);
	}

	void OnMoreGold() {

		SoundManager.Instance.Play(AudioClipKey.Click, null);

		// Same path as the gift button but without a confirmation dialog.
		Advertiser.Instance.RequestRewardBasedVideo();
		GameUtility.OpenBlockGUI(30f);
	}

	void OnShare() {

		SoundManager.Instance.Play(AudioClipKey.Click, null);

		// Opens the store page for this app's identifier.
		Application.OpenURL(string.Format("http://play.google.com/store/apps/details?id={0}", Application.identifier));
	}

	/// <summary>
	/// Set while the exit dialog is open so Escape held over several frames opens only one.
	/// </summary>
	bool isDisplayingExitPopup;
	void OnConfirmExit(bool result) {

		// Cleared before quitting so a cancelled dialog can be opened again.
		isDisplayingExitPopup = false;

		if (result) {
			Application.Quit ();
		}
	}

	void OnExit() {
		if (isDisplayingExitPopup)
			return;

		isDisplayingExitPopup = true;
		GameUtility.OpenMessageBox (ResourceManager.GetString (ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString (37), false, OnConfirmExit);
	}
}
