/*
 * Runs one play session's units and HUD from a single scene-wide instance. Awake publishes
 * Instance and OnDestroy clears it. Init then fills the life, chain, coin and score displays from
 * DataManager's in-game data. It holds the main and sub characters, the preview characters and
 * weapon parts, and the lists of enemies, big enemies, projectiles and items, and it forwards
 * state changes to them and to the UI. TagCharacter swaps the main and sub characters, carrying
 * buffs across via GetItemBuffIndex and then ApplyBuff, along with the shield and the extra
 * weapon. Release tears everything down and nulls the collections, and the Add methods recreate
 * them lazily on next use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitControlManager : MonoBehaviour
{
	public delegate void OnGameOverHandler();
	/// <summary>
	/// Invoked, if set, as the first step of GameOver, before characters stop attacking and
	/// projectiles are removed.
	/// </summary>
	public OnGameOverHandler onCharacterDie;
	public delegate void OnBossPhaseChangeHandler();
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before the first Awake and after
	/// this object is destroyed; a second instance's Awake replaces the first.
	/// </summary>
	private static UnitControlManager instance;
	public static UnitControlManager Instance { get{ return instance; } }
	
	/// <summary>
	/// Indexed by ShowCutScene; CutInterfaceInit hides every non-null entry.
	/// </summary>
	public GameObject[] cutInterface = null;
	public GameObject[] pilotFaceGlasses = null;
	public GameObject pilotFaceBlackGlasses = null;
	public Animator appearanceFace;
	public GameObject hitBackFace = null;
	/// <summary>
	/// One face per pilot, addressed by pilot face index; CharacterFaceUIInit hides all of them so
	/// that callers can then enable exactly one.
	/// </summary>
	public GameObject[] pilotFace = null;
	public GameObject gameBoard = null;
	public LifeUI lifeUI;
	public ChainUI chainUI;
	public BossUI bossUI;
	public NumUI coinNumUI;
	public NumUI scoreNumUI;
	public CharacterChange charChangeUI;
	public GameObject shopUI;
	public BoxCollider2D shopBtnCollider;
	public GameObject hitEffectImg;
	public tk2dSlicedSprite pilotPopup;
	public tk2dTextMesh pilotText;
	public tk2dCamera gameCamera;
	public Animator cameraAnimator = null;
	
	#region private member variable
	
	/// <summary>
	/// The three characters are distinct roles: the preview is chosen from characterList by
	/// SetPreViewCharacter, and TagCharacter swaps the main and sub characters.
	/// </summary>
	private Character preViewCharacter = null;
	private Character mainCharacter = null;
	private Character subCharacter = null;
	
	/// <summary>
	/// Every registered character, newest first, since AddToCharacterList inserts at the front; it
	/// is searched by FindCharacter and released by DestroyAll and Release.
	/// </summary>
	private LinkedList<Character> characterList = new LinkedList<Character>();
	
	/// <summary>
	/// The extra weapon that follows the main character; TagCharacter detaches it and reattaches it
	/// to the incoming character's slot, and UpgradeCharacter changes its level.
	/// </summary>
	private WeaponParts addWeapon = null;
	private WeaponParts preViewEquipLeftAddWeapon = null;
	private WeaponParts preViewEquipRightAddWeapon = null;
	private WeaponParts preViewPopupAddWeapon = null;
	
	private LinkedList<WeaponParts> addWeaponList = new LinkedList<WeaponParts>();
	#endregion
	
	/// <summary>
	/// Reset to -1 by Release.
	/// </summary>
	private int createEnemyIndex = -1;
	
	#region LinkedList
	private LinkedList<Enemy> enemyList = new LinkedList<Enemy>();
	private LinkedList<BigEnemy> bigEnemyList = new LinkedList<BigEnemy>();
	private Boss currentBoss = null;
	private LinkedList<Projectile> projectList = new LinkedList<Projectile>();
	private LinkedList<Item> itemList = new LinkedList<Item>();
	
	#endregion
	
	/// <summary>
	/// Skill rows keyed by their Index; AddSkillToDic keeps the first row for a given key and
	/// rejects later ones.
	/// </summary>
	private Dictionary<int, DataTable.ST_SKILL> skillDic = new Dictionary<int, DataTable.ST_SKILL>();
	/// <summary>
	/// Per-skill time values written by SetSkillTimer; ApplyBuff passes them on for FULL_POWER and
	/// WIDE_LASER, and a missing key reads as 0.
	/// </summary>
	private Dictionary<int, float> skillTimer = new Dictionary<int, float>();

	/// <summary>
	/// When false, TagCharacter does nothing; Init sets it back to true.
	/// </summary>
	private bool tagAble = true;
	
	public int CreateEnemyIndex {
		get {
			return createEnemyIndex;
		}
		set {
			createEnemyIndex = value;
		}
	}
	
	public LinkedList<Enemy> EnemyList {
		get {
			return enemyList;
		}
	}

	public LinkedList<BigEnemy> BigEnemyList {
		get {
			return bigEnemyList;
		}		
	}

	public Boss CurrentBoss {
		get {
			return currentBoss;
		}
		set {
			currentBoss = value;
		}
	}

	public LinkedList<Projectile> ProjectileList {
		get {
			return projectList;
		}
	}

	public LinkedList<Item> ItemList {
		get {
			return itemList;
		}
	}

	public Dictionary<int, DataTable.ST_SKILL> SkillDic {
		get {
			return skillDic;
		}		
	}

	public Dictionary<int, float> SkillTimer {
		get {
			return skillTimer;
		}		
	}

	public bool TagAble {
		get {
			return tagAble;
		}
		set {
			tagAble = value;
		}
	}
	
	/// <summary>
	/// Written by ShowAppearanceFace and ChangePilotFace and read by
	/// CurrentCharacterFaceUIMissionFail, so it always names the last face chosen through those two
	/// methods.
	/// </summary>
	private int pilotFaceIndex = 0;
	public int CurrentPilotFaceIndex { 
		get { return pilotFaceIndex; }
	}


	#region Reactor Sale

	/// <summary>
	/// Skill-table indices that GetItemBuffIndex reports and ApplyBuff matches; ApplyBuff fetches
	/// the upgrade and full-level-up skills by the literal numbers 46, 47, 48 and 43, the same
	/// numbers as the defaults here.
	/// </summary>
	[System.Serializable]
	public class PlayerUnitSkillInfo
	{
		#region member variable
	    public int wideLaserIndex = 6;
	    public int atkUpIndex = 7;
	    public int magneticIndex = 8;
	    public int maxPowerIndex = 32;
	    public int upgradeLv2Index = 46;
	    public int upgradeLv3Index = 47;
	    public int upgradeLv4Index = 48;
		
	    public int buyFullLevelUpIndex = 43;
	    public int buyShieldIndex = 44;
	    public int buyScoreBonusIndex = 45;
		#endregion
	}

	public PlayerUnitSkillInfo skillinfo = new PlayerUnitSkillInfo();
	
	/// <summary>
	/// Holds the chain step and cooldown UI; each chain method below reads CurrentChainStep back
	/// into chainUI right after changing it, so the display never lags.
	/// </summary>
	private ChainSystem ChainSystemObj = new ChainSystem();
	/// <summary>
	/// Filled by AddToBossDropItem and drained in FIFO order by MakeBossDropItem.
	/// </summary>
	private Queue<Item> bossDropItemList = new Queue<Item>();

	//---Score 계수-------------
	private float scoreRate = 1f;
	/// <summary>
	/// SetScore multiplies by the main character's ScoreRate, not by this value.
	/// </summary>
	public float ScoreRate {
		get {
			return scoreRate;
		}
		set {
			scoreRate = value;
		}
	}
	//--------------------
	
	private bool AppearanceFaceHidebyBossPhase = false;
	/// <summary>
	/// True after ShowCurrentFace(false) and false again after ShowCurrentFace(true).
	/// </summary>
	public bool AppearanceFaceHideByBossPhase { get{ return AppearanceFaceHidebyBossPhase; } }

	private bool bFactMissionFailAni = false;
	public bool bPilotFactMissionFailAni
	{
		get { return bFactMissionFailAni; }
		set { bFactMissionFailAni = value; }
	}
	#endregion	
	
	public Character PreViewCharacter {
		get {
			return preViewCharacter;
		}
		set {
			preViewCharacter = value;
		}
	}
	public Character MainCharacter {
		get {
			return mainCharacter;
		}
		set {
			mainCharacter = value;
		}
	}
	public Character SubCharacter {
		get {
			return subCharacter;
		}
		set {
			subCharacter = value;
		}
	}
	public WeaponParts AddWeapon {
		get {
			return addWeapon;
		}
		set {
			addWeapon = value;
		}
	}
	public WeaponParts PreViewEquipLeftAddWeapon {
		get {
			return preViewEquipLeftAddWeapon;
		}
		set {
			preViewEquipLeftAddWeapon = value;
		}
	}
	public WeaponParts PreViewEquipRightAddWeapon {
		get {
			return preViewEquipRightAddWeapon;
		}
		set {
			preViewEquipRightAddWeapon = value;
		}
	}
	public WeaponParts PreViewPopupAddWeapon {
		get {
			return preViewPopupAddWeapon;
		}
		set {
			preViewPopupAddWeapon = value;
		}
	}

	/// <summary>
	/// Publishes the singleton before any Start, so other components can reach it from their own
	/// Start.
	/// </summary>
	void Awake()
	{
		instance = this;
	}
	
	void LateUpdate()
	{
	}

	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
	/// Hides cut-ins and faces first, then sets the life gauge to full and shows the coin and score
	/// already stored in the in-game data, so values carried into the stage stay visible.
	/// </summary>
	public void Init()
	{
		CutInterfaceInit ();
		charChangeUI.Init ();
		lifeUI.Init(DataManager.Instance.GetInGameData.MaxLife());
		lifeUI.SetGauge (DataManager.Instance.GetInGameData.MaxLife() );
		chainUI.Init ();
		ChainSystemObj.Init ();
		coinNumUI.SetValue(DataManager.Instance.GetInGameData.gainJewel);
		scoreNumUI.SetValue(DataManager.Instance.GetInGameData.gainScore);
		if(bossUI != null)
		{
			bossUI.gameObject.SetActive(false);
		}
		
		tagAble = true;
	}

	/// <summary>
	/// Re-syncs the chain display when showing, since the chain state may have changed while
	/// hidden; charChangeUI is re-initialised on both show and hide.
	/// </summary>
	public void ShowUI(bool show)
	{
		lifeUI.gameObject.SetActive(show);
		chainUI.gameObject.SetActive(show);
		if(show)
		{
			ChainSystemInit();
		}		
		gameBoard.SetActive(show);
		charChangeUI.gameObject.SetActive(show);
		charChangeUI.Init();
		shopUI.SetActive(show);
	}

	/// <summary>
	/// Does nothing when no collider is assigned.
	/// </summary>
	public void ShopUIBtnEnable(bool bEnable)
	{
		if( shopBtnCollider == null )
		{
			return;
		}

		shopBtnCollider.enabled = bEnable;
	}
	
	private void ChainSystemInit()
	{
		chainUI.SetChainStep(ChainSystemObj.CurrentChainStep);
	}
	
	/// <summary>
	/// Null-tolerant: a missing array, a missing entry or a missing face or hit image is skipped.
	/// </summary>
	private void CutInterfaceInit()
	{
		if(cutInterface != null)
		{
			for(int i = 0; i < cutInterface.Length; i++)
			{
				if(cutInterface[i] == null)
				{
					continue;
				}
				cutInterface[i].SetActive(false);
			}
		}
		
		if(appearanceFace != null)
		{
			appearanceFace.gameObject.SetActive(false);
		}
		
		if(hitEffectImg != null)
		{
			hitEffectImg.SetActive(false);
		}
	}
	
	/// <summary>
	/// A null array or negative index leaves everything unchanged; showing also fires the
	/// Animator's "Play" trigger when one exists, while hiding only deactivates the object.
	/// </summary>
	public float ShowCutScene(int index, bool show = true)
	{
		float clipTime = 0f;
		
		if(cutInterface == null || index < 0) return clipTime;
		if(cutInterface[index] == null) return clipTime;
		
		cutInterface[index].SetActive(show);
		
		Animator cutAni = cutInterface[index].GetComponent<Animator>();
		if(cutAni != null)
		{
			if(show)
			{
				cutAni.SetTrigger("Play"); // 컷<->meta 의 cut 클립네임 비교후 사용
			}
		}
		return clipTime;
	}

	/// <summary>
	/// Hides every face; callers enable the one they want afterwards, which is how only a single
	/// face stays visible.
	/// </summary>
	private void CharacterFaceUIInit()
	{
		if(pilotFace == null)
		{
			return;
		}
		
		for(int i = 0; i < pilotFace.Length; i++)
		{
			pilotFace[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Deactivates every glass and the black glass, ready for ShowPilotFaceGlass to turn individual
	/// ones back on.
	/// </summary>
	public void PilotFaceGlassInit()
	{
		for(int i = 0; i < pilotFaceGlasses.Length; i++)
		{
			pilotFaceGlasses[i].SetActive(false);
		}
		
		if(pilotFaceBlackGlasses != null)
		{
			pilotFaceBlackGlasses.SetActive(false);
		}
	}

	/// <summary>
	/// An index past the end or a null entry is ignored.
	/// </summary>
	public void ShowPilotFaceGlass(int index)
	{
		if(pilotFaceGlasses == null)
		{
			return;
		}
		
		if(index >= pilotFaceGlasses.Length)
		{
			return;
		}
		
		if(pilotFaceGlasses[index] == null)
		{
			return;
		}
		
		pilotFaceGlasses[index].SetActive(true);
	}

	public void ShowAllPilotFaceGlass()
	{
		if(pilotFaceGlasses == null)
		{
			return;
		}
		
		for(int i = 0; i < pilotFaceGlasses.Length; i++)
		{
			pilotFaceGlasses[i].SetActive(true);
		}
	}

	/// <summary>
	/// hitBackFace is switched first, even when the face lookup below bails out; the animation
	/// changes only on a face that is already active, and Stop before Play makes "Hit" restart from
	/// its first frame on repeated hits.
	/// </summary>
	public void CurrentCharacterFaceUIHit(int index, bool hit)
	{
		if(hitBackFace != null)
		{
			hitBackFace.SetActive(hit);
		}

		if(pilotFace == null)
		{
			return;
		}
		
		if(index >= pilotFace.Length)
		{
			return;
		}
		
		if(pilotFace[index] == null)
		{
			return;
		}
		
		if(!pilotFace[index].activeSelf)
		{
			return;
		}
		
		var aniTimeline = pilotFace[index].GetComponentInChildren<tk2dSpriteAnimator>();
		if(aniTimeline == null)
		{
			return;
		}
		
		if(hit)
		{
			aniTimeline.Stop();
			aniTimeline.Play("Hit");
		}
		else
		{
			aniTimeline.Stop();
			aniTimeline.Play("Idle");
		}
	}

	public void CharacterFaceUIHitBackShow(bool show)
	{
		if(hitBackFace == null)
			return;

		hitBackFace.SetActive(show);
	}
	
	/// <summary>
	/// Same clip switching as CurrentCharacterFaceUIHit, but on the face chosen last through
	/// pilotFaceIndex and without touching hitBackFace.
	/// </summary>
	public void CurrentCharacterFaceUIMissionFail(bool show)
	{
		if(pilotFace == null)
		{
			return;
		}
		
		if(pilotFaceIndex >= pilotFace.Length)
		{
			return;
		}
		
		if(pilotFace[pilotFaceIndex] == null)
		{
			return;
		}
		
		if(!pilotFace[pilotFaceIndex].activeSelf)
		{
			return;
		}
		
		var aniTimeline = pilotFace[pilotFaceIndex].GetComponentInChildren<tk2dSpriteAnimator>();
		if(aniTimeline == null)
		{
			return;
		}
		
		if(show)
		{
			aniTimeline.Stop();
			aniTimeline.Play("Hit");
		}
		else
		{
			aniTimeline.Stop();
			aniTimeline.Play("Idle");
		}
	}
	
	/// <summary>
	/// The appearance frame is toggled before the range check, so an index past the end still shows
	/// or hides the frame; a valid index also becomes pilotFaceIndex, and the popup opens even when
	/// show is false.
	/// </summary>
	public void ShowAppearanceFace(int index, bool show)
	{
		if(appearanceFace == null || index < 0)
		{
			return;
		}
		
		appearanceFace.gameObject.SetActive(show);
		
		if(pilotFace == null || index >= pilotFace.Length)
		{
			return;
		}
		
		pilotFaceIndex = index;
		CharacterFaceUIInit();
		
		appearanceFace.SetTrigger("PlayFace");
		pilotFace[index].SetActive(show);
		
		if(show)
		{
			Animator pilotFaceAni = pilotFace[index].GetComponent<Animator>();
			if(pilotFaceAni != null)
			{
				pilotFaceAni.SetTrigger("Appear");
			}
		}

		pilotPopup.gameObject.SetActive(true);
		// Builds the string key from index + 1: index 0 gives "ST_CHARACTERS_LAUNCH_MENT_000001",
		// and index 9 gives "...0000010" because the prefix has a fixed length.
		string pilotPopupStr = "ST_CHARACTERS_LAUNCH_MENT_00000" + System.Convert.ToString(index+1);
		DataManager.Instance.GetInGameData.SetTextPopup(pilotPopup, pilotText, DataManager.Instance.GetString(pilotPopupStr, 0));
	}

	
	/// <summary>
	/// Forces the frame visible, clears the hit overlays, then shows the pilot's face with the
	/// "ClearMission" trigger and the matching clear line, keyed the same way as the launch line.
	/// </summary>
	public void ClearMissionPilotFace(int index)
	{
		if(appearanceFace == null || index < 0)
		{
			return;
		}
		
		appearanceFace.gameObject.SetActive(true);

		if(hitBackFace != null)
		{
			hitBackFace.SetActive(false);
		}

		ShowHitEffectImg(false);

		if(pilotFace == null || index >= pilotFace.Length)
		{
			return;
		}
		
		CharacterFaceUIInit();
		pilotFace[index].SetActive(true);
		
		appearanceFace.SetTrigger("ClearMission");
		
		pilotPopup.gameObject.SetActive(true);
		string pilotPopupStr = "ST_CHARACTERS_CLEAR_MENT_00000" + System.Convert.ToString(index+1);
		DataManager.Instance.GetInGameData.SetTextPopup(pilotPopup, pilotText, DataManager.Instance.GetString(pilotPopupStr, 0));
	}
	
	/// <summary>
	/// Records a hide as a boss-phase hide so that others can check AppearanceFaceHideByBossPhase.
	/// </summary>
	public void ShowCurrentFace(bool show)
	{
		if(appearanceFace == null)
		{
			return;
		}
		
		appearanceFace.gameObject.SetActive(show);
		AppearanceFaceHidebyBossPhase = !show;
	}

	/// <summary>
	/// Switches the visible face without any animation trigger or popup; TagCharacter calls it with
	/// cutInIndex - 1, so cut-in 1 maps to face 0.
	/// </summary>
	public void ChangePilotFace(int index)
	{
		if(pilotFace == null || index >= pilotFace.Length)
		{
			return;
		}

		CharacterFaceUIInit();
		pilotFace[index].SetActive(true);

		pilotFaceIndex = index;
	}

	/// <summary>
	/// A request to show while already active returns early; hiding is always applied.
	/// </summary>
	public void ShowHitEffectImg(bool show)
	{
		if(hitEffectImg == null)
		{
			return;
		}

		if(show && hitEffectImg.activeSelf)
		{
			return;
		}
		hitEffectImg.SetActive(show);
	}
	
	/// <summary>
	/// Only the main character and the extra weapon are affected, and the weapon only when a main
	/// character exists; the sub character is left as it is.
	/// </summary>
	public void SetShowAllCharacter(bool show)
	{
		if(mainCharacter != null)
		{
			mainCharacter.Show(show);
			if(addWeapon != null)
			{
				addWeapon.Show(show);
			}
		}
	}
	
	public void SetAttackAllCharacter(bool attack)
	{
		if(mainCharacter != null)
		{
			mainCharacter.SetAttack(attack);
		}
		
		if(subCharacter != null)
		{
			subCharacter.SetAttack(attack);
		}
	}

	/// <summary>
	/// Inserts at the front, so FindCharacter returns the most recently added character when
	/// indices repeat.
	/// </summary>
	public void AddToCharacterList(Character character)
	{
		if(character == null)
		{
			return;
		}
		
		if(characterList == null)
		{
			characterList = new LinkedList<Character>();
		}
		characterList.AddFirst(character);
	}
	
	/// <summary>
	/// Linear scan from the front that skips null entries; returns null when nothing matches.
	/// </summary>
	public Character FindCharacter(int index)
	{
		if(characterList == null)
		{
			return null;
		}
		
		foreach(Character c in characterList)
		{
			if(c == null)
			{
				continue;
			}
			if(c.CharacterInfo.Index == index)
			{
				return c;
			}
		}
		return null;
	}
	
	/// <summary>
	/// preViewCharacter is overwritten even when the lookup fails, leaving it null; the extra
	/// weapon is hidden so it doesn't show with the preview.
	/// </summary>
	public void SetPreViewCharacter(int index)
	{
		preViewCharacter = FindCharacter(index);
		
		if(preViewCharacter == null)
		{
			return;
		}
		preViewCharacter.Show(true);
		if(preViewCharacter.MainWeapon != null)
		{
			preViewCharacter.MainWeapon.Equiped = true;
		}
		if(addWeapon != null)
		{
			addWeapon.Show(false);
		}
	}
	
	/// <summary>
	/// Levels above the table's MaxLevel are ignored.
	/// </summary>
	public void PreViewCharacterUpgrade(int level)
	{
		if(level > DataManager.Instance.GetConstantValue().MaxLevel)
		{
			return;
		}
		
		if(preViewCharacter == null)
		{
			return;
		}
		preViewCharacter.Upgrade(level, true);
	}
	
	public void AddToWeaponPartsList(WeaponParts addWeapon)
	{
		if(addWeapon == null)
		{
			return;
		}
		
		if(addWeaponList == null)
		{
			addWeaponList = new LinkedList<WeaponParts>();
		}
		
		addWeaponList.AddFirst(addWeapon);
	}	
	
	/// <summary>
	/// The part is created only on the first call; later calls reuse it and ignore index. The same
	/// holds for the right and popup variants below.
	/// </summary>
	public void SetPreViewEquipLeftWeaponParts(int index)
	{
		if(preViewEquipLeftAddWeapon == null)
		{
			preViewEquipLeftAddWeapon = UnitManager.Instance.CreatePreWeaponPartsList(index);
		}
		
		preViewEquipLeftAddWeapon.gameObject.SetActive(true);
		preViewEquipLeftAddWeapon.SetAttack(true);
	}
	
	public void PreViewEquipLeftAddWeaponUpgrade(int level)
	{
		if(preViewEquipLeftAddWeapon == null)
		{
			return;
		}
		
		preViewEquipLeftAddWeapon.Upgrade(level);
	}
	
	public void SetPreViewEquipRightWeaponParts(int index)
	{
		if(preViewEquipRightAddWeapon == null)
		{
			preViewEquipRightAddWeapon = UnitManager.Instance.CreatePreWeaponPartsList(index);
		}
		
		preViewEquipRightAddWeapon.gameObject.SetActive(true);
		preViewEquipRightAddWeapon.SetAttack(true);
	}
	
	public void PreViewEquipRightAddWeaponUpgrade(int level)
	{
		if(preViewEquipRightAddWeapon == null)
		{
			return;
		}
		
		preViewEquipRightAddWeapon.Upgrade(level);
	}
	
	public void SetPreViewPopupWeaponParts(int index)
	{
		if(preViewPopupAddWeapon == null)
		{
			preViewPopupAddWeapon = UnitManager.Instance.CreatePreWeaponPartsList(index);
		}
		
		preViewPopupAddWeapon.gameObject.SetActive(true);
		preViewPopupAddWeapon.SetAttack(true);
	}
	
	public void PreViewPopupAddWeaponUpgrade(int level)
	{
		if(preViewPopupAddWeapon == null)
		{
			return;
		}
		
		preViewPopupAddWeapon.Upgrade(level);
	}
	
	public void AddToEnemyList(Enemy enemy)
	{
		if(enemy == null)
		{
			return;
		}
		
		if(enemyList == null)
		{
			enemyList = new LinkedList<Enemy>();
		}
		enemyList.AddFirst(enemy);
	}
	
	/// <summary>
	/// Forces each enemy to die but leaves them in enemyList.
	/// </summary>
	public void DestroyEnemy()
	{
		if(enemyList == null)
		{
			return;
		}
		
		if(enemyList.Count <= 0) return;
		
		foreach(Enemy e in enemyList)
		{
			if(e == null) continue;
			
			e.ForceDieByTimeLimit();
		}
	}
	
	public void AddToBigEnemyList(BigEnemy enemy)
	{
		if(enemy == null)
		{
			return;
		}
		
		if(bigEnemyList == null)
		{
			bigEnemyList = new LinkedList<BigEnemy>();
		}
		bigEnemyList.AddFirst(enemy);
	}

	public void DestroyBoss() 
	{
		if(currentBoss != null)
		{
			currentBoss.ForceDieByTimeLimit();
		}
	}
	
	/// <summary>
	/// Unlike the other Add methods, duplicates are rejected, at the cost of a linear Contains
	/// scan.
	/// </summary>
	public void AddToProjectileList(Projectile projectile)
	{
		if(projectile == null)
		{
			return;
		}
		
		if(projectList == null)
		{
			projectList = new LinkedList<Projectile>();
		}
		
		if(!projectList.Contains(projectile))
		{
			projectList.AddFirst(projectile);
		}
	}
	
	public void ClearProjectileList()
	{
		projectList.Clear();
	}
	
	public void AddToItemList(Item item)
	{
		if(item == null)
		{
			return;
		}
		
		if(itemList ==  null)
		{
			itemList = new LinkedList<Item>();
		}
		
		itemList.AddFirst(item);
	}
	
	/// <summary>
	/// For each bought skill index, the row is fetched, initialised on the main character and fired
	/// at once; indices with no row are skipped.
	/// </summary>
	public void ActBuyItemListBuff()
	{
		if(DataManager.Instance.GetInGameData.buyItemList == null)
		{
			return;
		}
		if(DataManager.Instance.GetInGameData.buyItemList.Count <= 0)
		{
			return;
		}
		if(MainCharacter == null)
		{
			return;
		}
		
		for(int i = 0; i < DataManager.Instance.GetInGameData.buyItemList.Count; i++)
		{
			DataTable.ST_SKILL skill = DataManager.Instance.GetSkillTable(DataManager.Instance.GetInGameData.buyItemList[i]);
			
			if(skill == null)
			{
				continue;
			}
			
			MainCharacter.InitSkill(skill);
			MainCharacter.UseSkillImmediate(skill);
		}
	}
	
	/// <summary>
	/// Strips transferable buffs from the outgoing main character and returns their skill indices
	/// for ApplyBuff. A full level-up excludes the individual Lv2 to Lv4 upgrades. For example,
	/// ATK_UP plus UPGRADE_LV3 gives [7, 47].
	/// </summary>
	private List<int> GetItemBuffIndex()
	{
		if(MainCharacter == null)
		{
			return null;
		}
		
		List<int> getBuffIndex = new List<int>();
		
		if(MainCharacter.BuffType.Contains(eSKILL.WIDE_LASER))
		{
			MainCharacter.ReleaseSkill(eSKILL.WIDE_LASER);
			getBuffIndex.Add(skillinfo.wideLaserIndex);
		}
		
		if(MainCharacter.BuffType.Contains(eSKILL.ATK_UP))
		{
			MainCharacter.ReleaseSkill(eSKILL.ATK_UP);
			getBuffIndex.Add(skillinfo.atkUpIndex);
		}
		
		if(MainCharacter.BuffType.Contains(eSKILL.FULL_POWER))
		{
			MainCharacter.ReleaseSkill(eSKILL.FULL_POWER);
			getBuffIndex.Add(skillinfo.maxPowerIndex);
		}
		
		if(MainCharacter.BuffType.Contains(eSKILL.BUY_SCOREBONUS))
		{
			MainCharacter.RemoveBuff(eSKILL.BUY_SCOREBONUS);
			MainCharacter.EndSkill(eSKILL.BUY_SCOREBONUS);
			getBuffIndex.Add(skillinfo.buyScoreBonusIndex);
		}
		
		if(MainCharacter.BuffType.Contains(eSKILL.BUY_FULL_LEVELUP))
		{
			MainCharacter.RemoveBuff(eSKILL.BUY_FULL_LEVELUP);
			MainCharacter.EndSkill(eSKILL.BUY_FULL_LEVELUP);
			getBuffIndex.Add(skillinfo.buyFullLevelUpIndex);
		}
		else 
		{
			if(MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV2))
			{
				MainCharacter.RemoveBuff(eSKILL.UPGRADE_LV2);
				MainCharacter.EndSkill(eSKILL.UPGRADE_LV2);
				getBuffIndex.Add(skillinfo.upgradeLv2Index);
			}
			if(MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV3))
			{
				MainCharacter.RemoveBuff(eSKILL.UPGRADE_LV3);
				MainCharacter.EndSkill(eSKILL.UPGRADE_LV3);
				getBuffIndex.Add(skillinfo.upgradeLv3Index);
			}
			if(MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV4))
			{
				MainCharacter.RemoveBuff(eSKILL.UPGRADE_LV4);
				MainCharacter.EndSkill(eSKILL.UPGRADE_LV4);
				getBuffIndex.Add(skillinfo.upgradeLv4Index);
			}
		}

		// Skills are removed only when at least one buff was collected.
		if(getBuffIndex.Count > 0)
		{
			MainCharacter.RemoveSkill();
		}
		
		return getBuffIndex;
	}
	
	/// <summary>
	/// Replays the collected buffs on the new main character. If it is inactive, they are dropped.
	/// Indices that match no branch go through UseSkill(int); for [7, 47] that means UseSkill(7),
	/// then UPGRADE_LV3 with skill 47. FULL_POWER and WIDE_LASER also receive their stored timer.
	/// </summary>
	private void ApplyBuff(List<int> itemBuffSkillIndex)
	{
		if(MainCharacter == null || !MainCharacter.gameObject.activeSelf)
		{
			return;
		}
		
		if(itemBuffSkillIndex.Count > 0)
		{
			for(int i = 0; i < itemBuffSkillIndex.Count; i++)
			{
				if(itemBuffSkillIndex[i] == skillinfo.upgradeLv2Index)
				{
					MainCharacter.UseSkill( eSKILL.UPGRADE_LV2, new object[] { UnitControlManager.Instance.GetSkill(46), false });
				}
				else if(itemBuffSkillIndex[i] == skillinfo.upgradeLv3Index)
				{
					MainCharacter.UseSkill( eSKILL.UPGRADE_LV3, new object[] { UnitControlManager.Instance.GetSkill(47), false });
				}
				else if(itemBuffSkillIndex[i] == skillinfo.upgradeLv4Index)
				{
					MainCharacter.UseSkill( eSKILL.UPGRADE_LV4, new object[] { UnitControlManager.Instance.GetSkill(48), false });
				}
				else if(itemBuffSkillIndex[i] == skillinfo.maxPowerIndex)
				{
					MainCharacter.UseSkill( eSKILL.FULL_POWER, new object[] { UnitControlManager.Instance.GetSkill(itemBuffSkillIndex[i]), false, GetSkillTimer(itemBuffSkillIndex[i]) });
				}
				else if(itemBuffSkillIndex[i] == skillinfo.wideLaserIndex)
				{
					MainCharacter.UseSkill( eSKILL.WIDE_LASER, new object[] { UnitControlManager.Instance.GetSkill(itemBuffSkillIndex[i]), GetSkillTimer(itemBuffSkillIndex[i]) });
				}
				else if(itemBuffSkillIndex[i] == 43)
				{
					MainCharacter.UseSkill( eSKILL.BUY_FULL_LEVELUP, new object[] { UnitControlManager.Instance.GetSkill( 43 ), false });
				}
				else
				{
					MainCharacter.UseSkill( itemBuffSkillIndex[i] );
				}
			}
		}
	}
	
	/// <summary>
	/// Swaps the main and sub characters in place: collect buffs, hide both, swap roles and
	/// transform, reapply the buffs, carry the shield over, play the effects, switch the face,
	/// enable the colliders, sync the upgrade parts, then reattach the extra weapon.
	/// </summary>
	public void TagCharacter()
	{
		if(mainCharacter == null || subCharacter == null || !tagAble)
		{
			return;
		}
		
		// Must run before the swap because it reads and strips the outgoing character.
		List<int> itemBuff = GetItemBuffIndex();
		
		Character preCharacter = mainCharacter;
		
		// Captured so that the incoming character appears exactly where the outgoing one was.
		Vector3 changePosition = mainCharacter.transform.position;
		Vector3 changeScale = mainCharacter.transform.localScale;
		
		// add Shield
		int protectedDamage = mainCharacter.ProtectedDamage;
		// UI CHANGE
		if(StageManager.Instance.tagText != null)
		{
			StageManager.Instance.tagText.SetTrigger("Start");
		}
		// The old shield effect is stopped here; if shield damage remains, a new one is started on
		// the incoming character below.
		if(mainCharacter.BuyShieldEffect != null)
		{
			HFEffectManager.Instance.StopEffect(mainCharacter.BuyShieldEffect);
			mainCharacter.BuyShieldEffect = null;
		}

		// Detached so that hiding the outgoing character doesn't take the weapon with it; it is
		// reattached at the end.
		if(addWeapon != null)
		{
			addWeapon.transform.parent = null;
		}
		
		mainCharacter.SetAttack(false);
		mainCharacter.ShowSelf(false);
		subCharacter.SetAttack(false);
		subCharacter.ShowSelf(false);
		
		// Three-step swap through preCharacter; the unit types are then rewritten to match the new
		// roles.
		mainCharacter = subCharacter;
		
		mainCharacter.transform.position = changePosition;
		mainCharacter.transform.localScale = changeScale;
		
		subCharacter = preCharacter;
		
		mainCharacter.unitType = eUnitType.MAINCHARACTER;
		subCharacter.unitType = eUnitType.SUBCHARACTER;
		

		mainCharacter.ShowSelf(true);
		subCharacter.ShowSelf(false);
		
		ApplyBuff(itemBuff);
		
		mainCharacter.SetAttack(true);
		
		// add Shield
		mainCharacter.ProtectedDamage = protectedDamage;
		
		// The shield carries over as the ProtectedDamage value; the BUY_SHIELD buff and its effect
		// are only restored while some of it remains.
		if(mainCharacter.ProtectedDamage > 0)
		{
			mainCharacter.AddBuff(eSKILL.BUY_SHIELD);
			
			Vector3 pos = mainCharacter.transform.position;
			pos.z -= 50.0f;
			mainCharacter.BuyShieldEffect = HFEffectManager.Instance.PlayEffect("Shield", 
				false, 
				UnitControlManager.Instance.MainCharacter.unitObject.transform, // CHAR 교체 시에 ShieldSlot의 레이어가 이팩트까지 바로 적용이 안되서 unitObject.transform 사용.
				pos,
				Vector3.one,
				Vector3.one);
		}
		
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("Change_team", eSoundType.FX);
		
		Vector3 taggingEffectPos = mainCharacter.transform.position;
		taggingEffectPos.z -= 530.0f;
		HFEffectManager.Instance.PlayEffect("TagEffect", true, mainCharacter.unitObject.transform, taggingEffectPos, Vector3.zero, Vector3.one);
		// cutInIndex is 1-based, so subtract one for the face array.
		ChangePilotFace(mainCharacter.cutInIndex-1);
		
		if(mainCharacter.collisionCollider != null)
		{
			mainCharacter.collisionCollider.enabled = true;
		}
		
		if(mainCharacter.itemCollisionCollider != null)
		{
			mainCharacter.itemCollisionCollider.enabled = true;
		}
		
		// Sets the parts to the character's game-info level and calls SetTransform only above
		// level 1.
		if(mainCharacter.UpgradeParts != null)
		{
			mainCharacter.UpgradeParts.Level = mainCharacter.GetGameInfo.level;
			if(mainCharacter.UpgradeParts.Level > 1)
			{
				mainCharacter.UpgradeParts.SetTransform();
			}
		}
		
		if(addWeapon != null)
		{
			if(addWeapon.attatchedToCharacter)
			{
				if(mainCharacter.addWeaponSlot != null)
				{
					addWeapon.transform.parent = mainCharacter.addWeaponSlot;
				}
			}
			
			// Repositioning to the slot is skipped while the weapon's skill is active, or when the
			// pilot has no slot.
			if(addWeapon.skillInfo.actSkill == false && mainCharacter.addWeaponSlot != null)
			{
				addWeapon.transform.position = mainCharacter.addWeaponSlot.position;
			}
		}
	}

	/// <summary>
	/// Rush on: projectiles are cleared, both characters stop attacking, the sub character's unit
	/// object is hidden, active enemies and big enemies stop firing, and the character-change UI
	/// hides. Rush off reverses each step, but cleared projectiles are not restored.
	/// </summary>
	public void SetRushMode( bool rush )
	{
		if(Instance == null)
		{
			return;
		}

		if(MainCharacter == null)
		{
			return;
		}

		MainCharacter.SetRushMode( rush );

		if( rush == true )
		{
			UnitManager.Instance.Remove(eUnitType.PROJECTILE, null, true);
		}
		
		if(mainCharacter != null)
		{
			mainCharacter.SetAttack(!rush);
		}

		if(subCharacter != null)
		{
			subCharacter.SetAttack(!rush);
			subCharacter.unitObject.gameObject.SetActive(!rush);
		}
		
		if(enemyList != null)
		{
			foreach(Enemy e in enemyList)
			{
				if( e == null || e.gameObject.activeSelf == false )
				{
					continue;
				}
				e.SetFire(!rush);
			}
		}

		if(bigEnemyList != null)
		{
			foreach(BigEnemy bigEnemy in bigEnemyList)
			{
				if( bigEnemy == null )
				{
					continue;
				}
				bigEnemy.SetFire(!rush);
			}
		}

		if(rush == false )
		{
			charChangeUI.gameObject.SetActive(true);
		}
		else
		{
			charChangeUI.gameObject.SetActive(false);
		}
	}	
	
	/// <summary>
	/// Ignored while input is held. Only IDLE keeps the current attack animation; every other move
	/// clears IsAttackAni.
	/// </summary>
	public void ChangeMainCharacterMove( eCharacterMoveType move, Vector3 value )
	{
		if(mainCharacter == null)
		{
			return;
		}
		
		if(InputManager.Instance.IsHold == true)
		{
			return;
		}
		
		bool attackAni = false;
		if(move == eCharacterMoveType.IDLE )
		{
			attackAni = mainCharacter.IsAttack;
		}
		
		mainCharacter.ChangeUnitDir( mainCharacter.aiName, ( int)move, value );

		mainCharacter.ChangeCharacterMoveAnim( move );
		mainCharacter.IsAttackAni = attackAni;
	}

	/// <summary>
	/// Fires only when the stage is running, the main character is attacking and not in rush or
	/// stun, the tag time exceeds 0.5, the chain step is at least 1 and the cooldown is 0; the
	/// cooldown coroutine then runs on this component.
	/// </summary>
	public void UseMainCharacterMainSkill()
	{
		if(GameSceneManager.Instance != null &&
			GameSceneManager.Instance.StageEnd)
		{
			return;
		}

		if(MainCharacter == null)
		{
			return;
		}
		
		if(MainCharacter.IsAttack == false)
		{
			return;
		}
		
		if(MainCharacter.CheckUnitState(eUnitState.RUSH) ||
            MainCharacter.CheckUnitState(eUnitState.STUN))
		{
			return;
		}
		
		if(charChangeUI.TagTime <= 0.5f)
		{
			return;
		}
		
		if(ChainSystemObj.CurrentChainStep <= 0)
		{
			return;
		}
		
		if(ChainSystemObj.ChainUIObj.CoolTime > 0) // 사용할수 없음.
		{
			return;
		}
		
		MainCharacter.UseMainSkill();
		StartCoroutine(ChainSystemObj.ChainUIObj.CoolCount());
	}

	/// <summary>
	/// Forwards pause to the chain cooldown counter.
	/// </summary>
	public void SetSkillCoolTimePuse(bool pause)
	{
		if(ChainSystemObj == null || ChainSystemObj.ChainUIObj == null)
		{
			return;
		}
		
		ChainSystemObj.ChainUIObj.PauseCoolCount = pause;
	}

	/// <summary>
	/// act false clears projectiles, holds input and stops active enemies firing; big enemies and
	/// the boss are not touched.
	/// </summary>
	public void SetAllUnitAction(bool act)
	{
		if(!act)
		{
			UnitManager.Instance.Remove(eUnitType.PROJECTILE, null, true);
		}
		
		InputManager.Instance.IsHold = !act;
		if( enemyList != null && enemyList != null )
		{
			foreach(Enemy e in UnitControlManager.Instance.EnemyList)
			{
				if( e == null || e.gameObject.activeSelf == false )
				{
					continue;
				}
				e.SetFire(act);
			}
		}
	}

	/// <summary>
	/// Returns false and keeps the existing row when the Index is already present.
	/// </summary>
	public bool AddSkillToDic(DataTable.ST_SKILL skill)
	{
		if(skillDic == null)
		{
			skillDic = new Dictionary<int, DataTable.ST_SKILL>();
		}
		
		if(skillDic.ContainsKey(skill.Index))
		{
			return false;
		}
		
		skillDic.Add(skill.Index, skill);	
		return true;
	}
	
	/// <summary>
	/// Returns null for an unknown index or after Release.
	/// </summary>
	public DataTable.ST_SKILL GetSkill(int index)
	{
		if(skillDic == null)
		{
			return null;
		}
		
		if(skillDic.ContainsKey(index))
		{
			return skillDic[index];
		}
		return null;
	}

	// 라이프 회복
	public void RecoverLife( int life )
	{
		if(DataManager.Instance == null)
		{
			return;
		}
		
		if(DataManager.Instance.GetInGameData == null)
		{
			return;
		}

		// Adds, then clamps at maxLife: current 3, max 5 and life 4 give 7, which is stored as 5.
		DataManager.Instance.GetInGameData.currentLife += life;
		
		if(DataManager.Instance.GetInGameData.currentLife >= DataManager.Instance.GetInGameData.maxLife)
		{
			DataManager.Instance.GetInGameData.currentLife = DataManager.Instance.GetInGameData.maxLife;
		}
		
		lifeUI.SetGauge( DataManager.Instance.GetInGameData.currentLife );
	}
	
	/// <summary>
	/// Does nothing without a current boss. Showing parents the boss UI to the boss at its uiSlot x
	/// and y with z -450, and stops the main character attacking. Hiding unparents it and zeroes x
	/// and y. Both paths reset the local rotation and scale.
	/// </summary>
	public void ShowBossUI( bool show, float maxLife )
	{
		if(currentBoss == null)
		{
			return;
		}
		
		bossUI.gameObject.SetActive( show );
		bossUI.Init(maxLife);
		// 보스 ui 위치 보정
		if( show == true )
		{
			GameSceneManager.Instance.gameSound.PlayOneShotAudio("Boss_appear", eSoundType.FX);

			if(mainCharacter != null)
			{
				mainCharacter.SetAttack(false);
				currentBoss.BossAppearAtkStop = true;
			}

			bossUI.transform.parent = currentBoss.transform;
			
			Vector3 pos = bossUI.transform.localPosition;
			if(currentBoss.uiSlot != null)
			{
				pos.x = currentBoss.uiSlot.localPosition.x;
				pos.y = currentBoss.uiSlot.localPosition.y;
				pos.z = -450f;
			}
			bossUI.transform.localPosition = pos;
		}
		else
		{
			bossUI.transform.parent = null;
			
			Vector3 pos = bossUI.transform.localPosition;
			pos.x = 0.0f;
			pos.y = 0.0f;
			bossUI.transform.localPosition = pos;
		}
		
		bossUI.transform.localRotation = Quaternion.identity;
		bossUI.transform.localScale = Vector3.one;		
	}
	
	public void SetBossHP( float currentLife )
	{
		bossUI.SetHP( currentLife );
	}
	
	/// <summary>
	/// Adds to the running gem total and shows the new total.
	/// </summary>
	public void SetCoin( int coin )
	{
		DataManager.Instance.GetInGameData.gainJewel += coin;
		coinNumUI.SetValue(DataManager.Instance.GetInGameData.gainJewel);
	}
	
	/// <summary>
	/// Scaled by the main character's rate and truncated: 100 at 1.5 gives 150, and 3 at 0.5 gives
	/// 1.
	/// </summary>
	public void SetScore( int score )
	{
		if(MainCharacter != null)
		{
			score = (int)(score * MainCharacter.ScoreRate);
		}
		
		DataManager.Instance.GetInGameData.gainScore += score;
		scoreNumUI.SetValue(DataManager.Instance.GetInGameData.gainScore);
		
	}
	
	public void SetBossAttack( bool fire )
	{
		if(currentBoss == null)
		{
			return;
		}
		
		currentBoss.SetAttack( fire );
	}

	/// <summary>
	/// Each chain change is followed by a refresh of chainUI, here and in the two methods below.
	/// </summary>
	public void IncreaseChain(int incerase)
	{
		ChainSystemObj.IncreaseChain(incerase);
		chainUI.SetChainStep(ChainSystemObj.CurrentChainStep);
	}
	
	public void DecreaseChainStep()
	{
		ChainSystemObj.DecreaseChainStep();
		chainUI.SetChainStep(ChainSystemObj.CurrentChainStep);
	}
	
	public void ResetChainGage()
	{
		ChainSystemObj.ResetChainGage();
		chainUI.SetChainStep(ChainSystemObj.CurrentChainStep);
	}
	
	/// <summary>
	/// Notifies listeners before halting the characters and clearing projectiles.
	/// </summary>
	public void GameOver()
	{
		if(onCharacterDie != null)
		{
			onCharacterDie();
		}
		SetAttackAllCharacter(false);
		UnitManager.Instance.Remove(eUnitType.PROJECTILE, null, true);
	}

	/// <summary>
	/// Inserts a new key or overwrites an existing one.
	/// </summary>
	public void SetSkillTimer(int index, float time)
	{
		if(skillTimer == null)
		{
			skillTimer = new Dictionary<int, float>();
		}

		if(skillTimer.ContainsKey(index))
		{
			skillTimer[index] = time;
		}
		else
		{
			skillTimer.Add(index, time);
		}
	}

	public float GetSkillTimer(int index)
	{
		if(skillTimer == null)
		{
			return 0.0f;
		}

		if(skillTimer.ContainsKey(index))
		{
			return skillTimer[index];
		}
		return 0.0f;
	}

	/// <summary>
	/// Releases every registered character, destroys the weapon parts immediately and nulls both
	/// lists; the main, sub, preview and enemy references are left as they are.
	/// </summary>
	public void DestroyAll()
	{
		if(characterList != null)
		{
			foreach(Character c in characterList)
			{
				if(c == null)
				{
					continue;
				}
				
				c.Release();
			}
			characterList.Clear();
			characterList = null;
		}
		
		if(addWeaponList != null)
		{
			foreach(WeaponParts wp in addWeaponList)
			{
				if(wp == null)
				{
					continue;
				}
				GameObject.DestroyImmediate(wp.gameObject);
			}
			addWeaponList.Clear();
			addWeaponList = null;
		}
	}

	/// <summary>
	/// Releases the main and sub characters and clears both references.
	/// </summary>
	public void CharacterRelease()
	{
		if(mainCharacter != null)
		{
			mainCharacter.Release();
			mainCharacter = null;
		}
		
		if(subCharacter != null)
		{
			subCharacter.Release();
			subCharacter = null;
		}
	}

	/// <summary>
	/// Full teardown: characters, weapons, previews, boss, enemies, projectiles, items, skill
	/// tables and drop queue. Each collection is nulled, and the Add methods recreate them on next
	/// use.
	/// </summary>
	public void Release()
	{
		if(characterList != null)
		{
			foreach(Character c in characterList)
			{
				if(c == null)
				{
					continue;
				}
				
				c.Release();
			}
			characterList.Clear();
			characterList = null;
		}

		if(addWeaponList != null)
		{
			foreach(WeaponParts wp in addWeaponList)
			{
				if(wp == null)
				{
					continue;
				}
				wp.Release();
			}
			addWeaponList.Clear();
			addWeaponList = null;
		}

		if(preViewCharacter != null)
		{
			preViewCharacter.Release();
			preViewCharacter = null;
		}
		
		if(mainCharacter != null)
		{
			mainCharacter.Release();
			mainCharacter = null;
		}
		
		if(subCharacter != null)
		{
			subCharacter.Release();
			subCharacter = null;
		}
		
		if(preViewEquipLeftAddWeapon != null)
		{
			preViewEquipLeftAddWeapon.Release();
			preViewEquipLeftAddWeapon = null;
		}

		if(preViewEquipRightAddWeapon != null)
		{
			preViewEquipRightAddWeapon.Release();
			preViewEquipRightAddWeapon = null;
		}

		if(preViewPopupAddWeapon != null)
		{
			preViewPopupAddWeapon.Release();
			preViewPopupAddWeapon = null;
		}
		
		if(currentBoss != null)
		{
			currentBoss.Release();
			currentBoss = null;
		}
		
		if(enemyList != null)
		{
			// Inactive enemies are skipped by Release but still dropped from the list by Clear.
			foreach(Enemy e in UnitControlManager.Instance.EnemyList)
			{
				if( e == null || e.gameObject.activeSelf == false )
				{
					continue;
				}
				e.Release();
			}
			enemyList.Clear();
			enemyList = null;
		}
		
		if(bigEnemyList != null)
		{
			foreach(BigEnemy bigEnemy in bigEnemyList)
			{
				if( bigEnemy == null )
				{
					continue;
				}
				bigEnemy.ReleaseAll();
			}
			bigEnemyList.Clear();
			bigEnemyList = null;
		}

		if(projectList != null)
		{
			foreach(Projectile p in projectList)
			{
				if(p == null)
				{
					continue;
				}
				p.ReleaseAll();
			}
			projectList.Clear();
			projectList = null;
		}
		
		if(itemList != null)
		{
			foreach(Item item in itemList)
			{
				if(item == null)
				{
					continue;
				}
				item.ReleaseAll();
			}
			itemList.Clear();
			itemList = null;
		}

		if(skillDic != null)
		{
			skillDic.Clear();
			skillDic = null;
		}

		if(skillTimer != null)
		{
			skillTimer.Clear();
			skillTimer = null;
		}
		
		if(bossDropItemList != null)
		{
			bossDropItemList.Clear();
		}
		bossDropItemList = null;

		createEnemyIndex = -1;
	}
	
	public void GameBackgroundMove()
	{
	}
	
	/// <summary>
	/// Releases input, refills life to max and respawns both characters with their star values,
	/// which default to 1; the sub character is also put back into its follow movement.
	/// </summary>
	public void Respawn( int mainStar = 1, int subStar = 1 )
	{
		InputManager.Instance.IsHold = false;
		lifeUI.Init(DataManager.Instance.GetInGameData.MaxLife());
		lifeUI.SetGauge(DataManager.Instance.GetInGameData.MaxLife());
		if(mainCharacter != null)
		{
			mainCharacter.Respawn( mainStar );
			mainCharacter.SetAttack(true);
		}

		if(subCharacter != null)
		{
			subCharacter.Respawn( subStar );
			subCharacter.SetAttack(true);
			subCharacter.SetSubCharacterMove(true);
		}
	}
	
	/// <summary>
	/// Levels above MaxLevel are ignored. Only the main character runs Upgrade; the sub character
	/// just gets the number, and the extra weapon changes only when a sub character exists.
	/// </summary>
	public void UpgradeCharacter(int level, bool showEffect = true)
	{
		if(level > DataManager.Instance.GetConstantValue().MaxLevel)
		{
			return;
		}
		
		if(mainCharacter != null)
		{
			mainCharacter.Upgrade(level, showEffect);
		}
		
		if(subCharacter != null)
		{
			subCharacter.GetGameInfo.level = level;
			
			if(subCharacter.UpgradeParts != null)
			{
				subCharacter.UpgradeParts.Level = level;
			}
			
			if(addWeapon != null)
			{
				addWeapon.GetGameInfo.level = level;
				addWeapon.ChangeWeapon(level);
			}
		}
	}

	/// <summary>
	/// Creates the queue if Release nulled it, then empties it.
	/// </summary>
	public void ClearBossDropItem()
	{
		if(bossDropItemList == null)
		{
			bossDropItemList = new Queue<Item>();
		}
		bossDropItemList.Clear();
	}

	public void AddToBossDropItem(Item item)
	{
		if(bossDropItemList == null)
		bossDropItemList = new Queue<Item>();
		
		bossDropItemList.Enqueue(item);
	}

	/// <summary>
	/// Releases every queued item at pos with a growing delay, 0.04, 0.07, 0.10 and so on, which
	/// leaves the queue empty.
	/// </summary>
	public void MakeBossDropItem(Vector3 pos)
	{
		if(bossDropItemList == null || bossDropItemList.Count <= 0)
		{
			return;
		}

		int count = bossDropItemList.Count;

		float dropDelay = 0.01f;
		for(int i = 0; i < count; i++)
		{
			dropDelay += 0.03f;
			
			Item item = bossDropItemList.Dequeue();
			item.ReUse(dropDelay, pos);
		}
	}
}
