/*
 * Drives one player-piloted unit, either the main or the sub character, from creation through
 * hits, respawn and death. Create works out stats from the character table and the pilot upgrade
 * table, then builds the state machine values, booster effect, main weapon, skills, star-grade
 * buffs, upgrade parts and the add weapon, and finally hides the unit. Update runs the base update
 * and then per-frame timers for stun, hit flash and the two invulnerability windows. HarmDamage,
 * SetAttack and the mode setters (rush, clear, phase clear) are called from outside and share the
 * attack flag, the effect handles and the add weapon held by the unit control manager. Respawn and
 * Release reuse or clear that same state, so they must stay in step with Create.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*******************************
 * Character name: Character
 * Description class: Character에 대한 정보를 처리함.
********************************/
public class Character : BaseUnit {
	/// <summary>
	/// Table row this character was built from. Its per-level lists (Life, AttackPower,
	/// AttackSpeed, ShotCount, SkipTime) are indexed by level - 1, so a valid level runs from 1 up
	/// to the list length.
	/// </summary>
	private DataTable.ST_CHARACTER m_characterInfo;							// 캐릭터에 대한 정보를 저장함.
	public DataTable.ST_CHARACTER CharacterInfo { get { return m_characterInfo; } }
	
	/// <summary>
	/// Direction value written to the state machine under the "Dir" key by SetStateMachine and
	/// ChangeUnitDir.
	/// </summary>
	private int m_direction;												// 캐릭터의 방향
	public int Direction { get{ return m_direction; } set{ m_direction = value; } }
	
	/// <summary>
	/// Set only through SetAttack, which also pushes the same value to the main weapon, sub weapons
	/// and the add weapon.
	/// </summary>
	private bool m_isAttack;												// 캐릭터의 공격여부를 처리함.
	public bool IsAttack { get { return m_isAttack; } }
	
	private bool m_isAttackAni;												// 캐릭터의 공격 애니메이션 여부를 처리함.
	public bool IsAttackAni { get { return m_isAttackAni; } set{ m_isAttackAni = value; } }
	
	public Transform mainWeaponSlot;										// 무기를 장착할 덱(슬롯)
	
	private Weapon m_mainWeapon;											// 장착된 메인 무기
	public Weapon MainWeapon { get { return m_mainWeapon; } set{ m_mainWeapon = value; } }
	
	private UnitUpgradeParts m_upgradeParts;								// 장착된 캐릭터 업그레이드 파츠
	public UnitUpgradeParts UpgradeParts { get { return m_upgradeParts; } }

	public Transform upgradePartsSlot;										// 캐릭터 업그레이드 파츠 슬롯 
	
	/// <summary>
	/// Built by SetStarBuff from the star grade's WeaponParts list. A slot stays null when its
	/// table row is missing or marked Sale, so readers must skip null entries.
	/// </summary>
	private WeaponParts[] m_subWeapon;										// Sub Weapon. 3개의 서브 장착 슬롯(같은 타입의 무기는 동시에 장착할 수 없음)
	public WeaponParts[] SubWeapon { get { return m_subWeapon; } set { m_subWeapon = value; } }
	
	public Transform[] subWeaponSlot;										// SubWeapon개수
	
	/// <summary>
	/// One-based. Every use subtracts 1 before passing it to CurrentCharacterFaceUIHit.
	/// </summary>
	public int cutInIndex;
	
	
	private DataTable.ST_SKILL m_skill;										// 장착된 스킬
	public DataTable.ST_SKILL MainSkill { get { return m_skill; } set { m_skill = value; } }

	private DataTable.ST_SKILL m_subSkill;									// 장착된 스킬2
	public DataTable.ST_SKILL SubSkill { get { return m_subSkill; } set { m_subSkill = value; } }

	public Transform boosterSlot;
	public Transform rushEffectSlot;
	public Transform addWeaponSlot;

	public CircleCollider2D collisionCollider;
	public CircleCollider2D itemCollisionCollider;
	public string upgradePartsPrefabName;
	
	/// <summary>
	/// Any value above 0 makes SetSkill fire the magnetic skill at creation and respawn.
	/// </summary>
	public int magneticLevel;												// 자석 유무. 레벨로 표기함.							
	private bool m_actMagnetic;												// 자석 발동
	public bool ActMagnetic { get { return m_actMagnetic; } set { m_actMagnetic = value; } }
	
	public int laserBeamDps;												// 레이저 빔에 의한 초당 데미지
	
	private float m_magneticRadius;											// 자성 
	public float MagneticRadius { get { return m_magneticRadius; } set { m_magneticRadius = value; } }

	/// <summary>
	/// Seconds accumulated by IncreaseScore, which clears it again after each full second.
	/// </summary>
	private float m_time;
	/// <summary>
	/// Seconds spent in the current stun, compared against UnitState.arg[0] in CheckStun.
	/// </summary>
	private float m_effectTime;
	/// <summary>
	/// Last value sent to the state machine's "Move" key by SetSubCharacterMove.
	/// </summary>
	private bool m_actSub;
	/// <summary>
	/// While true, IncreaseScore does nothing.
	/// </summary>
	private bool m_reduceLifePause;
	public bool ReduceLifePause { get{ return m_reduceLifePause; } set{ m_reduceLifePause = value; } }
	private bool m_actSkill;
	public bool ActSkill { get { return m_actSkill; } set { m_actSkill = value; } }
	private bool m_stun;
	public bool Stun { get { return m_stun; } set { m_stun = value; } }
	private bool m_unbeatable;
	public bool Unbeatable { get { return m_unbeatable; } set{ m_unbeatable = value; } }
	/// <summary>
	/// Seconds left in the hit invulnerability window. CheckUnbeatable counts it down and resets it
	/// to 1.5.
	/// </summary>
	private float m_unbeatableTime;
	private bool m_unbeatableBySkill;
	public bool UnbeatableBySkill { get{ return m_unbeatableBySkill; } set{ m_unbeatableBySkill = value; } }
	/// <summary>
	/// Seconds left in the skill invulnerability window. CheckUnbeatableBySkill counts it down and
	/// resets it to 2.5.
	/// </summary>
	private float m_unbeatableTimeBySkill;
	/// <summary>
	/// Shared by both invulnerability checks so the "Unbeatable" animator flag is set only once per
	/// window. If both windows overlap, whichever ends first clears the flag and this marker.
	/// </summary>
	private bool m_actUnbeatableBlink;
	private bool m_showHitEffect;
	/// <summary>
	/// Countdown for the hit flash started by HarmDamage. It is reset to 0.2 each time the flash
	/// ends.
	/// </summary>
	private float m_showHitEffectTime;
	
	private string BOOSTER_FX_IDLE_NAME = "CharacterBooster";
	private string BOOSTER_FX_RUSH_NAME = "CharacterBooster_Rush";
	private string BOOSTER_FX_CLEAR_NAME = "CharacterBooster_Clear";
	private string RUSH_EFFECT_NORMAL_NAME = "Rush_Barrier";
	private string RUSH_EFFECT_CLEAR_NAME = "Rush_Barrier_Big_Red02";
	
	private Vector3 m_transformEffectPos;
	private Effect m_boosterEffect;
	private Effect m_rushEffect;
	private Effect m_buyShieldEffect;
	public Effect BuyShieldEffect { get { return m_buyShieldEffect; } set { m_buyShieldEffect = value; } }
	private Effect m_hitEffect;
	private Vector3 m_hitEffectPos;
	private Effect m_appearanceRushEffect;
	public Effect AppearanceRushEffect { get { return m_appearanceRushEffect; } set { m_appearanceRushEffect = value; } }
	/// <summary>
	/// Star wing effect built once by SetStarBuff. Show, ShowSelf and ShowFXStarWing toggle it
	/// along with the character. Clearing the reference lets the next SetStarBuff build a new one.
	/// </summary>
	private Projectile FXStarWing_Instance;
	/// <summary>
	/// Collider radius recorded at Create and Respawn. SetRushMode(false) restores it after rush
	/// mode tripled the radius.
	/// </summary>
	private float m_collisionColliderRadiusSave;
	
