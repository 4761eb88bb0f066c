/*
 * Runs the lobby scene: it keeps a single static instance, initialises data, sound and view
 * managers, picks the first popup, handles swipes and the back key, and loads the game scene on
 * Ready. Start sends the player to the Init scene when DataManager is missing and otherwise calls
 * Init. After half a second it hides loading unless an Attendance or Tutorial popup is open.
 * tutorialComplete selects the tutorial chapter: 0 opens Tutorial01, 3 opens Tutorial02 and 6
 * opens Tutorial03. OnPackageStoreClose and TutorialStart repeat this choice after the store or
 * attendance popup closes.
 */
using System;
using UnityEngine;
using System.Collections;

public class MainMenuScene : MonoBehaviour {
	public UITouchSlide	slide;
	public SoundManager soundManager;
	public GameSound lobbySound;
	public UpperViewManager upperViewManager;
	public LowerViewManager lowerViewManager;
	public PilotManager pilotManager;
	public UnitIndigator indigator;
	public UnitManager unitManager;
	public UnitControlManager unitControlManager;
	public SlideMove slideMove;
	public StageStepManager stageStepManager;
	public SupportMenu supportMenu;

	/// <summary>
	/// Set when Ready is pressed and cleared only in Start, so the game scene is loaded only once
	/// per lobby visit.
	/// </summary>
	bool	buttonLock = false;

	//============================================
	// Property
	//============================================
	public static MainMenuScene Instance { get; private set; }

	void Awake() {
		// A duplicate removes only this component, not its GameObject.
		if (Instance == null) {
			Instance = this;
		}
		else {
			Destroy(this);
		}
	}
	
	void OnDestroy() {
		// The reference is cleared only if it still points here, so a destroyed duplicate does not
		// clear the live instance.
		if (Instance == this) {
			Instance = null;
		}
	}

	IEnumerator Start() {
		UmengMgr.StartLevel("MainMenu");
		
		buttonLock = false;
		
		if (DataManager.Instance == null) {
			Application.LoadLevel("Init");
		} else {
			Init();
		}
		
		yield return new WaitForSeconds(0.5f);
		
		if(!PopupManager.Instance.IsOpenPopup("Attendance") 
			&& !PopupManager.Instance.IsOpenPopup("Tutorial")) {
			CameraManager.Instance.ShowLoading(false);
		}
		
		if(PopupManager.Instance.IsOpenPopup("PackageStore")) {
			CameraManager.Instance.ShowCamera(true);
		}

		PopupManager.Instance.IsWarringCheck();
	}

	void Init() {
		// Progress values 0, 3 and 9 force the main menu step back to LOBBY.
		if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 0 ||
		   DataManager.Instance.GetAccountData.tutorialComplete.Value == 3 ||
		   DataManager.Instance.GetAccountData.tutorialComplete.Value == 9) {
			
			DataManager.Instance.GetStepData.mainMenuStep = GlobalData.MAINMENU_STEP.LOBBY;
		}
		
		// The store opens automatically only while the flag is false and progress is neither 0 nor
		// 3. Close and cancel both continue in OnPackageStoreClose. Because the branches are
		// exclusive, Init opens at most one popup.
		if(DataManager.Instance.GetGlobalGameData.packageStoreActive == false &&
		   DataManager.Instance.GetAccountData.tutorialComplete.Value != 0 &&
		   DataManager.Instance.GetAccountData.tutorialComplete.Value != 3) {
			DataManager.Instance.GetGlobalGameData.packageStoreActive = true;
			PopupManager.Instance.OpenPopup("PackageStore", 0, OnPackageStoreClose, OnPackageStoreClose ,PackageStorePopup.PACKAGE_STATE.GROUP);
		}
		else if(DataManager.Instance.GetAccountData.dateData.attendancePopup) {
			PopupManager.Instance.OpenPopup("Attendance", 0, null, TutorialStart);
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 0) {
			DataManager.Instance.TempAccountDataInit();
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial01");
			
			GameTutorial.NextStep();
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 3) {
			DataManager.Instance.GetAccountData.SaveMainCharacterSlot(1);
			DataManager.Instance.GetAccountData.SaveSubCharacterSlot(0);
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial02");
			
			GameTutorial.NextStep();
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 6) {
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial03");
			
			GameTutorial.NextStep();
		}
		
		// The flag is also set when no store was shown, for example at progress 0, so the store
		// does not auto-open on a later Init while the flag stays set.
		if(DataManager.Instance.GetGlobalGameData.packageStoreActive == false) {
			DataManager.Instance.GetGlobalGameData.packageStoreActive = true;
		}
		
		// The loading bar reports 20, 70 and then 100 as each group of managers finishes.
		CameraManager.Instance.SetLoadingPercent(20f);
		DataManager.Instance.GetInGameData.InGameInit();
		DataManager.Instance.GetGlobalGameData.currentSceneType = GlobalData.eSceneType.MAINUI_SCENE;
		
