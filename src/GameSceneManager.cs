/*
 * Runs one in-game stage as a scene-wide singleton. Awake registers the instance and the death
 * callback; Start waits a frame and runs GameStartStep, which sets up the managers, waits for
 * LoadingStep to reach 0, plays the appearance act and then starts the stage through
 * GameStartCoroutine. During play it routes deaths to respawn or failure, pauses and resumes with
 * a three-step countdown, shows pooled item text effects, and opens shop, reward and tutorial
 * popups. Clear and failure both end in the ResultUI coroutine, and on clear Update then steers
 * the character toward (240, 250). LoadMainMainmenu and LoadGameScene call Release before loading
 * a level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
public class GameSceneManager : MonoBehaviour
{

	/// <summary>
	/// Five pools of item text effects, one per list. CreateFXItemText fills each with up to five
	/// Projectiles, and ShowItemTextEffect fires the first idle one. Release sets these lists to
	/// null, and CreateFXItemText recreates any list that is null.
	/// </summary>
	private List<Projectile> fuelTextEffects = new List<Projectile>();
	private List<Projectile> laserTextEffects = new List<Projectile>();
	private List<Projectile> magneticTextEffects = new List<Projectile>();
	private List<Projectile> maxPowerTextEffects = new List<Projectile>();
	private List<Projectile> levelUpTextEffects = new List<Projectile>();
	public StageManager stageManager;
	public UnitManager unitManager;
	public UnitControlManager unitControlManager;
	public InputManager inputManager;
	public HFEffectManager effectManager;
	public SoundManager soundManager;
	public GameSound gameSound;
	public GameObject dieBack;
	public GameObject storeBtn;
	public GameObject holdObject;
	public ResultUI resultUI;
	public RespawnUI respawnUI;
	public GameStoreUI gameStoreUI;
	public PropertyStore gamePropertyStoreUI;
	public PhaseResultUI phaseResultUI;
	public bool isClear;
	/// <summary>
	/// ResultUI sets this true as its first step, and only Init resets it. ShowResultUI,
	/// OnStageClear and OnGameShopBtnDown check it, so no second result and no shop can start once
	/// the stage has ended.
	/// </summary>
	bool stageEnd = false;
	public bool StageEnd
	{
		get
		{
			return stageEnd;
		}
	}
	public tk2dSprite countImage;
	public GameObject confirmPopup;
	public tk2dTextMesh confirmText;
	public RewardPopupUI rewardPopup;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Code in this class also reaches its own members
	/// through Instance, for example storeBtn and gameSound.
	/// </summary>
	static GameSceneManager mInstance;
	public static GameSceneManager Instance
	{
		get
		{
			return mInstance;
		}
	}
	private DataManager mDatamanager;
	public DataManager GetDatamanager
	{
		get
		{
			return mDatamanager;
		}
	}
	bool missionFailed = false;
	/// <summary>
	/// Becomes true 2.5 s into the clear sequence in ResultUI. CharacterClearAct does nothing until
	/// then.
	/// </summary>
	bool missionCleared = false;
	/// <summary>
	/// Only ResultUI sets this, when a cleared stage that is not a boss raid lists the account's
	/// current tutorial step. It selects the tutorial popups in OpenRewardPopup,
	/// OnQuickPackageClose and CloseRewardPopup.
	/// </summary>
	bool isAdventureStage = false;
	/// <summary>
	/// True from AppearanceAct until GameStartCoroutine starts the stage. While it is set, Escape
	/// and app pause do not open the pause popup.
	/// </summary>
	bool isAppearanceAct = false;
	/// <summary>
	/// True only while CountDown runs. Pause returns early while it is set, and OnApplicationPause
	/// restarts the count instead.
	/// </summary>
	bool isPause = false;
	int pauseCountDown = 0;
	/// <summary>
	/// pauseTime holds the last DateTime tick reading, and countTime the ticks left in the current
	/// countdown step.
	/// </summary>
	long pauseTime = 0;
	long countTime = 0;
	
	/// <summary>
	/// Seconds after the BGM starts that the appearance rush effect stays up before PlayStage.
	/// </summary>
	public float startDelay;
	
	public int LoadingStep
	{
		get
		{
			return mLoadingStep;
		}
		set
		{
			mLoadingStep = value;
		}
	}
	/// <summary>
	/// GameStartStep waits in its loop while this is non-zero. This class never writes it, so only
	/// assignments through LoadingStep can delay the start.
	/// </summary>
	private int mLoadingStep;
	
	void Awake()
	{
		// Caps shader LOD at 400 for this scene; OnDestroy sets it back to 500.
		Shader.globalMaximumLOD = 400;

		mInstance = this;
		
		// A death of the main character goes to OnCharacterDie, which picks respawn or final
		// failure.
		unitControlManager.onCharacterDie = OnCharacterDie;
		
		respawnUI.gameObject.SetActive(false);
		resultUI.gameObject.SetActive(false);
	}
	void OnDestroy()
	{
		Shader.globalMaximumLOD = 500;
		mInstance = null;
	}
	IEnumerator Start()
	{
		// Start, not Awake, fetches DataManager and wires the stage-clear callback. The yield
		// below puts GameStartStep off until the next frame.
		mDatamanager = DataManager.Instance;
		isAdventureStage = false;
		stageManager.onStageClear = OnStageClear;

		yield return 0;
		StartCoroutine(GameStartStep());
	}

	IEnumerator GameStartStep()
	{
		Init();
		bool isFirstClear = mDatamanager.GetAccountData.IsFirstClearStage(mDatamanager.GetInGameData.stageSelectIndex);
		
		// Polls once per frame until mLoadingStep is 0.
		while (mLoadingStep != 0)
		{
			yield return null;
		}
		
		CameraManager.Instance.SetLoadingPercent(100);
		
		// Once loading finishes, unused assets are unloaded and a garbage collection is forced,
		// before the appearance act shows the character.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		AppearanceAct();

		StartCoroutine(GameStartCoroutine());
	}
	public int CurrentRespawnCount
	{
		get
		{
			return mCurrentRespawnCount;
		}
	}
	int mCurrentRespawnCount;
	/// <summary>
	/// Resets per-run state and sets up the managers in a fixed order. Effect pools come first,
	/// then the characters, built from the main and sub indexes with their star counts, then stage,
	/// input, control and sound. If no main character was created, it returns before the result UI,
	/// the clear flags, the store, the phase result UI and the FX text pools are set up.
	/// </summary>
	void Init()
	{
		mCurrentRespawnCount = 0;
		TutorialStopStep = false;
		
		effectManager.Init();
		// Pre-creates 200 Hit and 100 Explosion particle instances.
		effectManager.PrepareParticleEffect("Hit", 200);
		effectManager.PrepareParticleEffect("Explosion", 100);
		
		mDatamanager.GetGlobalGameData.currentSceneType = GlobalData.eSceneType.INGAME_SCENE;
		// Copies the account's equipped main and sub weapon parts into in-game data as ints.
		mDatamanager.GetInGameData.mainWeaponPartsIndex = (int)mDatamanager.GetAccountData.mainWeaponParts.Value;
		mDatamanager.GetInGameData.subWeaponPartsIndex = (int)mDatamanager.GetAccountData.subWeaponParts.Value;
		
		unitManager.CreateAllCharacter(mDatamanager.GetInGameData.mainCharIndex, mDatamanager.GetInGameData.subCharIndex, 
			mDatamanager.GetAccountData.GetFindCharacterStarCount(mDatamanager.GetInGameData.mainCharIndex), 
			mDatamanager.GetAccountData.GetFindCharacterStarCount(mDatamanager.GetInGameData.subCharIndex));
		
		// Characters stay hidden and the UI stays off until AppearanceAct and GameStartCoroutine
		// show them.
		unitControlManager.SetShowAllCharacter(false);
		stageManager.Init();
		inputManager.Init();
		unitControlManager.Init();
		unitControlManager.ShowUI(false);
		soundManager.InstanceInit();
		gameSound.Init();
		gameSound.ResumeAll();

		if (unitControlManager.MainCharacter == null)
		{
			return;
		}
		
		respawnUI.gameObject.SetActive(false);
		resultUI.gameObject.SetActive(false);
		dieBack.SetActive(false);
		
		isClear = false;
		missionFailed = false;
		missionClearTimer = 0f;
		stageEnd = false;
		isMissionClearToCenterMoveX = false;
		isMissionClearToCenterMoveY = false;
		isAddWeaponToCenterMove = false;
		missionCleared = false;
		
		if (gameStoreUI != null)
		{
			gameStoreUI.Init();
		}
		if (phaseResultUI != null)
		{
			// Combo changes retune the background scroll speed and mask through OnComboChange.
			phaseResultUI.onComboChange = OnComboChange;
			phaseResultUI.Init(true);
		}

		CreateFXItemText();
		
	}
	/// <summary>
	/// Builds 25 effect projectiles. The outer loop runs five times, and the inner index j picks
	/// both the prefab and the target list: 0 Fuel, 1 Laser, 2 Magnetic, 3 MaxPower, 4 1LvUp. So
	/// each list gets up to five entries, and a null from CreateProjectile leaves that list
	/// shorter. Each entry is an FX_EFFECT shown for 1.1 s.
	/// </summary>
	void CreateFXItemText()
	{
		if (fuelTextEffects == null)
		{
			fuelTextEffects = new List<Projectile>();
		}
		if (laserTextEffects == null)
		{
			laserTextEffects = new List<Projectile>();
		}
		if (magneticTextEffects == null)
		{
			magneticTextEffects = new List<Projectile>();
		}
		if (maxPowerTextEffects == null)
		{
			maxPowerTextEffects = new List<Projectile>();
		}
		if (levelUpTextEffects == null)
		{
			levelUpTextEffects = new List<Projectile>();
		}
		// One InitData is reused for every call; only prefabName changes.
		Projectile.InitData initData = new Projectile.InitData();
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				if (j == 0)
				{
					initData.prefabName = "FX_Fuel";
				}
				else if (j == 1)
				{
					initData.prefabName = "FX_Laser";
				}
				else if (j == 2)
				{
					initData.prefabName = "FX_Magnetic";
				}
				else if (j == 3)
				{
					initData.prefabName = "FX_MaxPower";
				}
				else if (j == 4)
				{
					initData.prefabName = "FX_1LvUp";
				}
				Projectile projectileForItemFxText = UnitManager.Instance.CreateProjectile(initData, false, false);
				if (projectileForItemFxText != null)
				{
					projectileForItemFxText.projectileCreateType = eProjectileCreateType.FX_EFFECT;
					projectileForItemFxText.FxShowTime = 1.1f;
					if (j == 0)
					{
						fuelTextEffects.Add(projectileForItemFxText);
					}
					else if (j == 1)
					{
						laserTextEffects.Add(projectileForItemFxText);
					}
					else if (j == 2)
					{
						magneticTextEffects.Add(projectileForItemFxText);
					}
					else if (j == 3)
					{
						maxPowerTextEffects.Add(projectileForItemFxText);
					}
					else if (j == 4)
					{
						levelUpTextEffects.Add(projectileForItemFxText);
					}
				}
			}
		}
	}
	void PreCreateUnit()
	{
		if (mDatamanager == null || unitManager == null)
		{
			return;
		}
	}
	/// <summary>
	/// Shows the main character with the Rush_Barrier_Big effect in its rushEffectSlot, then the
	/// other characters, the narration and the cut-in face. cutInIndex is passed minus one, so a
	/// cutInIndex of 1 shows face 0. The effect handle is stored on the character so that
	/// GameStartCoroutine can stop it.
	/// </summary>
	void AppearanceAct()
	{
		unitControlManager.MainCharacter.Show(true);
		unitControlManager.MainCharacter.AppearanceRushEffect = HFEffectManager.Instance.PlayEffect("Rush_Barrier_Big", false, unitControlManager.MainCharacter.rushEffectSlot, 
			unitControlManager.MainCharacter.rushEffectSlot.position, Vector3.zero, Vector3.one);

		unitControlManager.SetShowAllCharacter(true);
		gameSound.PlayOneShotAudio("UI_Naration1");

		unitControlManager.ShowAppearanceFace(unitControlManager.MainCharacter.cutInIndex - 1, true);
		
		isAppearanceAct = true;
	}

	/// <summary>
	/// After 0.5 s it hides loading and starts the background at the phase UI's speed and mask,
	/// passing 5 as the transition value. It picks boss or normal BGM from IsBossRaid. After
	/// startDelay more seconds it stops the rush effect, starts the stage, enables UI, input and
	/// attacks, and applies the buffs of bought items.
	/// </summary>
	IEnumerator GameStartCoroutine()
	{
		DataTable.ST_STAGE_INFO stageInfo = null;
		UmengMgr.StartLevel(stageManager.CurrentGroup.name);

		yield return new WaitForSeconds(0.5f);
		CameraManager.Instance.ShowLoading(false);
		stageManager.PlayBackground();
		stageManager.SetBackgroundSpeed(phaseResultUI.CurrentMapScrolSpeed, 5f);
		stageManager.SetBackgroundMask(phaseResultUI.CurrentMapAlpha);
		if (!mDatamanager.GetGlobalGameData.IsBossRaid)
		{
			gameSound.PlayAudio("BGM_InGame", true, eSoundType.BGM);
		}
		else if (mDatamanager.GetGlobalGameData.IsBossRaid)
		{
			gameSound.PlayAudio("BGM_Boss", true, eSoundType.BGM);
		}
		yield return new WaitForSeconds(startDelay);
		HFEffectManager.Instance.StopEffect(unitControlManager.MainCharacter.AppearanceRushEffect);
		unitControlManager.MainCharacter.AppearanceRushEffect = null;
		stageManager.PlayStage();
		unitControlManager.ShowUI(true);
		
		isAppearanceAct = false;
		inputManager.IsHold = false;
		
		unitControlManager.SetShowAllCharacter(true);
		unitControlManager.SetAttackAllCharacter(true);
		unitControlManager.ActBuyItemListBuff();
		// Three or more bought items hide the in-game store button. For example, a list of 3 hides
		// it and a list of 2 keeps it.
		if (mDatamanager.GetInGameData.buyItemList.Count >= 3 && GameSceneManager.Instance.storeBtn != null)
		{
			GameSceneManager.Instance.storeBtn.SetActive(false);
		}
		
		// 튜토리얼
		stageInfo = mDatamanager.GetStageTable(mDatamanager.GetInGameData.stageSelectIndex);
		if (stageInfo != null)
		{
			for (int i = 0; i < stageInfo.Tutorial.Count; i++)
			{
				// A popup opens only when one of the stage's tutorial steps equals the account's
				// current tutorialComplete. Only AdventureStep1 and AdventureStep4 open a popup
				// and advance the tutorial; any other match does nothing.
				if (stageInfo.Tutorial[i] == (long)mDatamanager.GetAccountData.tutorialComplete.Value)
				{
					switch (stageInfo.Tutorial[i])
					{
					case (int)GlobalData.eTutorialCheck.AdventureStep1:
						PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial01");
						GameTutorial.NextStep();
						break;
					case (int)GlobalData.eTutorialCheck.AdventureStep4:
						PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial03");
						GameTutorial.NextStep();
						break;
					default:
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens ItemShop with two string keys, and stops quietly if the popup or its ItemControl is
	/// missing.
	/// </summary>
	public void OpenItemStorePopup()
	{
		GameObject popup = PopupManager.Instance.OpenPopup("ItemShop", POPUPTYPE.NORMAL, null, null, "ST_LAUNCH_READY_SCENE_000006", "ST_LAUNCH_READY_SCENE_000001");
		if (popup == null)
		{
			return;
		}
		ItemControl control = popup.GetComponent<ItemControl>();
		if (control == null)
		{
			return;
		}
		control.ShowSprite(true, true);
	}

	public void OpenBossRaidPopup()
	{
		PopupManager manager = PopupManager.Instance;
		// BossRaidPopup needs a clearStageIndex of 9 or more and newStageBuyState. For example,
		// index 8, or index 12 without the purchase flag, opens the Default notice popup instead.
		if ((int)mDatamanager.GetAccountData.clearStageIndex.Value < 9 || mDatamanager.GetAccountData.newStageBuyState == false)
		{
			manager.OpenPopup("Default", POPUPTYPE.HIDEOTHERPOPUP, null, null, "ST_SHOP_EVENT_000006", "ST_BOSSSTAGE_000013");
		}
		else
		{
			manager.OpenPopup("BossRaidPopup", POPUPTYPE.NORMAL, null, null);
		}
	}

	/// <summary>
	/// Reloads the game scene after the button sound; see LoadGameScene.
	/// </summary>
	public void OnReadyBtnDown()
	{
		gameSound.PlayOneShotAudio("Button_01");
		RetryGame();
	}

	/// <summary>
	/// Item text appears 50 units above the main character with z reduced by 50. The first entry in
	/// the matching list that is non-null and not BFire is detached from its parent, moved there
	/// and fired. If all five are in flight, nothing shows.
	/// </summary>
	public void ShowItemTextEffect(int itemIndex)
	{
		if (unitControlManager.MainCharacter == null)
		{
			return;
		}
		Vector3 effectCreatePos = unitControlManager.MainCharacter.unitObject.transform.position;
		effectCreatePos.y += 50;
		effectCreatePos.z -= 50;
		// Item indexes map to text lists: 1 laserTextEffects, 3 fuelTextEffects, 7
		// maxPowerTextEffects, 8 magneticTextEffects, 9 levelUpTextEffects. Any other index shows
		// nothing.
		if (itemIndex == 1)
		{
			if (laserTextEffects == null)
			{
				return;
			}
			for (int i = 0; i < laserTextEffects.Count; i++)
			{
				if (laserTextEffects[i] == null)
				{
					continue;
				}
				if (laserTextEffects[i].BFire)
				{
					continue;
				}
				laserTextEffects[i].transform.parent = null;
				laserTextEffects[i].transform.position = effectCreatePos;
				laserTextEffects[i].SetFire(true);
				break;
			}
		}
		else if (itemIndex == 3)
		{
			if (fuelTextEffects == null)
			{
				return;
			}
			for (int i = 0; i < fuelTextEffects.Count; i++)
			{
				if (fuelTextEffects[i] == null)
				{
					continue;
				}
				if (fuelTextEffects[i].BFire)
				{
					continue;
				}
				fuelTextEffects[i].transform.parent = null;
				fuelTextEffects[i].transform.position = effectCreatePos;
				fuelTextEffects[i].SetFire(true);
				break;
			}
		}
		else if (itemIndex == 7)
		{
			if (maxPowerTextEffects == null)
			{
				return;
			}
			for (int i = 0; i < maxPowerTextEffects.Count; i++)
			{
				if (maxPowerTextEffects[i] == null)
				{
					continue;
				}
				if (maxPowerTextEffects[i].BFire)
				{
					continue;
				}
				maxPowerTextEffects[i].transform.parent = null;
				maxPowerTextEffects[i].transform.position = effectCreatePos;
				maxPowerTextEffects[i].SetFire(true);
				break;
			}
		}
		else if (itemIndex == 8)
		{
			if (magneticTextEffects == null)
			{
				return;
			}
			for (int i = 0; i < magneticTextEffects.Count; i++)
			{
				if (magneticTextEffects[i] == null)
				{
					continue;
				}
				if (magneticTextEffects[i].BFire)
				{
					continue;
				}
				magneticTextEffects[i].transform.parent = null;
				magneticTextEffects[i].transform.position = effectCreatePos;
				magneticTextEffects[i].SetFire(true);
				break;
			}
		}
		else if (itemIndex == 9)
		{
			if (levelUpTextEffects == null)
			{
				return;
			}
			for (int i = 0; i < levelUpTextEffects.Count; i++)
			{
				if (levelUpTextEffects[i] == null)
				{
					continue;
				}
				if (levelUpTextEffects[i].BFire)
				{
					continue;
				}
				levelUpTextEffects[i].transform.parent = null;
				levelUpTextEffects[i].transform.position = effectCreatePos;
				levelUpTextEffects[i].SetFire(true);
				break;
			}
		}
	}
	
	public void RetryGame()
	{
		StartCoroutine(LoadGameScene());
	}
	
	/// <summary>
	/// Shows loading, waits a frame, clears GameTimer.Pause, stops all sound and calls Release
	/// before loading MainMenu.
	/// </summary>
	IEnumerator LoadMainMainmenu()
	{
		CameraManager.Instance.ShowLoading(true);
		yield return 0;
		GameTimer.Pause = false;
		gameSound.StopAll();
		Release();
		Application.LoadLevel("MainMenu");
		yield break;
	}
	
	/// <summary>
	/// Same teardown as LoadMainMainmenu, then reloads GameScene, so a retry rebuilds the scene
	/// through Awake and Start.
	/// </summary>
	IEnumerator LoadGameScene()
	{
		CameraManager.Instance.ShowLoading(true);
		yield return 0;
		GameTimer.Pause = false;
		gameSound.StopAll();
		Release();
		Application.LoadLevel("GameScene");
		yield break;
	}
	
	/// <summary>
	/// Ignored while the resume countdown runs. Pauses only FX sounds, opens the Pause popup with
	/// GameExitConfirm and Resume as its two callbacks, and freezes any respawn, store or skill-buy
	/// counter that is visible. GameTimer.Pause is not changed here, and Resume acts only when it
	/// is already set.
	/// </summary>
	public void Pause()
	{	
		if (isPause)
		{
			return;
		}
		gameSound.PauseAllByType(eSoundType.FX);
		
		PopupManager.Instance.OpenPopup("Pause", POPUPTYPE.NORMAL, GameExitConfirm, Resume);
		if ( respawnUI.gameObject.activeSelf)
		{
			respawnUI.CountPause = true;
		}
		if (gameStoreUI.gameObject.activeSelf)
		{
			gameStoreUI.CountPause = true;
		}
		if (unitControlManager.chainUI.countText.gameObject.activeSelf)
		{
			unitControlManager.chainUI.PauseSkillBuyCount = true;
		}
	}
	
	/// <summary>
	/// The confirm callback is GameOver, which reports the level result and returns to MainMenu.
	/// </summary>
	public void GameExitConfirm()
	{
		PopupManager.Instance.OpenPopup("GameExitConfirm", POPUPTYPE.NORMAL, GameOver, null, "ST_MAINSCENE_EXIT_0000001", "ST_MAINSCENE_EXIT_0000002");
	}
	
	/// <summary>
	/// Opens the in-game store only before the stage ends and while the main character is not using
	/// a skill. It stops the character, holds input, shows dieBack and pauses GameTimer.
	/// </summary>
	public void OnGameShopBtnDown()
	{
		bool configResume = !stageEnd;
		if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null && UnitControlManager.Instance.MainCharacter.ActSkill)
		{
			configResume = false;
		}
		if (configResume)
		{
			UnitControlManager.Instance.ChangeMainCharacterMove(eCharacterMoveType.IDLE, new Vector3(0f, 0f, 0f));
			inputManager.IsHold = true;
			dieBack.SetActive(true);
			GameTimer.Pause = true;
			gameStoreUI.ShowSprite(true);
		}
	}
	
	/// <summary>
	/// Does nothing unless GameTimer is paused. The countdown starts only when no tutorial stop,
	/// store, respawn, skill purchase or chain count is showing. Without a countdown, input is
	/// released only while a Tutorial popup is open and the stage is not cleared. Frozen counters
	/// are unfrozen in both cases.
	/// </summary>
	public void Resume()
	{
		if (GameTimer.Pause)
		{
			bool resumeCountDown = false;
			if (!TutorialStopStep && !gameStoreUI.gameObject.activeSelf && !respawnUI.gameObject.activeSelf && 
				 !unitControlManager.chainUI.skillPurchase.gameObject.activeSelf &&
				!unitControlManager.chainUI.countText.gameObject.activeSelf)
			{
				resumeCountDown = true;
				StartCoroutine(CountDown());
			}

			if (!isClear && PopupManager.Instance.IsOpenPopup("Tutorial") && !resumeCountDown)
			{
				inputManager.IsHold = false;
			}
			
			if (respawnUI.gameObject.activeSelf)
			{
				respawnUI.CountPause = false;
			}
			if (gameStoreUI.gameObject.activeSelf)
			{
				gameStoreUI.CountPause = false;
			}
			if (unitControlManager.chainUI.countText.gameObject.activeSelf)
			{
				unitControlManager.chainUI.PauseSkillBuyCount = false;
			}
		}
	}
	/// <summary>
	/// A wall-clock countdown from 3 that uses DateTime ticks of 100 ns each, so it advances while
	/// GameTimer is paused. Each step is 5,000,000 ticks, or 0.5 s: d3 shows at once, d2 after 0.5
	/// s and d1 after 1 s. At 1.5 s the image hides, GameTimer resumes, input is released unless
	/// the stage is cleared, and all sound resumes.
	/// </summary>
	IEnumerator CountDown()
	{
		
		UnitControlManager.Instance.ShopUIBtnEnable(true);
		isPause = true;
		countImage.gameObject.SetActive(true);
		pauseCountDown = 3;
		countImage.SetSprite("d3");
		pauseTime = System.DateTime.Now.Ticks;
		countTime = 5000000;
		
		while (pauseCountDown > 0)
		{
			// Subtracts the ticks elapsed since the last frame. On a step the remainder is dropped
			// and the count reset to a full 0.5 s, so even a long gap advances only one step per
			// frame.
			countTime -= (System.DateTime.Now.Ticks - pauseTime);
			pauseTime = System.DateTime.Now.Ticks;
			if (countTime < 0)
			{
				countTime = 5000000;
				pauseCountDown -= 1;
				if (pauseCountDown > 0)
				{
					countImage.SetSprite("d" + pauseCountDown);
				}
				
			}
			yield return 0;
		}
		
		if (pauseCountDown <= 0)
		{
			countImage.gameObject.SetActive(false);
			isPause = false;
			GameTimer.Pause = false;
			if (!isClear)
			{
				inputManager.IsHold = false;				
			}
			gameSound.ResumeAll();
		}
	}
	
	/// <summary>
	/// Allows three respawns. Counts 0, 1 and 2 open the respawn UI, whose callbacks are Respawn
	/// and OnGameOver. At count 3 the fourth death goes straight to CharacterDieByRespawnEndAct.
	/// </summary>
	public void OnCharacterDie()
	{
		if (mCurrentRespawnCount > 2)
		{
			StartCoroutine(CharacterDieByRespawnEndAct());
			return;
		}
		StartCoroutine(respawnUI.Open());
		respawnUI.onGameOver = OnGameOver;
		respawnUI.onRespawn = Respawn;
	}
	
	/// <summary>
	/// Resets the pilot face glass and plays RespawnMission on the appearance face. After 0.6 s it
	/// hides the face again if the boss phase had hidden it.
	/// </summary>
	IEnumerator RespawnFaceUIAct()
	{
		unitControlManager.PilotFaceGlassInit();
		unitControlManager.CurrentCharacterFaceUIMissionFail(false);
		unitControlManager.appearanceFace.SetTrigger("RespawnMission");
		yield return new WaitForSeconds(0.6f);
		if (UnitControlManager.Instance.AppearanceFaceHideByBossPhase)
		{
			UnitControlManager.Instance.appearanceFace.gameObject.SetActive(false);
		}

	}
	
	/// <summary>
	/// Cleared in Init. While it is true, Resume does not start the countdown.
	/// </summary>
	public bool TutorialStopStep
	{
		get
		{
			return tutorialStopStep;
		}
		set
		{
			tutorialStopStep = value;
		}
	}
	bool tutorialStopStep = false;
	
	/// <summary>
	/// Final failure after the respawn limit. It holds input, shows a face that a boss phase had
	/// hidden, lowers both BGM tracks to 0.3 and plays FailMissionStart for 0.5 s. It then runs the
	/// same fail face, talk text, explosion and result steps as CharacterDieAct.
	/// </summary>
	IEnumerator CharacterDieByRespawnEndAct()
	{
		string talkString;
		Animator facePilotAnim;
		inputManager.IsHold = true;
		
		if (UnitControlManager.Instance.AppearanceFaceHideByBossPhase)
		{
			UnitControlManager.Instance.appearanceFace.gameObject.SetActive(true);
		}
		
		gameSound.SetAudioVolume("BGM_InGame", 0.3f);
		gameSound.SetAudioVolume("BGM_Boss", 0.3f);
		unitControlManager.appearanceFace.SetTrigger("FailMissionStart");
		
		yield return new WaitForSeconds(0.5f);

		gameSound.PlayOneShotAudio("UI_MissionFail");
		unitControlManager.CurrentCharacterFaceUIMissionFail(false);
		unitControlManager.ShowAllPilotFaceGlass();
		unitControlManager.CharacterFaceUIHitBackShow(true);
		// The talk key is the fixed prefix followed by the pilot face index plus one; for example,
		// index 0 gives a suffix of 1.
		talkString = "ST_CHARACTERS_FAIL_MENT_00000" + (UnitControlManager.Instance.CurrentPilotFaceIndex + 1).ToString();
		mDatamanager.GetInGameData.SetTextPopup(UnitControlManager.Instance.pilotPopup, UnitControlManager.Instance.pilotText, mDatamanager.GetString(talkString));

		unitControlManager.appearanceFace.SetTrigger("FailMissionEnd");
		
		if (unitControlManager.pilotFace[UnitControlManager.Instance.CurrentPilotFaceIndex].activeSelf == true)
		{
			facePilotAnim = unitControlManager.pilotFace[UnitControlManager.Instance.CurrentPilotFaceIndex].GetComponent<Animator>();
			if (facePilotAnim != null)
			{
				facePilotAnim.SetTrigger("MissionFail");
			}
		}
		yield return new WaitForSeconds(1.6f);
		Vector3 pos = unitControlManager.appearanceFace.transform.position;
		
		pos = unitControlManager.MainCharacter.transform.position;
		// The explosion plays at the character's position with z set to 700. The character is then
		// moved to y -500, keeping that x and z.
		pos.z = 700;
		effectManager.PlayEffect("BigEnemyExp", true, null, pos, Vector3.zero, Vector3.one);
		pos.y = -500f;
		gameSound.PlayAudio("Die_BigMonster", false, eSoundType.FX);
		unitControlManager.MainCharacter.transform.position = pos;
		
		PopupManager.Instance.ShowBlockBox(true);
		
		ShowResultUI();
	}
	
	/// <summary>
	/// Callback from respawnUI. It respawns with the current star counts, hides the respawn UI and
	/// dieBack, unpauses GameTimer and adds to the respawn count that OnCharacterDie limits.
	/// </summary>
	public void Respawn()
	{
		if (unitControlManager != null)
		{
			unitControlManager.Respawn(mDatamanager.GetAccountData.GetFindCharacterStarCount(mDatamanager.GetInGameData.mainCharIndex),
			                           mDatamanager.GetAccountData.GetFindCharacterStarCount(mDatamanager.GetInGameData.subCharIndex));
		}
		respawnUI.gameObject.SetActive(false);
		dieBack.SetActive(false);
		GameTimer.Pause = false;
		mCurrentRespawnCount++;
		StartCoroutine(RespawnFaceUIAct());
	}
	/// <summary>
	/// The game-over callback of respawnUI. Unlike the path after the respawn limit, it skips the
	/// volume drop and FailMissionStart.
	/// </summary>
	public void OnGameOver()
	{
		StartCoroutine(CharacterDieAct());
	}
	
	/// <summary>
	/// Failure entry point for both death coroutines; runs ResultUI with clear set to false.
	/// </summary>
	public void ShowResultUI()
	{
		// Dying after the clear result has started leaves the clear result in place.
		if (resultUI.gameObject.activeSelf || stageEnd)
			return;
		StartCoroutine(ResultUI());
	}
	
	/// <summary>
	/// This method and StopMultyAudio ignore the call when gameSound is null.
	/// </summary>
	public void PlayMultyAudio(string name, float time)
	{
		if (gameSound == null)
		{
			return;
		}
		gameSound.PlayMultyAudio(name, time);
	}
	
	public void StopMultyAudio(string name)
	{
		if (gameSound == null)
		{
			return;
		}
		gameSound.Stop(name);
	}
	
	IEnumerator CharacterDieAct()
	{
		string talkString;
		Animator facePilotAnim;
		
		// Hides the respawn UI first, because this runs from respawnUI's game-over callback while
		// that UI is still shown.
		respawnUI.gameObject.SetActive(false);
		unitControlManager.ShowAllPilotFaceGlass();
		unitControlManager.CurrentCharacterFaceUIMissionFail(false);
		unitControlManager.CharacterFaceUIHitBackShow(true);
		talkString = "ST_CHARACTERS_FAIL_MENT_00000" + (UnitControlManager.Instance.CurrentPilotFaceIndex + 1).ToString();
		mDatamanager.GetInGameData.SetTextPopup(UnitControlManager.Instance.pilotPopup, UnitControlManager.Instance.pilotText, mDatamanager.GetString(talkString));
		
		unitControlManager.appearanceFace.SetTrigger("FailMissionEnd");
		
		if (unitControlManager.pilotFace[UnitControlManager.Instance.CurrentPilotFaceIndex].activeSelf == true)
		{
			facePilotAnim = unitControlManager.pilotFace[UnitControlManager.Instance.CurrentPilotFaceIndex].GetComponent<Animator>();
			if (facePilotAnim != null)
			{
				facePilotAnim.SetTrigger("MissionFail");
			}
		}
		yield return new WaitForSeconds(1.6f);
		Vector3 pos = unitControlManager.appearanceFace.transform.position;
		
		pos = unitControlManager.MainCharacter.transform.position;
		pos.z = 700;
		effectManager.PlayEffect("BigEnemyExp", true, null, pos, Vector3.zero, Vector3.one);
		pos.y = -500f;
		gameSound.PlayAudio("Die_BigMonster", false, eSoundType.FX);
		unitControlManager.MainCharacter.transform.position = pos;
		
		PopupManager.Instance.ShowBlockBox(true);
		
		ShowResultUI();
	}
	
	/// <summary>
	/// Moves the character along x toward 240 by dirX times smoothDeltaTime times moveSpeed. On
	/// overshoot it clamps to 240 and clears dirX and the move flag; for example, x 300 with dirX
	/// -1 moves left until it passes 240 and then sits at exactly 240. posCharacter is shared with
	/// UpdataCharacterPosY, which writes the transform in the same frame.
	/// </summary>
	void UpdataCharacterPosX()
	{
		if (!isMissionClearToCenterMoveX || dirX == 0 || UnitControlManager.Instance.MainCharacter == null)
		{
			return;
		}
		float plusX = dirX * GameTimer.smoothDeltaTime * UnitControlManager.Instance.MainCharacter.moveSpeed;
		posCharacter.x += plusX;
		
		if (dirX == -1)
		{
			if (posCharacter.x < 240f)
			{
				posCharacter.x = 240f;
				dirX = 0;
				isMissionClearToCenterMoveX = false;
			}	
		}
		else if (dirX == 1)
		{
			if (posCharacter.x > 240f)
			{
				posCharacter.x = 240f;
				dirX = 0;
				isMissionClearToCenterMoveX = false;
			}
		}
		UnitControlManager.Instance.MainCharacter.transform.position = posCharacter;
	}
	/// <summary>
	/// Works like the x move, but heads toward y 250 at twice the speed.
	/// </summary>
	void UpdataCharacterPosY()
	{
		if (!isMissionClearToCenterMoveY || dirY == 0 || UnitControlManager.Instance.MainCharacter == null)
		{
			return;
		}
		float plusY = dirY * GameTimer.smoothDeltaTime * UnitControlManager.Instance.MainCharacter.moveSpeed;
		posCharacter.y += (plusY * 2);
		
		if (dirY == -1)
		{
			if (posCharacter.y < 250f)
			{
				posCharacter.y = 250f;
				dirY = 0;
				isMissionClearToCenterMoveY = false;
			}	
		}
		else if (dirY == 1)
		{
			if (posCharacter.y > 250f)
			{
				posCharacter.y = 250f;
				dirY = 0;
				isMissionClearToCenterMoveY = false;
			}
		}
		UnitControlManager.Instance.MainCharacter.transform.position = posCharacter;
	}
	
	/// <summary>
	/// Moves a detached add weapon along x toward 240 and clamps it on overshoot, as for the
	/// character. A weapon attached to the character is skipped.
	/// </summary>
	void UpdataAddWeaponPos()
	{
		if (!isAddWeaponToCenterMove || dirAddWeapon == 0 || unitControlManager.AddWeapon == null)
		{
			return;
		}
		
		if (unitControlManager.AddWeapon.attatchedToCharacter)
		{
			return;
		}
		
		float plusX = dirX * GameTimer.smoothDeltaTime * unitControlManager.AddWeapon.Speed;
		posAddWeapon.x += (plusX*2);
		if (dirAddWeapon == -1)
		{
			if (posAddWeapon.x < 240f)
			{
				posAddWeapon.x = 240f;
				dirAddWeapon = 0;
				isAddWeaponToCenterMove = false;
			}	
		}
		else if (dirAddWeapon == 1)
		{
			if (posAddWeapon.x > 240f)
			{
				posAddWeapon.x = 240f;
				dirAddWeapon = 0;
				isAddWeaponToCenterMove = false;
			}
		}
		unitControlManager.AddWeapon.transform.position = posAddWeapon;			
	}
	
	/// <summary>
	/// Clear-sequence state set in ResultUI. Each direction is -1, 0 or 1 toward the centre at x
	/// 240 and y 250, and becomes 0 once that axis has arrived.
	/// </summary>
	int dirX;
	int dirY;
	int dirAddWeapon;
	Vector3 posCharacter;
	Vector3 posAddWeapon;
	/// <summary>
	/// Seconds counted by CharacterClearAct. It is reset in Init and each time it reaches 3.
	/// </summary>
	float missionClearTimer;
	bool isMissionClearToCenterMoveX;
	bool isMissionClearToCenterMoveY;
	bool isAddWeaponToCenterMove;
	/// <summary>
	/// Runs every frame from Update but acts only after a clear. Once both character axes have
	/// arrived, the add weapon is pinned to the character's addWeaponSlot every frame.
	/// </summary>
	private void CharacterClearToCenterAct()
	{
		if (!isClear)
		{
			return;
		}
		if (unitControlManager == null)
		{
			return;
		}
		if (unitControlManager.MainCharacter == null)
		{
			return;
		}
		
		UpdataCharacterPosX();
		UpdataCharacterPosY();
		UpdataAddWeaponPos();
		if (dirX == 0 && dirY == 0 && unitControlManager.AddWeapon != null && unitControlManager.MainCharacter.addWeaponSlot != null)
		{
			unitControlManager.AddWeapon.transform.position = unitControlManager.MainCharacter.addWeaponSlot.position;
		}
	}
	/// <summary>
	/// After missionCleared is set, it holds input and, once the character has reached the centre,
	/// lifts it at three times moveSpeed. The timer resets to 0 at 3 s and that frame moves
	/// nothing. missionCleared stays set, so lifting resumes on the next frame.
	/// </summary>
	void CharacterClearAct()
	{
		if (!isClear)
		{
			return;
		}
		
		if (!missionCleared)
		{
			return;
		}
		
		if (unitControlManager == null)
		{
			return;
		}
		if (unitControlManager.MainCharacter == null)
		{
			return;
		}

		inputManager.IsHold = true;
		missionClearTimer += GameTimer.smoothDeltaTime;
		if (missionClearTimer >= 3.0f)
		{
			missionClearTimer = 0f;
			return;
		}
		
		if (dirX == 0 && dirY == 0)
		{
			posCharacter = unitControlManager.MainCharacter.transform.position;
			float moveLenth = GameTimer.smoothDeltaTime * UnitControlManager.Instance.MainCharacter.moveSpeed;
			posCharacter.y += (moveLenth * 3);
			unitControlManager.MainCharacter.transform.position = posCharacter;
		}
	}
	/// <summary>
	/// The shared end-of-stage sequence, which sets stageEnd first so that later clear or fail
	/// calls are ignored. On failure it plays missionFail and waits 2 s. On clear it waits 1.5 s,
	/// stops attacks, aims the centre move, waits 2.5 s before the lift and 1 s more before
	/// missionClear, then waits the same 2 s, about 7 s in all. It ends by speeding up the
	/// background, hiding the UI, force-killing the main character, opening resultUI with GameOver
	/// as its exit, and clearing the bought items.
	/// </summary>
	IEnumerator ResultUI(bool clear = false)
	{
		GameTimer.Pause = false;
		isClear = clear;
		stageEnd = true;
		unitControlManager.TagAble = false;
		if (!clear)
		{
			stageManager.missionFail.SetTrigger("Start");
		}
		else
		{
			if (unitControlManager.MainCharacter == null)
			{
				yield return null;
			}
			yield return new WaitForSeconds(1.5f);

			unitControlManager.ChangeMainCharacterMove(eCharacterMoveType.IDLE, Vector3.zero);
			inputManager.IsHold = true;
			isMissionClearToCenterMoveX = true;
			isMissionClearToCenterMoveY = true;
			isAddWeaponToCenterMove = true;
			unitControlManager.TagAble = false;
			gameSound.PlayOneShotAudio("UI_Naration2");
			gameSound.PlayOneShotAudio("UI_Speedup");
			unitControlManager.ClearMissionPilotFace(unitControlManager.MainCharacter.cutInIndex - 1);
			unitControlManager.MainCharacter.ReduceLifePause = true;
			unitControlManager.MainCharacter.SetAttack(false);
			if (unitControlManager.AddWeapon != null)
			{
				unitControlManager.AddWeapon.SetAttack(false);
			}
			unitControlManager.MainCharacter.SetClearMode();

			posCharacter = unitControlManager.MainCharacter.transform.position;
			posAddWeapon = Vector3.zero;
			if (unitControlManager.AddWeapon != null)
			{
				posAddWeapon = unitControlManager.AddWeapon.transform.position;
			}
			dirX = 0;
			dirY = 0;
			dirAddWeapon = 0;
			// Directions come from where the character is at that moment. For example, position
			// (100, 400) gives dirX 1 and dirY -1. A value of exactly 240 or 250 leaves that axis
			// at 0, so the character does not move on it.
			if (posCharacter.x > 240f)
			{
				dirX = -1;
			}
			else if (posCharacter.x < 240f)
			{
				dirX = 1;
			}
			if (posCharacter.y > 250f)
			{
				dirY = -1;
			}
			else if (posCharacter.y < 250f)
			{
				dirY = 1;
			}
			// With no add weapon, posAddWeapon stays zero and gives dirAddWeapon 1, but
			// UpdataAddWeaponPos returns early for a null weapon.
			if (posAddWeapon.x > 240f)
			{
				dirAddWeapon = -1;
			}
			else if (posAddWeapon.x < 240f)
			{
				dirAddWeapon = 1;
			}
			yield return new WaitForSeconds(2.5f);

			missionCleared = true;
			gameSound.PlayAudio("Booster", false, eSoundType.FX);
			yield return new WaitForSeconds(1f);

			GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_MissionSuccess");
			stageManager.missionClear.SetTrigger("Start");
		}
		yield return new WaitForSeconds(2f);

		stageManager.SetBackgroundSpeed(150f, 0.2f);
		stageManager.SetBackgroundMask(0f);
		unitControlManager.ShowUI(false);
		// On a cleared normal stage, each of the stage's tutorial steps that matches the account's
		// current step advances the tutorial and marks the run as an adventure stage.
		if (!mDatamanager.GetGlobalGameData.IsBossRaid)
		{
			DataTable.ST_STAGE_INFO stageInfo = mDatamanager.GetStageTable(mDatamanager.GetInGameData.stageSelectIndex);
			if (isClear)
			{
				for (int i = 0; i < stageInfo.Tutorial.Count; i++)
				{
					if (stageInfo.Tutorial[i] == (long)mDatamanager.GetAccountData.tutorialComplete.Value)
					{
						GameTutorial.NextStep();
						isAdventureStage = true;
					}
				}
			}
		}
		unitControlManager.MainCharacter.ForceDie();
		resultUI.gameObject.SetActive(true);
		resultUI.onExit = GameOver;
		mDatamanager.GetInGameData.buyItemList.Clear();
	}
	
	/// <summary>
	/// Acts only after a clear. A stage RewardType above 0 opens the reward popup with its index
	/// and amount. Otherwise an adventure stage opens InGameTutorial02 for AdventureStep3 or
	/// InGameTutorial04 for AdventureStep6.
	/// </summary>
	public void OpenRewardPopup()
	{
		if (!isClear)
		{
			return;
		}

		DataTable.ST_STAGE_INFO stageInfo = mDatamanager.GetStageTable(mDatamanager.GetInGameData.stageSelectIndex);
		if (stageInfo.RewardType > 0)
		{
			rewardPopup.gameObject.SetActive(true);
			rewardPopup.Init(stageInfo.RewardType, stageInfo.RewardIndex, stageInfo.RewardAmount);
		}

		else if (isAdventureStage)
		{
			switch (mDatamanager.GetAccountData.tutorialComplete.Value)
			{
			case GlobalData.eTutorialCheck.AdventureStep3:
				PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial02");
				break;
			case GlobalData.eTutorialCheck.AdventureStep6:
				PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial04");
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Makes the same reward-or-tutorial choice as OpenRewardPopup, but without the clear check.
	/// </summary>
	public void OnQuickPackageClose()
	{
		DataTable.ST_STAGE_INFO stageInfo = mDatamanager.GetStageTable(mDatamanager.GetInGameData.stageSelectIndex);
		if (stageInfo.RewardType > 0)
		{
			rewardPopup.gameObject.SetActive(true);
			rewardPopup.Init(stageInfo.RewardType, stageInfo.RewardIndex, stageInfo.RewardAmount);
		}
		
		else if (isAdventureStage)
		{
			switch (mDatamanager.GetAccountData.tutorialComplete.Value)
			{
			case GlobalData.eTutorialCheck.AdventureStep3:
				PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial02");
				break;
			case GlobalData.eTutorialCheck.AdventureStep6:
				PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial04");
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Reports the level as finished or failed by isClear, using the current group name, then tears
	/// down and returns to MainMenu.
	/// </summary>
	public void GameOver()
	{
		if (isClear)
		{
			UmengMgr.FinishLevel(stageManager.CurrentGroup.name);
		}
		else
		{
			UmengMgr.FailLevel(stageManager.CurrentGroup.name);
		}
		StartCoroutine(LoadMainMainmenu());
	}
	
	/// <summary>
	/// Saves the requested main menu step, then leaves through GameOver.
	/// </summary>
	public void GotoMainMenu(GlobalData.MAINMENU_STEP step)
	{
		mDatamanager.GetStepData.SaveMainMenuStep(step);
		GameOver();
	}
	
	/// <summary>
	/// Releases the first four text pools and nulls their lists, then each non-null stage node of
	/// the current group, then the managers and popups. Both scene-loading coroutines call it just
	/// before a level load.
	/// </summary>
	private void Release()
	{
		// levelUpTextEffects is neither released nor set to null here.
		if (fuelTextEffects != null)
		{
			for (int i = 0; i < fuelTextEffects.Count; i++)
			{
				if (fuelTextEffects[i] == null)
				{
					continue;
				}
				fuelTextEffects[i].Release();
			}
			fuelTextEffects = null;
		}
		if (laserTextEffects != null)
		{
			for (int i = 0; i < laserTextEffects.Count; i++)
			{
				if (laserTextEffects[i] == null)
				{
					continue;
				}
				laserTextEffects[i].Release();
			}
			laserTextEffects = null;
		}
		if (magneticTextEffects != null)
		{
			for (int i = 0; i < magneticTextEffects.Count; i++)
			{
				if (magneticTextEffects[i] == null)
				{
					continue;
				}
				magneticTextEffects[i].Release();
			}
			magneticTextEffects = null;
		}
		if (maxPowerTextEffects != null)
		{
			for (int i = 0; i < maxPowerTextEffects.Count; i++)
			{
				if (maxPowerTextEffects[i] == null)
				{
					continue;
				}
				maxPowerTextEffects[i].Release();
			}
			maxPowerTextEffects = null;
		}
		if (stageManager.CurrentGroup != null)
		{
			for (int i = 0; i < stageManager.CurrentGroup.nodeList.Length; i++)
			{
				if (stageManager.CurrentGroup.nodeList[i] == null)
				{
					continue;
				}
				stageManager.CurrentGroup.nodeList[i].Release();
			}
		}
		unitControlManager.Release();
		unitManager.Release();
		inputManager.Release();
		soundManager.Release();
		gameSound.Release();
		effectManager.ReleaseAll();
		PopupManager.Instance.Release();
	}

	/// <summary>
	/// stageManager's clear callback, set in Start. It starts ResultUI with clear set to true
	/// unless a result is already active.
	/// </summary>
	void OnStageClear()
	{
		if (resultUI.gameObject.activeSelf || stageEnd)
			return;
		StartCoroutine(ResultUI(true));
	}
	
	public IEnumerator ResultPopup()
	{
		yield return 0;
	}
	
	public void OpenConfirmPopup(string text)
	{
		// Does nothing if either part of the popup is unassigned.
		if (confirmPopup == null || confirmText == null)
		{
			return;
		}
		confirmPopup.SetActive(true);
		confirmText.text = text;
	}
	
	public void CloseConfirmPopup()
	{
		if (confirmPopup == null)
		{
			return;
		}
		confirmPopup.SetActive(false);
	}
	
	/// <summary>
	/// Plays the button sound even when the stage is not cleared. Only a cleared run hides the
	/// popup; an adventure stage also saves LOBBY as the menu step and opens the matching tutorial.
	/// </summary>
	public void CloseRewardPopup()
	{
		if (rewardPopup == null)
		{
			return;
		}

		gameSound.PlayOneShotAudio("Button_04");

		if (isClear)
		{
			rewardPopup.gameObject.SetActive(false);

			if (isAdventureStage)
			{
				mDatamanager.GetStepData.SaveMainMenuStep(GlobalData.MAINMENU_STEP.LOBBY);
				switch (mDatamanager.GetAccountData.tutorialComplete.Value)
				{
				case GlobalData.eTutorialCheck.AdventureStep3:
					PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial02");
					break;
				case GlobalData.eTutorialCheck.AdventureStep6:
					PopupManager.Instance.OpenPopup("Tutorial", POPUPTYPE.NORMAL, null, null, "InGameTutorial04");
					break;
				default:
					break;
				}
			}
		}
	}
	
	public void OpenGamePropertyStoreUI(int openType)
	{
		if (gamePropertyStoreUI == null)
		{
			return;
		}
		
		gamePropertyStoreUI.gameObject.SetActive(true);
		// openType 0 also selects the jewel view; any other value only shows the store.
		if (openType == 0)
		{
			gamePropertyStoreUI.OnAccountJewel();
		}
	}
	
	/// <summary>
	/// Ignored once the result UI is up. When showFont is false outside a boss raid, it cross-fades
	/// from BGM_Boss back to BGM_InGame, passing 3 to both fades. The phase UI then shows after 0.5
	/// s.
	/// </summary>
	public void ShowPhaseResultUI(GlobalData.eStageClearGrade grade, int killCount, int totalCount, bool showFont = true)
	{
		if (phaseResultUI == null || unitControlManager.MainCharacter == null)
		{
			return;
		}
	
		if (resultUI.gameObject.activeSelf) return;

		if (!showFont && !mDatamanager.GetGlobalGameData.IsBossRaid)
		{
			gameSound.FadeOut("BGM_Boss", 3, eSoundPlayType.PLAYAUDIO);
			gameSound.FadeIn("BGM_InGame", 3, eSoundPlayType.PLAYAUDIO, eSoundType.BGM);
		}
		StartCoroutine(OpenPhaseResultUI(grade, killCount, totalCount, showFont));
	}
	
	IEnumerator OpenPhaseResultUI(GlobalData.eStageClearGrade grade, int killCount, int totalCount, bool showFont)
	{
		yield return new WaitForSeconds(0.5f);
		phaseResultUI.Show(grade, killCount, totalCount, showFont);
	}
	
	/// <summary>
	/// Drives the clear movement every frame, then handles Escape when not loading. With the result
	/// showing it calls GallenexMgr.Instance.OnExit; during the appearance act it does nothing;
	/// otherwise it pauses.
	/// </summary>
	void Update()
	{
		if (PopupManager.Instance == null)
		{
			return;
		}
		CharacterClearToCenterAct();
		CharacterClearAct();
		
		if (!CameraManager.Instance.loading.activeSelf)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (resultUI.gameObject.activeSelf)
				{
					Action yes = PopupManager.Instance.OnQuitGame;
					GallenexMgr.Instance.OnExit();
				}
				else
				{
					if (isAppearanceAct)
					{
						;
					}
					else
					{
						Pause();
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the background speed and mask to the phase UI's current values, passing 1 as the
	/// transition value against 5 at stage start.
	/// </summary>
	void OnComboChange()
	{
		stageManager.SetBackgroundSpeed(phaseResultUI.CurrentMapScrolSpeed, 1);
		stageManager.SetBackgroundMask(phaseResultUI.CurrentMapAlpha);
	}
	
	/// <summary>
	/// Skipped without PopupManager or while loading. A running countdown restarts from 3. Going to
	/// the background otherwise opens the pause popup, except during the appearance act or with the
	/// result showing. Any other call, such as a return to the foreground, loads AttendanceScene
	/// when DateTimeCheck is true.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (PopupManager.Instance == null)
		{
			return;
		}

		if (CameraManager.Instance.loading.activeSelf)
		{
			return;
		}
		if (isPause)
		{
			pauseCountDown = 3;
		}
		else if (pauseStatus && !isAppearanceAct && !resultUI.gameObject.activeSelf)
		{
			Pause();
		}
		else if (mDatamanager.GetAccountData.DateTimeCheck())
		{
			Application.LoadLevel("AttendanceScene");
		}
	}
	
	/// <summary>
	/// Stops the result BGM and plays the button sound. Only OPEN_PACKAGEPOPUP and
	/// OPEN_UPGRADEPOPUP leave for the main menu, with that step saved.
	/// </summary>
	public void ClickedAction(GlobalData.MAINMENU_STEP step)
	{
		Instance.gameSound.Stop("BGM_Result");
		Instance.gameSound.PlayOneShotAudio("Button_04");

		switch (step)
		{
		case GlobalData.MAINMENU_STEP.OPEN_PACKAGEPOPUP:
			Instance.GotoMainMenu(step);
			break;
		case GlobalData.MAINMENU_STEP.OPEN_UPGRADEPOPUP:
			Instance.GotoMainMenu(step);
			break;
		default:
			break;
		}
	}
}