	public Vector3 mainPosition = Vector3.zero;
	public Vector3 subPosition = Vector3.zero;
	
	/// <summary>
	/// Index of the last "Clash" sound started by HarmDamage. -1 means none, and the sound is
	/// stopped before a new one starts.
	/// </summary>
	private int m_soundindex = -1;
	
	private float m_scoreRate = 1f;
	/// <summary>
	/// The setter adds to the current rate rather than replacing it. From 1, assigning 0.5f gives
	/// 1.5. InitData puts it back to 1.
	/// </summary>
	public float ScoreRate { get { return m_scoreRate; } set { m_scoreRate += value; } }
		
	/// <summary>
	/// Resets per-life timers and flags to their defaults and clears any hit flash on screen and in
	/// the face UI. InitInstance runs first because the manager instances used below come from it.
	/// </summary>
	void InitData () {
		InitInstance();			// Global inline instance 초기화

		m_direction 		= 0;
		m_showHitEffectTime = 0.2f;
		m_showHitEffect		= false;
		m_time				= 0;
		ReduceLifePause 	= false;
		m_unbeatable		= false;
		m_unbeatableTime	= 1.5f;
		UnbeatableBySkill	= false;
		m_unbeatableTimeBySkill = 2.5f;
		m_stun				= false;
		m_effectTime		= 0;
		m_actUnbeatableBlink= false;
		m_scoreRate			= 1f;

		unitControlManagerInstance.ShowHitEffectImg (false);
		unitControlManagerInstance.CurrentCharacterFaceUIHit (cutInIndex - 1, false);

		if (m_hitEffect != null) {
			hfEffectManagerInstance.StopEffect (m_hitEffect);
			m_hitEffect = null;
		}
	}
	/// <summary>
	/// Returns without doing anything unless 1 &lt;= level &lt;= the smallest of the Life,
	/// AttackPower and AttackSpeed list lengths. For example, with three entries each, level 4 is
	/// ignored.
	/// </summary>
	public void Create(DataTable.ST_CHARACTER createData, eUnitType eType, int star, int level = 1) {
		if (level > createData.Life.Count || level > createData.AttackPower.Count || level > createData.AttackSpeed.Count)
			return;
		if (level <= 0) 
			return;
		
		m_characterInfo 	= createData;
		m_direction 		= 0;
		
		aiName 				= "CharacterMove";
		unitType			= eType;
		
		// Must run before anything else that uses the manager instances, since InitInstance inside
		// it sets them up.
		InitData();
		
		if (eType == eUnitType.MAINCHARACTER)
			dataManagerInstance.GetInGameData.mainOrignLevel 	= level;
		else if (eType == eUnitType.SUBCHARACTER)
			dataManagerInstance.GetInGameData.subOrignLevel 	= level;
		
		// Level goes into a fresh GameInfo and through Init before UpdateCharacterInfo, which
		// reads GetGameInfo.level to pick the level - 1 table entry.
		GameInfo gameInfo = new GameInfo ();
		gameInfo.level	= level;
		
		Init (gameInfo);
		
		// Stats must exist before MakeWeapon, because the weapon's fireSpeed is copied from
		// GetGameInfo.attackSpeed.
		UpdateCharacterInfo (true);
		SetStateMachine();
		MakeBooster (BOOSTER_FX_IDLE_NAME);
		MakeWeapon(level);
		SetSkill ();
		SetStarBuff (star);
		SetUpgradeParts ();
		SetAddWeapon ();

		// Radius is saved after setup so SetRushMode(false) can undo the tripling applied in rush
		// mode.
		if (collisionCollider != null) {
			m_collisionColliderRadiusSave = collisionCollider.radius;
		}

		// 숨김 처리
		Show(false);
	}
	
	/// <summary>
	/// Looks up the pilot upgrade row with the same Index as this character and returns early if
	/// none exists. If the account owns the character, each base stat is scaled by 1 + the upgrade
	/// multiplier at the owned fuel or power step. For example, Life 100 with multiplier 0.2 gives
	/// (int)120, and fractions are truncated. propertyPower is attackPower times the property
	/// multiplier. Life is written only when init is true.
	/// </summary>
	public void UpdateCharacterInfo(bool init) {
		DataTable.ST_UPGRADE_PILOT upgradePilotData = null;
		for (int i = 0; i < DataManager.Instance.dataTable.st_upgrade_pilot.Count; i++) {
			if (m_characterInfo.Index == DataManager.Instance.dataTable.st_upgrade_pilot [i].Index) {
				upgradePilotData = DataManager.Instance.dataTable.st_upgrade_pilot [i];
				break;
			}
		}
		
		if (upgradePilotData == null)
			return;
		
		// Taken from GetGameInfo, so callers must set the level first, as Create and Upgrade do.
		int cLevel = GetGameInfo.level;
		AccountData.AccountDataInfo.ChracterData chracterData = dataManagerInstance.GetAccountData.FindCharacter (m_characterInfo.Index);
		
		if (chracterData != null) {
			if (init)
				GetGameInfo.life 			= (int)(m_characterInfo.Life [cLevel - 1] + m_characterInfo.Life [cLevel - 1] * upgradePilotData.Fuel.Value [(int)chracterData.fuel.Value]);
			GetGameInfo.attackPower  		= (float)(m_characterInfo.AttackPower [cLevel - 1] + m_characterInfo.AttackPower [cLevel - 1] * upgradePilotData.Power.Value [(int)chracterData.power.Value]);
			GetGameInfo.attackSpeed			= m_characterInfo.AttackSpeed [cLevel - 1];
			GetGameInfo.propertyPower 		= (float)(GetGameInfo.attackPower * upgradePilotData.Property.Value [(int)chracterData.property.Value]);
		} else {
			if (init)
				GetGameInfo.life 	= m_characterInfo.Life [cLevel - 1];
			GetGameInfo.attackPower 	= m_characterInfo.AttackPower [cLevel - 1];
			GetGameInfo.attackSpeed 	= m_characterInfo.AttackSpeed [cLevel - 1];
			
		}
	}
	
	/// <summary>
	/// Rebuilds the unit after death from the level already stored in GetGameInfo. It reuses the
	/// main weapon through ResetWeapon. SetStarBuff only rebuilds sub weapons and the star wing if
	/// ForceDie or EffectRelease cleared them.
	/// </summary>
	public void Respawn(int star) {
		InitData();
		
		Init (GetGameInfo);
		
		SetStateMachine();
		
		ResetWeapon(GetGameInfo.level);
		SetSkill ();
		SetStarBuff (star);		
		SetUpgradeParts ();
		
		// The add weapon is shared through the unit control manager, so only the main character
		// shows it again and re-parents it.
		if (unitControlManagerInstance.AddWeapon != null && unitType == eUnitType.MAINCHARACTER) {
			if (!unitControlManagerInstance.AddWeapon.gameObject.activeSelf)
				unitControlManagerInstance.AddWeapon.Show (true);

			if (unitControlManagerInstance.AddWeapon.attatchedToCharacter && addWeaponSlot != null)
				unitControlManagerInstance.AddWeapon.transform.parent = addWeaponSlot;
			unitControlManagerInstance.AddWeapon.SetAttack(m_isAttack);
		}
		
		ClearUnitState ();
		ChangeCharacterMoveAnim(eCharacterMoveType.IDLE);
		
		if (collisionCollider != null) {
			m_collisionColliderRadiusSave = collisionCollider.radius;
		}
		SetStun(false);
		
		inputManagerInstance.IsHold 						= false;
		unitControlManagerInstance.TagAble 				= true;
		
		unitControlManagerInstance.ShowHitEffectImg 		(false);
		unitControlManagerInstance.CurrentCharacterFaceUIHit 	(cutInIndex - 1, false);

		// Turns every weapon back on after the stun and skill flags were cleared above.
		SetAttack(true);
		
		// Set last, after InitData cleared it, so the respawned unit starts in the 1.5 second
		// invulnerability window run by CheckUnbeatable.
		m_unbeatable = true;
	}
	