		soundManager.InstanceInit();
		lobbySound.Init();
		lobbySound.PlayAudio("BGM_Lobby", true, eSoundType.BGM);
		
		pilotManager.Init();
		CameraManager.Instance.SetLoadingPercent(70f);

		lowerViewManager.Init();
		upperViewManager.Init();
		stageStepManager.Init();
		unitManager.CreateAllCharacterList();
		CameraManager.Instance.SetLoadingPercent(100f);
		
		// StepUpdate runs only after the view managers and the character list are built.
		StepManager.Instance.StepUpdate();
		supportMenu.Init();
	}

	void OnPackageStoreClose() {
		// Attendance takes priority; its close callback TutorialStart continues with the tutorial.
		if(DataManager.Instance.GetAccountData.dateData.attendancePopup) {
			PopupManager.Instance.OpenPopup("Attendance", 0, null, TutorialStart);
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 0) {
			DataManager.Instance.GetStepData.mainMenuStep = GlobalData.MAINMENU_STEP.LOBBY;
			
			DataManager.Instance.TempAccountDataInit();
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial01");
			
			GameTutorial.NextStep();
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 3) {
			DataManager.Instance.GetStepData.mainMenuStep = GlobalData.MAINMENU_STEP.LOBBY;
			DataManager.Instance.GetAccountData.SaveMainCharacterSlot(1);
			DataManager.Instance.GetAccountData.SaveSubCharacterSlot(0);
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial02");
			
			GameTutorial.NextStep();
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 6) {
			DataManager.Instance.GetStepData.mainMenuStep = GlobalData.MAINMENU_STEP.LOBBY;
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial03");
			
			GameTutorial.NextStep();
		}
	}

	void Update () {
		// Each frame, a left or right swipe plays the slide sound and moves the pilot view in that
		// direction.
		if(slide.SlideDirection == UITouchSlide.Direction.LEFT) {
			lobbySound.PlayOneShotAudio("UI_Slide", eSoundType.FX);
			pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
		} else if(slide.SlideDirection == UITouchSlide.Direction.RIGHT) {
			lobbySound.PlayOneShotAudio("UI_Slide", eSoundType.FX);
			pilotManager.PilotSlideMove(UITouchSlide.Direction.RIGHT);
		}
		
		slideMove.SlideMoveUpdate();

		// The back key is handled only while the loading screen is hidden.
		if(!CameraManager.Instance.loading.activeSelf) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				System.Action action = PopupManager.Instance.OnQuitGame;
				GallenexMgr.Instance.OnExit();
			}
		}
	}

	/// <summary>
	/// Presses are ignored while buttonLock is set. The selected main and sub character indices are
	/// saved before the scene is torn down.
	/// </summary>
	public void OnReayBtnDown() {
		if(buttonLock) {
			return;
		}
		
		buttonLock = true;
		
		CameraManager.Instance.ShowLoading(true);
		lobbySound.PlayOneShotAudio("Button_01", eSoundType.FX);
		
		DataManager.Instance.GetInGameData.mainCharIndex = lowerViewManager.GetMainCharaterIndex();
		DataManager.Instance.GetInGameData.subCharIndex = lowerViewManager.GetSubCharacterIndex();
			
		StartCoroutine(OnReadyAnim());
	}
	
	IEnumerator OnReadyAnim() {
		// Yields one frame, then ends the analytics level, destroys units, releases popups and
		// loads GameScene asynchronously.
		yield return 0;
		
		UmengMgr.FinishLevel("MainMenu");
		
		unitControlManager.DestroyAll();
		
		PopupManager.Instance.Release();
		yield return Application.LoadLevelAsync("GameScene");
	}

	/// <summary>
	/// Works like OnPackageStoreClose, but does not set the main menu step and resets
	/// stageSelectIndex to 0 for progress 3 and 6.
	/// </summary>
	void TutorialStart() {
		if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 0) {
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial01");
			
			GameTutorial.NextStep();
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 3) {
			DataManager.Instance.GetAccountData.SaveMainCharacterSlot(1);
			DataManager.Instance.GetAccountData.SaveSubCharacterSlot(0);
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial02");
			
			GameTutorial.NextStep();

			DataManager.Instance.GetInGameData.stageSelectIndex = 0;
		}
		else if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 6) {
			PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial03");
			
			GameTutorial.NextStep();

			DataManager.Instance.GetInGameData.stageSelectIndex = 0;
		}
	}
	
	void OnApplicationPause(bool pauseStatus) {
		// While the loading screen is visible, a pause or resume does nothing. A resume with
		// DateTimeCheck true reloads into AttendanceScene.
		if(CameraManager.Instance.loading.activeSelf) {
		} else {
			if(!pauseStatus && DataManager.Instance.GetAccountData.DateTimeCheck()) {
				Application.LoadLevel("AttendanceScene");
			}
		}
	}
}