	/// <summary>
	/// Differs from Show in leaving the shared add weapon untouched.
	/// </summary>
	public void ShowSelf(bool show) {
		if (gameObject == null)
			return;
				
		if (FXStarWing_Instance != null)
			FXStarWing_Instance.gameObject.SetActive (show);
		
		gameObject.SetActive(show);
	}
	
	public void Show(bool show) {
		if (gameObject == null)
			return;

		if (unitControlManagerInstance.AddWeapon != null)
			unitControlManagerInstance.AddWeapon.Show(show);
		
		if (FXStarWing_Instance != null)
			FXStarWing_Instance.gameObject.SetActive (show);
		
		gameObject.SetActive(show);
	}
	
	/// <summary>
	/// Coroutine that asks the unit manager to pre-create 30 projectiles for every prefab name in
	/// every projectile slot of the main weapon. It yields a frame after each one and once more
	/// after each name. For example, 2 slots with 3 names each gives 180 creations over 186 frames.
	/// </summary>
	public IEnumerator PreCreateProjectile () {

		if (m_mainWeapon != null) {
			for (int i = 0; i < m_mainWeapon.projectileSlotData.Length; i++) {
				for (int j = 0; j < m_mainWeapon.projectileSlotData[i].projectilePrefabName.Length; j++) {
					
					Projectile.InitData initData = new Projectile.InitData ();
					initData.prefabName = m_mainWeapon.projectileSlotData [i].projectilePrefabName [j];
					
					if (initData == null)
						continue;

					for (int k = 0; k < 30; k++) {
						unitManagerInstance.PreCreateProjectile (initData);
					
						yield return 0;
					}

					yield return 0;
				}
			}
		}
	}
	/**
	 * State Machine
	 */ 
	private void SetStateMachine() {
		// Skips setup when there is no state machine or it has no group named by aiName, which
		// Create sets to "CharacterMove".
		if (stateMachine == null)
			return;
		if (stateMachine.FindStateGroup (aiName) == null)
			return;
		
		// Keys are the hash codes of these strings. Any reader must hash the same spelling, for
		// example "Dir" and "Stun".
		stateMachine.SetIntValue	 ("Dir".GetHashCode(),		m_direction);
		stateMachine.SetObjectValue("MoveValue".GetHashCode(),	Vector3.zero);
		stateMachine.SetBoolValue	("ActSkill".GetHashCode(),	m_actSkill);
		stateMachine.SetBoolValue	("Stun".GetHashCode(),		m_stun);
	}
	
	/**
	 * 기본 무기.
	 */
	private void MakeWeapon(int level) {
		// Builds weapon settings from the table for the given level and parents the result under
		// mainWeaponSlot.
		Weapon.WeaponData wData = new Weapon.WeaponData ();
		wData.prefabName 	= m_characterInfo.WeaponName;
		
		if (m_mainWeapon == null) {
			m_mainWeapon = gameObject.AddComponent<Weapon> ();
		}
		
		wData.level			= level;
		wData.fireSpeed 	= GetGameInfo.attackSpeed;
		wData.ownerUnit 	= this;
		wData.shotType		= (eWeaponShotType)m_characterInfo.ShotType;
		
		// Only SKIP reads the per-level ShotCount and SkipTime lists at level - 1. CONTINUE zeroes
		// both, and any other shot type leaves the WeaponData values as constructed.
		if (wData.shotType == eWeaponShotType.SKIP) {
			wData.shotCount = m_characterInfo.ShotCount[level - 1];
			wData.skipTime  = m_characterInfo.SkipTime[level - 1];
		}
		else if (wData.shotType == eWeaponShotType.CONTINUE) {
			wData.shotCount = 0;
			wData.skipTime  = 0;
		}
		m_mainWeapon = unitManagerInstance.CreateWeapon(wData);
		
		if (m_mainWeapon != null) {
			m_mainWeapon.gameObject.transform.parent 		= mainWeaponSlot;
			m_mainWeapon.gameObject.transform.localPosition = Vector3.zero;
			m_mainWeapon.gameObject.transform.localScale			= Vector3.one;

			// Starts unequipped. SetAttack(true) equips it later.
			m_mainWeapon.Equiped 							= false;
		}
	}
	
	/**
	 * 리스폰 할 시 기본 무기.
	 */
	private void ResetWeapon(int level) {
		// Respawn path: updates the existing weapon's settings in place instead of creating a new
		// one. It follows the same shot type rules as MakeWeapon and does nothing if no weapon was
		// ever made.
		if (m_mainWeapon == null)
			return;
		
		m_mainWeapon.WeaponInfo.level			= level;
		m_mainWeapon.WeaponInfo.fireSpeed 		= GetGameInfo.attackSpeed;
		m_mainWeapon.WeaponInfo.ownerUnit 		= this;
		m_mainWeapon.WeaponInfo.shotType		= (eWeaponShotType)m_characterInfo.ShotType;
		
		if (m_mainWeapon.WeaponInfo.shotType == eWeaponShotType.SKIP) {
			m_mainWeapon.WeaponInfo.shotCount 	= m_characterInfo.ShotCount[level - 1];
			m_mainWeapon.WeaponInfo.skipTime  	= m_characterInfo.SkipTime[level - 1];
		}
		else if (m_mainWeapon.WeaponInfo.shotType == eWeaponShotType.CONTINUE) {
			m_mainWeapon.WeaponInfo.shotCount  	= 0;
			m_mainWeapon.WeaponInfo.skipTime  	= 0;
		}

		m_mainWeapon.gameObject.transform.parent 		= mainWeaponSlot;
		m_mainWeapon.gameObject.transform.localPosition = Vector3.zero;
		m_mainWeapon.gameObject.transform.localScale	= Vector3.one;

		m_mainWeapon.Equiped 							= false;
	}
	
	/**
	 * 추진체(스타윙) 생성
	 */
	private void MakeBooster(string boosterName) {
		// Stops the previous booster effect and plays the named one under boosterSlot. Then it
		// zeroes the local transform of the slot's first child, so the slot must have at least one
		// child by this point.
		if (boosterSlot == null)
			return;
		if (hfEffectManagerInstance == null)
			return;

		hfEffectManagerInstance.StopEffect(m_boosterEffect);
		m_boosterEffect = hfEffectManagerInstance.PlayEffect(boosterName, false, boosterSlot, boosterSlot.position, Vector3.zero, Vector3.one);
		
		boosterSlot.GetChild(0).transform.localPosition = Vector3.zero;
		boosterSlot.GetChild(0).transform.localRotation	= Quaternion.identity;
		boosterSlot.GetChild(0).transform.localScale	= Vector3.one;
	}
	
	/// <summary>
	/// Replaces any running rush effect with the named one under rushEffectSlot. Callers switch
	/// between the normal, big and clear rush barriers this way.
	/// </summary>
	private void MakeRushEffect(string name) {
		if (rushEffectSlot == null)
			return;

		hfEffectManagerInstance.StopEffect(m_rushEffect);
		m_rushEffect = null;
		m_rushEffect = hfEffectManagerInstance.PlayEffect(name, false, rushEffectSlot, rushEffectSlot.position, Vector3.zero, Vector3.one);
	}
	
	/**
	 * 스킬을 세팅 함.
	 */
	private void SetSkill() {
		// Skill indices of 0 or less mean no skill. Main and sub skills are only initialised and
		// stored here, to be fired later by UseMainSkill or other callers.
		if (m_characterInfo.MainSkillIndex > 0) {
			DataTable.ST_SKILL eSkillInfo = dataManagerInstance.GetSkillTable(m_characterInfo.MainSkillIndex);
			if (eSkillInfo != null) {
				InitSkill(eSkillInfo);
				m_skill = eSkillInfo;
			}
		}
		
		if (m_characterInfo.SubSkillIndex > 0) {
			DataTable.ST_SKILL eSkillInfo = dataManagerInstance.GetSkillTable(m_characterInfo.SubSkillIndex);
			if (eSkillInfo != null) {
				InitSkill(eSkillInfo);
				m_subSkill = eSkillInfo;
			}
		}
		
		// The magnetic skill uses the index shared on the unit control manager and fires at once,
		// passing the skill row and this character as arguments.
		if (magneticLevel > 0) {
			DataTable.ST_SKILL eSkillInfo = dataManagerInstance.GetSkillTable(unitControlManagerInstance.skillinfo.magneticIndex);
			if(eSkillInfo != null) {
				InitSkill(eSkillInfo);
				UseSkillImmediate((eSKILL)eSkillInfo.SkillState, new object[]{eSkillInfo, this});
			}
		}
	}
	/**
	 * 스타빌더 스타 등급에 따른 효과
	 */
	private void SetStarBuff(int star) {
		// Grade 0 or below gives no star buff. The grade is one-based into the pilot row's
		// StarSkill list, so star 3 reads entry 2 and a star above the list length does nothing.
		if (star <= 0)
			return;

		List<StarSkillInfo> starSkillInfoList = null;
		for (int i = 0; i < DataManager.Instance.dataTable.st_upgrade_pilot.Count; i++) {
			if (m_characterInfo.Index == DataManager.Instance.dataTable.st_upgrade_pilot[i].Index) {
				starSkillInfoList = DataManager.Instance.dataTable.st_upgrade_pilot[i].StarSkill;
				break;
			}
		}

		if (starSkillInfoList == null)
			return;
		if (star > starSkillInfoList.Count)
			return;
		
		StarSkillInfo starSkillInfo = starSkillInfoList [star - 1];
		
		for (int i = 0; i < starSkillInfo.Skill.Length; i++) {
			DataTable.ST_SKILL eSkillInfo = dataManagerInstance.GetSkillTable (starSkillInfo.Skill [i]);
			
			if (eSkillInfo == null)
				continue;
			
			// SkillArg is stored in hundredths. A value of 150 becomes 1.5 and is passed as the
			// third argument to the skill.
			float fArg = (float)(starSkillInfo.SkillArg [i] / 100.0);
			
			InitSkill (eSkillInfo);
			UseSkillImmediate ((eSKILL)eSkillInfo.SkillState, new object[]{ eSkillInfo, this, fArg });
		}
		
		// 서브 무기를 생성
		if (m_subWeapon == null && starSkillInfo.WeaponParts.Length > 0) {
			m_subWeapon = new WeaponParts[starSkillInfo.WeaponParts.Length];
			
			for (int i = 0; i < starSkillInfo.WeaponParts.Length; i++) {
				DataTable.ST_WEAPON_PARTS tWParts = dataManagerInstance.GetWeaponPartsTable(starSkillInfo.WeaponParts[i]);
				
				if (tWParts == null)
					continue;

				if (tWParts.Sale)
					continue;

				if (m_subWeapon[i] != null) {
					m_subWeapon[i].Release ();
					m_subWeapon[i] = null;
				}
				
				m_subWeapon[i] = gameObject.AddComponent<WeaponParts>();
				
				m_subWeapon[i].CreateSubWeapon (tWParts, eUnitType.SUB_WEAPON, subWeaponSlot, starSkillInfo.WeaponLev [i]);
				m_subWeapon[i].SetAttack (m_isAttack);
			}
		}
		
		// 날개 별 이펙트를(대검)
		if (FXStarWing_Instance == null) {
			Projectile.InitData pData = new Projectile.InitData ();
			pData.prefabName 	= "FX_StarWing" + star.ToString();
			pData.moveSpeed		= 0;
			pData.owner			= this;
			pData.targetObj		= null;
			
			FXStarWing_Instance = UnitManager.Instance.CreateProjectile(pData, false, false);

			if (FXStarWing_Instance != null) {
				FXStarWing_Instance.projectileCreateType = eProjectileCreateType.FX_EFFECT;
				FXStarWing_Instance.gameObject.transform.parent 			= this.transform;
				FXStarWing_Instance.gameObject.transform.localPosition 		= Vector3.zero;
				FXStarWing_Instance.gameObject.transform.localRotation		= Quaternion.identity;
				FXStarWing_Instance.gameObject.transform.localScale			= Vector3.one;

				FXStarWing_Instance.gameObject.SetActive(true);
			}
		}
	}
	
	/**
	 * 스코어 증가 처리
	 */
	private void IncreaseScore() {
		// Only the main character counts time here, and only while life remains and
		// ReduceLifePause is false.
		if (unitType != eUnitType.MAINCHARACTER || m_reduceLifePause)
			return;
		if	(dataManagerInstance.GetInGameData.currentLife <= 0)
			return;

		m_time += GameTimer.smoothDeltaTime;
		
		if (m_time >= 1) {
			
			
			m_time = 0;
		}
	}
	
	/**
	 * 캐릭터 업그레이드 파츠 생성
	 */
	private void SetUpgradeParts() {
		// On respawn the existing parts are shown again rather than rebuilt.
		if (m_upgradeParts != null) {
			m_upgradeParts.Show(true);
			return;
		}
		
		if (upgradePartsPrefabName == string.Empty)
			return;

		// Parts are created at the character's current level and then transformed to that level
		// after being placed under upgradePartsSlot.
		m_upgradeParts = unitManagerInstance.CreateUpgradeParts(upgradePartsPrefabName, GetGameInfo.level);
		
		if (m_upgradeParts == null)
			return;

		m_upgradeParts.gameObject.transform.parent 			= upgradePartsSlot;
		m_upgradeParts.gameObject.transform.localPosition	= Vector3.zero;
		m_upgradeParts.gameObject.transform.localRotation	= Quaternion.identity;
		m_upgradeParts.gameObject.transform.localScale		= Vector3.one;
		
		m_upgradeParts.Show(true);
		m_upgradeParts.TransForm(GetGameInfo.level);
	}
	
	/**
	 * 추가 무기 생성
	 */
	private void SetAddWeapon() {
		// The add weapon lives on the unit control manager, so only the main character creates it.
		// A parts index of 0 or less clears it.
		if (unitType != eUnitType.MAINCHARACTER)
			return;
		if (unitControlManagerInstance == null)
			return;
		
		if (dataManagerInstance.GetInGameData.mainWeaponPartsIndex <= 0) {
			unitControlManagerInstance.AddWeapon = null;
			return;
		}

		unitControlManagerInstance.AddWeapon =  unitManagerInstance.CreateCharacterParts(
								dataManagerInstance.GetWeaponPartsTable(dataManagerInstance.GetInGameData.mainWeaponPartsIndex),
								eUnitType.WEAPONPARTS, 
								1);

		if (unitControlManagerInstance.AddWeapon == null)
			return;
		
		// Parts marked as attached ride under addWeaponSlot, and the rest are detached to the
		// scene root. localPosition is zeroed afterwards, so an attached weapon sits at the slot's
		// origin.
		if (unitControlManagerInstance.AddWeapon.attatchedToCharacter && addWeaponSlot != null)
			unitControlManagerInstance.AddWeapon.transform.parent = addWeaponSlot;
		else
			unitControlManagerInstance.AddWeapon.transform.parent = null;
							
		if (addWeaponSlot != null)
			unitControlManagerInstance.AddWeapon.gameObject.transform.position		= addWeaponSlot.transform.position;
		unitControlManagerInstance.AddWeapon.gameObject.transform.localPosition	= Vector3.zero;
		unitControlManagerInstance.AddWeapon.gameObject.transform.localScale	= Vector3.one;
		
		unitControlManagerInstance.AddWeapon.SetAttack(m_isAttack);
		unitControlManagerInstance.AddWeapon.SetTransform();
		unitControlManagerInstance.AddWeapon.Show(true);
	}
	
	/**
	 * 스턴 체크
	 */
	private void CheckStun() {
		// Runs every frame for the main character while a STUN unit state is set. It accumulates
		// time until it passes UnitState.arg[0] seconds, for example 2. Until then it holds input,
		// blocks tagging and stops attacks each frame. After that it releases all three, clears
		// the stun and resets the timer.
		if (unitType != eUnitType.MAINCHARACTER)
			return;
					
		if (!CheckUnitState(eUnitState.STUN))
			return;
		
		m_effectTime += GameTimer.smoothDeltaTime;
		
		if (m_effectTime > (float)(UnitState.arg[0])) {
			InputManager.Instance.IsHold 						= false;
			UnitControlManager.Instance.TagAble 				= true;
			m_stun 												= false;
			stateMachine.SetBoolValue	("Stun".GetHashCode(), m_stun);
			
			SetAttack(true);
			
			SetStun(false);

			ClearUnitState();
			m_effectTime = 0;
		}

		else {
			InputManager.Instance.IsHold 						= true;
			UnitControlManager.Instance.TagAble 				= false;
			m_stun												= true;
			stateMachine.SetBoolValue	("Stun".GetHashCode(), m_stun);
		
			SetAttack(false);
		}
	}
	
	// ---------------------------------------------------------------------------------------------------------------------
	public void SetClearMode() {
		// Switches to the big rush barrier and the clear booster, and plays a one-off power effect
		// 400 units toward the camera on z at 1.5 scale.
		MakeRushEffect("Rush_Barrier_Big");
		MakeBooster(BOOSTER_FX_CLEAR_NAME);

		Vector3 hitEffectPos = transform.position;
		hitEffectPos.z -= 400;

		hfEffectManagerInstance.PlayEffect("FX_MaxPowerEffect", true, transform, hitEffectPos, Vector3.zero, new Vector3(1.5f, 1.5f, 1.5f));

		gameSound.PlayAudio("Wing", false, eSoundType.FX);
	}
	
	/// <summary>
	/// Rush on triples the collider radius, lifts the unit 150 on y and scales it to 1.5. Rush off
	/// restores the saved radius, lowers it 150 and scales it to 0.94. The y shift is relative, so
	/// on and off calls must come in pairs or the unit drifts.
	/// </summary>
	public void SetRushMode(bool rush) {
		if (rush) {
			SetUnitState(eUnitState.RUSH);
			
			MakeBooster(BOOSTER_FX_RUSH_NAME);
			MakeRushEffect(RUSH_EFFECT_NORMAL_NAME);

			gameSceneManagerInstance.gameSound.PlayOneShotAudio("Event_CoinStage", eSoundType.FX);

			collisionCollider.radius *= 3;
			Vector3 tempPos = gameObject.transform.position;
			tempPos.y += 150;
			gameObject.transform.position = tempPos;
			gameObject.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		}
		else if (!rush) {
			ClearUnitState();
			
			hfEffectManagerInstance.StopEffect(m_rushEffect);
			m_rushEffect = null;

			MakeBooster(BOOSTER_FX_IDLE_NAME);
			
			
 			collisionCollider.radius = m_collisionColliderRadiusSave;
			Vector3 tempPos = gameObject.transform.position;
			tempPos.y -= 150;
			gameObject.transform.position = tempPos;
			gameObject.transform.localScale = new Vector3 (0.94f, 0.94f, 0.94f);
		}
	}
	
	/// <summary>
	/// Clearing the phase shows the clear barrier with the rush booster. Turning it off is ignored
	/// once the scene is marked clear, so the clear effects stay up.
	/// </summary>
	public void SetPhaseClear(bool clear) {
		if (clear) {
			MakeRushEffect(RUSH_EFFECT_CLEAR_NAME);
			MakeBooster(BOOSTER_FX_RUSH_NAME);
			
			boosterSlot.GetChild (0).transform.localPosition = Vector3.zero;
			boosterSlot.GetChild (0).transform.localRotation = Quaternion.identity;
			boosterSlot.GetChild (0).transform.localScale = Vector3.one;

			gameSound.PlayAudio("Booster", false, eSoundType.FX);
		}
		else if (!clear) {
			if (gameSceneManagerInstance.isClear)
				return;

			hfEffectManagerInstance.StopEffect(m_rushEffect);
			m_rushEffect = null;

			MakeBooster(BOOSTER_FX_IDLE_NAME);
		}
	}
	
	// 합체 시 팀원 캐릭터 왼쪽 무브
	public void ChangSubAnimLeft() {
		ChangeCharacterMoveAnim (eCharacterMoveType.LEFT);
	}
	
	public void ChangSubAnimRight() {
		ChangeCharacterMoveAnim (eCharacterMoveType.RIGHT);
	}
	
	/**
	 * 유닛 방향 변경
	 */
	public bool ChangeUnitDir(string groupName, int dir, Vector3 value) {
		if (stateMachine == null)
			return false;
		
		if (stateMachine.FindStateGroup (groupName) == null)
			return false;
		
		m_direction = dir;

		stateMachine.SetIntValue	("Dir".GetHashCode(),		m_direction);
		stateMachine.SetObjectValue("MoveValue".GetHashCode(),	value);
		
		return true;
	}
	
	/**
	 * 유닛의 Move 에니메이션 변경.
	 */
	public bool ChangeCharacterMoveAnim(eCharacterMoveType move) {
		// Animation setters in this group return false and change nothing while the object is
		// inactive or has no unitObject.
		if (!gameObject.activeSelf)
			return false;
		
		if (unitObject == null)
			return false;
		
		unitObject.SetInteger("Move", (int)move);
		
		return true;
	}
	
	/// <summary>
	/// Entering a skill (act true) stops attacks, faces direction 0, idles and steps the chain
	/// down. Leaving it turns attacks back on and re-enables the collider that UseMainSkill
	/// disabled. Either way the ActSkill flag goes to both the animator and the state machine, and
	/// the star wing and add weapon are hidden during the skill. An add weapon that is running its
	/// own skill is not touched.
	/// </summary>
	public bool ChangeCharacterSkillAnim(bool act = true) {
		if (!gameObject.activeSelf || unitObject == null ||  unitControlManagerInstance == null)
			return false;

 		SetAttack(!act);

		if (act) {
			ChangeUnitDir(aiName, 0, Vector3.zero);
			ChangeCharacterMoveAnim(eCharacterMoveType.IDLE);
			
			unitControlManagerInstance.DecreaseChainStep();
		}
		else {
		
			if (collisionCollider != null)
				collisionCollider.enabled = true;
		}
		
		m_actSkill = act;
		
		unitObject.SetBool ("ActSkill", 		m_actSkill);	
		
		stateMachine.SetBoolValue("ActSkill".GetHashCode(), m_actSkill);
		
		if (unitControlManagerInstance.AddWeapon != null && !unitControlManagerInstance.AddWeapon.skillInfo.actSkill) {
			unitControlManagerInstance.AddWeapon.Show(!act);
			if (!act)
				unitControlManagerInstance.AddWeapon.SetTransform();
		}
		
		ShowFXStarWing(!act);
		
		return true;
	}
	
	public void ShowFXStarWing(bool show) {
		if (FXStarWing_Instance == null)
			return;
		
		FXStarWing_Instance.gameObject.SetActive (show);
	}
	
	public bool ChangeCharacterScaleUpAnim(bool scale) {
		if (!gameObject.activeSelf)
			return false;
		
		if (unitObject == null)
			return false;
		
		unitObject.SetBool("ScaleUp", scale);
		
		return true;
	}
	
	public bool ChangeCharacterScaleDownAnim(bool scale) {
		if (!gameObject.activeSelf)
			return false;
		
		if (unitObject == null)
			return false;
		
		unitObject.SetBool("ScaleDown", scale);
		
		return true;
	}
	
	public bool ChangeCharacterDieAnim(bool die) {
		if (!gameObject.activeSelf)
			return false;
		
		if (unitObject == null)
			return false;
		
		unitObject.SetBool("Die", die);
		
		return true;
	}
	
	public bool ChangeCharacterTimeOverAnim(bool die) {
		if (!gameObject.activeSelf)
			return false;
		
		if (unitObject == null)
			return false;
		
		unitObject.SetBool("TimeOver", die);
		
		return true;
	}
	
	/// <summary>
	/// Only the sub character drives the state machine's "Move" key.
	/// </summary>
	public void SetSubCharacterMove(bool act) {
		if (unitType != eUnitType.SUBCHARACTER)
			return;
		
		m_actSub = act;
		
		stateMachine.SetBoolValue("Move".GetHashCode(), m_actSub);
	}
	
	/// <summary>
	/// When the main character has a bought shield, each hit uses one ProtectedDamage charge and is
	/// reduced to 0 whatever its size. Once the charges reach 0, the shield effects on both
	/// characters are stopped. For example, 1 charge absorbs one hit and then removes the shield.
	/// </summary>
	private int CheckBuff(int damage) {
		// 쉴드 체크
		if (BuffType.Contains(eSKILL.BUY_SHIELD) && unitType == eUnitType.MAINCHARACTER) {
			if (ProtectedDamage > 0) {
				ProtectedDamage -= 1;
				damage = 0;
			}

			if (ProtectedDamage <= 0) {
				ProtectedDamage = 0;

				if(m_buyShieldEffect != null) {
					hfEffectManagerInstance.StopEffect(m_buyShieldEffect);
					m_buyShieldEffect = null;
				}

				if (unitControlManagerInstance.SubCharacter != null && unitControlManagerInstance.SubCharacter.BuyShieldEffect != null) {
					hfEffectManagerInstance.StopEffect(unitControlManagerInstance.SubCharacter.BuyShieldEffect);
					unitControlManagerInstance.SubCharacter.BuyShieldEffect = null;
				}
			}
		}
		return damage;
	}
	
	/// <summary>
	/// Stops and clears every effect handle this character holds. The star wing reference is only
	/// dropped, not stopped, which lets SetStarBuff build a new one.
	/// </summary>
	public void EffectRelease() {
		if (m_boosterEffect != null)
			hfEffectManagerInstance.StopEffect(m_boosterEffect);
		m_boosterEffect = null;

		if (m_rushEffect != null)
			hfEffectManagerInstance.StopEffect(m_rushEffect);
		m_rushEffect = null;

		if (m_buyShieldEffect != null)
			hfEffectManagerInstance.StopEffect(m_buyShieldEffect);
		m_buyShieldEffect = null;

		if (m_hitEffect != null)
			hfEffectManagerInstance.StopEffect(m_hitEffect);
		m_hitEffect = null;

		if (AppearanceRushEffect != null)
			hfEffectManagerInstance.StopEffect (AppearanceRushEffect);
		AppearanceRushEffect = null;

		FXStarWing_Instance = null;
	}

	/// <summary>
	/// On a hit, the main character drops one upgrade step. LV4 becomes LV3 and LV3 becomes LV2 by
	/// re-firing the lower skill. LV2 returns the character, weapon, parts, add weapon and sub
	/// character to level 1. Nothing changes while a full-level, full-power or wide-laser buff is
	/// active.
	/// </summary>
	private void CheckLevelUpState() {
		if (unitType != eUnitType.MAINCHARACTER)
			return;

		if(BuffType.Contains(eSKILL.BUY_FULL_LEVELUP) || BuffType.Contains(eSKILL.FULL_POWER) || BuffType.Contains(eSKILL.WIDE_LASER))
			return;

		if(!BuffType.Contains(eSKILL.UPGRADE_LV2) && !BuffType.Contains(eSKILL.UPGRADE_LV3) && !BuffType.Contains(eSKILL.UPGRADE_LV4))
			return;

		if (BuffType.Contains (eSKILL.UPGRADE_LV2)) {

			RemoveBuff(eSKILL.UPGRADE_LV2);
			int level = 1;

			// 메인 캐릭
			GetGameInfo.level = level;
			ChangeWeaponLevel(level);
			
			if(m_upgradeParts != null)
			{
				m_upgradeParts.Level = level;
				m_upgradeParts.SetTransform();
			}
			
			// 추가 무기
			if (unitControlManagerInstance.AddWeapon != null) {
				unitControlManagerInstance.AddWeapon.GetGameInfo.level = level;
				unitControlManagerInstance.AddWeapon.Upgrade(level);
			}
			
			// 서브 캐릭
			if (unitControlManagerInstance.SubCharacter != null) {
				unitControlManagerInstance.SubCharacter.RemoveBuff(eSKILL.UPGRADE_LV2);
				
				unitControlManagerInstance.SubCharacter.GetGameInfo.level = level;
				unitControlManagerInstance.SubCharacter.ChangeWeaponLevel(level);
				
				if(unitControlManagerInstance.SubCharacter.UpgradeParts != null)
				{
					unitControlManagerInstance.SubCharacter.UpgradeParts.Level = level;
				}
			}
		}

		else if(BuffType.Contains(eSKILL.UPGRADE_LV3))
		{
			RemoveBuff(eSKILL.UPGRADE_LV3);
			if(unitControlManagerInstance.SubCharacter != null)
			{
				unitControlManagerInstance.SubCharacter.RemoveBuff(eSKILL.UPGRADE_LV3);
			}

			UseSkill(eSKILL.UPGRADE_LV2, new object[] {UnitControlManager.Instance.GetSkill(46), false});
		}

		else if(BuffType.Contains(eSKILL.UPGRADE_LV4))
		{
			RemoveBuff(eSKILL.UPGRADE_LV4);
			if(unitControlManagerInstance.SubCharacter != null)
			{
				unitControlManagerInstance.SubCharacter.RemoveBuff(eSKILL.UPGRADE_LV4);
			}

			UseSkill(eSKILL.UPGRADE_LV3, new object[] {UnitControlManager.Instance.GetSkill(47), false});
		}
	}

	// -----------------------------------------------------------------------------
	// U3D Callback
	// -----------------------------------------------------------------------------
	public override void HarmDamage(int nDamage) {
		// Damage is first passed through the in-game data's SetUnderPowerDamage. With life already
		// at 0 or below, only the gauge is clamped to 0.
		nDamage = dataManagerInstance.GetInGameData.SetUnderPowerDamage(nDamage);
		if (dataManagerInstance.GetInGameData.currentLife <= 0) {
			dataManagerInstance.GetInGameData.currentLife = 0;
			unitControlManagerInstance.lifeUI.SetGauge (0);
			return;
		}

		// A hit during the invulnerability window is ignored completely, so the level drop, flash
		// and sound only happen on hits that count.
		if (m_unbeatable)
			return;
						
		CheckLevelUpState();

		// Starts the 1.5 second window counted down by CheckUnbeatable.
		if (!m_unbeatable)
			m_unbeatable = true;

		if (m_hitEffect != null) {
			hfEffectManagerInstance.StopEffect (m_hitEffect);
			m_hitEffect = null;
		}

		m_hitEffectPos = transform.position;
		m_hitEffectPos.z -= 400;

		if (m_hitEffect == null)
			m_hitEffect = hfEffectManagerInstance.PlayEffect("SparkViolet", false, transform, m_hitEffectPos, Vector3.zero, Vector3.one);

		m_showHitEffect = true; 
		unitControlManagerInstance.ShowHitEffectImg (true);
		
		// The shield check runs after the hit flash, so a fully absorbed hit still flashes and
		// plays the sound.
		nDamage = CheckBuff(nDamage);

		unitControlManagerInstance.CurrentCharacterFaceUIHit (cutInIndex - 1, true);
		
		if (m_soundindex > -1)
			gameSceneManagerInstance.gameSound.Stop(m_soundindex);
		
		m_soundindex = gameSceneManagerInstance.gameSound.PlayAudio("Clash", false, eSoundType.FX);
		
		// For example, life 10 with 3 damage leaves 7. Reaching 0 or below clamps to 0, clears the
		// blink flags and calls GameOver.
		dataManagerInstance.GetInGameData.currentLife -= nDamage;
		unitControlManagerInstance.lifeUI.SetGauge(dataManagerInstance.GetInGameData.currentLife);
		
		if (dataManagerInstance.GetInGameData.currentLife <= 0) {
			dataManagerInstance.GetInGameData.currentLife = 0;
			unitControlManagerInstance.lifeUI.SetGaugeImmidiat(0);
			unitObject.SetBool("Unbeatable", false);

			if (m_upgradeParts != null)
				m_upgradeParts.unitObj.SetBool("Unbeatable", false);

			GameOver();
		}
	}
	
	/// <summary>
	/// Used when the unit is destroyed outright. It turns off attacks, detaches projectiles still
	/// parented under weapon slots so they outlive the weapon, and releases the sub weapons. It
	/// resets the invulnerability timers, drops the effects, then removes the unit through the unit
	/// manager before the base death handling.
	/// </summary>
	public override void ForceDie() {
		unitObject.SetBool("Unbeatable", false);

		SetAttack(false);

		// 만약 무기의 오브젝트를 가지고 있다면, 부모를 끊어준다.(추가 무기 전용)
		if (m_mainWeapon != null) {
			for (int i = 0; i < m_mainWeapon.projectileSlotData.Length; i++) {
				if (m_mainWeapon.projectileSlotData[i].slot == null)
					continue;

				if (m_mainWeapon.projectileSlotData[i].slot.childCount <= 0)
					continue;

				while (m_mainWeapon.projectileSlotData[i].slot.childCount > 0) {
					m_mainWeapon.projectileSlotData[i].slot.GetChild(0).parent = null; 
				}
			}
		}

		if (m_upgradeParts != null)
			m_upgradeParts.unitObj.SetBool("Unbeatable", false);
		
		if (m_subWeapon != null) {
			for (int i = 0; i < m_subWeapon.Length; i++) {
				if (m_subWeapon[i] == null)
					continue;

				m_subWeapon[i].Release();
			}
		}

		// Cleared so the next SetStarBuff on respawn builds new sub weapons.
		m_subWeapon = null;
		
		m_unbeatable = false;
		m_unbeatableTime = 1.5f;
		UnbeatableBySkill = false;
		m_unbeatableTimeBySkill = 2.5f;
		m_actUnbeatableBlink = false;

		EffectRelease ();

		unitManagerInstance.Remove(unitType, null, true);
		
		ForceDieCharacter ();
	}

	/**
	 * 공격 여부 설정
	 */
	public void SetAttack(bool attack) {
		m_isAttack = attack;
		m_isAttackAni = attack;
		
		if (m_mainWeapon != null) {
			m_mainWeapon.Equiped = attack;
		}
		
		if (m_subWeapon != null) {
			for (int i = 0; i < m_subWeapon.Length; i++) {
				if (m_subWeapon[i] == null)
					continue;
				
				m_subWeapon[i].SetAttack(attack);
			}
		}

		if (unitControlManagerInstance != null && unitControlManagerInstance.AddWeapon != null) {
			unitControlManagerInstance.AddWeapon.SetAttack(attack);
		}
	}
	
	/**
	 * 메인 캐릭터에서 서브부대의 공격 여부 설정 
	 */
	public void SubWeaponSetAttact(bool attack) {
		if (m_subWeapon == null)
			return;
		
		for (int i = 0; i < m_subWeapon.Length; i++) {
			if (m_subWeapon[i] == null)
				continue;
			
			m_subWeapon[i].SetAttack(attack);
		}
	}
	
	/**
	 * 스킬 발사
	 */
	public void UseMainSkill() {
		// Turns off the body collider for the skill, and ChangeCharacterSkillAnim(false) turns it
		// back on. All projectiles are removed right after the skill starts.
		if (m_skill == null)
			return;

		if (collisionCollider != null)
			collisionCollider.enabled = false;
		
		UseSkill(m_skill);
		unitManagerInstance.RemoveAllProjectile ();
	}
	
	/**
	 * 지정한 이름의 에니메이션 실행.
	 */
	public void SetAnimation(string name) {
		if (unitObject == null)
			return;
		
		unitObject.SetTrigger(name);
	}

	/**
	 * 외부에서 웨폰 변경.
	 */
	public void ChangeMainWeapon(string weaponName, float weaponSpeed) {
		Weapon.WeaponData wData 	= new Weapon.WeaponData();
		wData.prefabName			= weaponName;
		wData.level					= GetGameInfo.level;
		wData.fireSpeed				= weaponSpeed;
		wData.ownerUnit				= this;
		wData.shotType				= (eWeaponShotType)m_characterInfo.ShotType;
	
		if (wData.shotType == eWeaponShotType.SKIP) {
			wData.shotCount			= m_characterInfo.ShotCount[GetGameInfo.level - 1];
			wData.skipTime			= m_characterInfo.SkipTime[GetGameInfo.level - 1];
		}
		else if (wData.shotType == eWeaponShotType.CONTINUE) {
			wData.shotCount			= 0;
			wData.skipTime			= 0;
		}
			
		if (m_mainWeapon != null) {
			m_mainWeapon.Release();
			Destroy(m_mainWeapon.gameObject);
			m_mainWeapon			= gameObject.AddComponent<Weapon> ();
		}
		
		m_mainWeapon = unitManagerInstance.CreateWeapon(wData);
		if (m_mainWeapon == null)
			return;

		m_mainWeapon.gameObject.transform.parent 		= mainWeaponSlot;
		m_mainWeapon.gameObject.transform.localPosition	= Vector3.zero;
		m_mainWeapon.Equiped							= m_isAttack;
	}
	
	/**
	 * 무기 레벨 변경 
	 */
	public void ChangeWeaponLevel(int level) {
		if (m_mainWeapon == null)
			return;
		if (level <= 0)
			return;

		UpdateCharacterInfo(true);

		m_mainWeapon.Equiped = false;

		m_mainWeapon.WeaponInfo.level			= level;
		
		if (m_mainWeapon.WeaponInfo.shotType == eWeaponShotType.SKIP) {
			m_mainWeapon.WeaponInfo.shotCount  	= m_characterInfo.ShotCount[level - 1];
			m_mainWeapon.WeaponInfo.skipTime  	= m_characterInfo.SkipTime[level - 1];
		}
		else if (m_mainWeapon.WeaponInfo.shotType == eWeaponShotType.CONTINUE) {
			m_mainWeapon.WeaponInfo.shotCount  	= 0;
			m_mainWeapon.WeaponInfo.skipTime  	= 0;
		}
		
		m_mainWeapon.SlotInfoCount 	= m_mainWeapon.actSlotCount[level - 1]; 
		m_mainWeapon.Equiped 		= true;
	}
	
	/**
	 * 캐릭터 레벨 업(스테이지 별로 적용 됨)
	 *
	 */
	public void Upgrade(int level, bool showEffect = true) {
		// Same level bounds as Create. The transform effect and sound only play in the in-game
		// scene and when showEffect is true.
		if (level > m_characterInfo.Life.Count || level > m_characterInfo.AttackPower.Count || level > m_characterInfo.AttackSpeed.Count)
			return;
		if (level <= 0)
			return;
		
		if (dataManagerInstance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE) {
			if (showEffect) {
				m_transformEffectPos = gameObject.transform.position;
				m_transformEffectPos.z -= 400;

				gameSceneManagerInstance.gameSound.PlayOneShotAudio("UI_Upgrade", eSoundType.FX);

				hfEffectManagerInstance.PlayEffect("FX_Transform", true, gameObject.transform, m_transformEffectPos, Vector3.zero, new Vector3(1.5f, 1.5f, 1.5f));
			}
		}

		// Level must be stored before UpdateCharacterInfo, which reads it. ChangeWeaponLevel then
		// refreshes the stats again.
		GetGameInfo.level 			= level;
		UpdateCharacterInfo(true);
		ChangeWeaponLevel(level);
		
		if (m_upgradeParts != null)
			m_upgradeParts.TransForm(level);
		
		if (unitControlManagerInstance != null && unitControlManagerInstance.AddWeapon != null)
			unitControlManagerInstance.AddWeapon.Upgrade(level);
	}
	
	/**
	 * @brief 캐릭터 유닛을 해제합니다.(파츠 후 )
	 */
	public override void Release() {
		base.Release ();
		
		m_characterInfo	= null;
		m_upgradeParts 	= null;
		
		if (unitControlManagerInstance.AddWeapon != null) {
			unitControlManagerInstance.AddWeapon.Release();
		}
		unitControlManagerInstance.AddWeapon = null;
		
		if (m_subWeapon != null) {
			for (int i = 0; i < m_subWeapon.Length; i++) {
				if (m_subWeapon[i] == null)
					continue;
				
				m_subWeapon[i] = null;
			}
		}
		m_subWeapon = null;
		
		FXStarWing_Instance = null;
		
		if (m_mainWeapon != null) {
			m_mainWeapon.Release ();
		}

		EffectRelease ();
	}
	
	/// <summary>
	/// Plays the explosion and sets ActSkill in the state machine before handing control to the
	/// unit control manager.
	/// </summary>
	public void GameOver() {
		hfEffectManagerInstance.PlayEffect("Explosion", true, null, gameObject.transform.position, Vector3.zero, Vector3.one);
		
		gameSceneManagerInstance.gameSound.PlayAudio ("Explosion1", false, eSoundType.FX);
		
		stateMachine.SetBoolValue ("ActSkill".GetHashCode(), true);
		
		unitControlManagerInstance.GameOver();
	}
	
	/// <summary>
	/// Runs while a hit flash is active. It fires the camera "Shaking" trigger every frame and,
	/// once 0.2 seconds have passed, stops the spark effect and clears the hit image and face UI.
	/// </summary>
	private void CheckShowHitEffect() {
		if (!m_showHitEffect)
			return;

		if (unitControlManagerInstance.cameraAnimator != null) {
			unitControlManagerInstance.cameraAnimator.SetTrigger("Shaking");
		}
		
		m_showHitEffectTime -= GameTimer.smoothDeltaTime;
		if (m_showHitEffectTime <= 0) {
			if (m_hitEffect != null) {
				hfEffectManagerInstance.StopEffect(m_hitEffect);
				m_hitEffect = null;
			}

			m_showHitEffectTime  = 0.2f;
			m_showHitEffect = false;

			unitControlManagerInstance.ShowHitEffectImg (false);
			unitControlManagerInstance.CurrentCharacterFaceUIHit (cutInIndex - 1, false);
		}
	}

	/// <summary>
	/// Counts down the 1.5 second hit window started by HarmDamage or Respawn, turning on the
	/// "Unbeatable" animator flag on the first frame and off at the end. HarmDamage tests
	/// m_unbeatable to ignore hits in between.
	/// </summary>
	private void CheckUnbeatable () {
		if (!m_unbeatable)
			return;
		
		if (!m_actUnbeatableBlink) {
			unitObject.SetBool("Unbeatable", true);
			
			if (m_upgradeParts != null)
				m_upgradeParts.unitObj.SetBool("Unbeatable", true);
			
			m_actUnbeatableBlink = true;
		}

		m_unbeatableTime -= GameTimer.smoothDeltaTime;
		if (m_unbeatableTime <= 0) {
			unitObject.SetBool("Unbeatable", false);
			
			if (m_upgradeParts != null)
				m_upgradeParts.unitObj.SetBool("Unbeatable", false);
			
			m_unbeatable = false;
			m_unbeatableTime = 1.5f;
			m_actUnbeatableBlink = false;
		}
	}

	/// <summary>
	/// Same pattern for the 2.5 second window set through UnbeatableBySkill. It shares the blink
	/// marker with the hit window.
	/// </summary>
	private void CheckUnbeatableBySkill() {
		if (!UnbeatableBySkill)
			return;

		if (!m_actUnbeatableBlink) {
			unitObject.SetBool("Unbeatable", true);
			
			if (m_upgradeParts != null)
				m_upgradeParts.unitObj.SetBool("Unbeatable", true);

			m_actUnbeatableBlink = true;
		}

		// 체크는 계속함.
		m_unbeatableTimeBySkill -= GameTimer.smoothDeltaTime;
		if (m_unbeatableTimeBySkill <= 0) {
			unitObject.SetBool("Unbeatable", false);

			if (m_upgradeParts != null)
				m_upgradeParts.unitObj.SetBool("Unbeatable", false);

			UnbeatableBySkill = false;
			m_unbeatableTimeBySkill = 2.5f;
			m_actUnbeatableBlink = false;
		}
	}

	/// <summary>
	/// Base update work runs before the character's own timers. Stun, hit flash and invulnerability
	/// are all counted here with GameTimer.smoothDeltaTime.
	/// </summary>
	void Update() {
		PrevUpdate();
		PostUpdate();

		CheckStun();
		CheckShowHitEffect();
		CheckUnbeatable();
		CheckUnbeatableBySkill();
	}
}
