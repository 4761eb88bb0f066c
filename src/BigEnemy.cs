/*
 * Drives a large pooled enemy. Create or ReUse reads per-level stats from an ST_BIG_ENEMY row,
 * initialises the base unit, publishes flags, callbacks and paths to the state machine, builds or
 * resets slot-mounted weapons and applies the enemy's skill. It then leaves the object hidden
 * until Show(true) is called. The state machine calls back into CallUseSkill, UseSkillend and
 * CallTransform, and it reads the Move, UseSkill, startTransform and Die flags that this class
 * writes under string-hash keys. Damage from hits or from contact with the main character leads,
 * through an optional one-second blinking death, to ForceDie, which grants experience and score,
 * drops items and hands off to the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 거대몬스터
/// </summary>
public class BigEnemy : BaseUnit
{
	#region Data class
	/// <summary>
	/// Per-weapon settings. The shotCount, skipTime and atkSpeed arrays are indexed by unit level
	/// minus one, so entry 0 serves level 1.
	/// </summary>
	[Serializable] public struct BigEnemyWeaponInfo
	{
		public string weaponPrefabName;
		public eWeaponShotType shotType;
		/// <summary>
		/// Read only for SKIP weapons. An array shorter than the level leaves the weapon's own
		/// value unchanged.
		/// </summary>
		public int[] shotCount;
		public float[] skipTime;
		/// <summary>
		/// When this array is empty, the fire speed comes from the enemy row's AttackSpeed for the
		/// same level instead.
		/// </summary>
		public float[] atkSpeed;
		public Transform slot;
		/// <summary>
		/// Filled by MakeWeapon. The code writes it through the array element
		/// (bigEnemyWeaponInfo[i].weapon), because copying the struct into a local would lose the
		/// assignment.
		/// </summary>
		public Weapon weapon;
		/// <summary>
		/// Skill weapons are skipped by ControlMainWeapon but are still switched by SetFire.
		/// </summary>
		public bool isSkill;

		public string animName;
		public string attackAnimName;
	}

	[Serializable] public struct TransformAniInfo
	{
		/// <summary>
		/// When true, SetStateMachine hands CallTransform to the FSM, and TransfromTimer clears
		/// startTransform once transformAniTime seconds have passed.
		/// </summary>
		public bool hasTransformAni;
		public string transformAniName;
		public float transformAniTime;
	}
	#endregion

	private DataTable.ST_BIG_ENEMY enemyInfo = null;
	/// <summary>
	/// 몬스터의 정보.(실행데이터) 
	/// </summary>
	public DataTable.ST_BIG_ENEMY EnemyInfo { get { return enemyInfo; } set { enemyInfo = value; } }

	public string[] bigEnemyAIName;
	public BigEnemyWeaponInfo[] bigEnemyWeaponInfo;
	public int[] skillIndex;
	public Transform[] boosterSlot;
	public string explosionEffect;
	public bool checkCollider;
	public EnemyLifeUI lifeUI = null;
	public TransformAniInfo transformAniInfo;

	public bool hasDieAnim = false;
	public string dieAnimName;

	/// <summary>
	/// Set by HarmDamage when a unit with a die animation reaches zero life. DieAnimation then
	/// counts dieTime down and calls ForceDie.
	/// </summary>
	private bool isDying = false;
	private float dieTime = 1.0f;
	/// <summary>
	/// Interval between hit-colour toggles during the dying blink. InitData and DieAnimation both
	/// reset it to the same 0.03 seconds.
	/// </summary>
	private float blinkTime = 0.03f;
	private bool blinkOn = false;
	/// <summary>
	/// 스킬.
	/// </summary>
	private DataTable.ST_SKILL skill = null;
	public DataTable.ST_SKILL Skill { get { return skill; } set { skill = value; } }

	private bool useSkill = false;
	public bool BUseSkill { get { return useSkill; } set { useSkill = value; } }

	/// <summary>
	/// 체력 
	/// </summary>
	private int life = 0;
	/// <summary>
	/// 이동 
	/// </summary>
	private bool move = true;
	/// <summary>
	/// 이동 
	/// </summary>
	public bool Move { get { return move; } set { move = value; } }
	/// <summary>
	/// 경로 탐색 일시정지 시간.
	/// </summary>
	private float pathPauseTime = 0f;
	private float transformTimer = 0.0f;
	private float skillActTimer = 0.0f;
	private bool startTransform = false;
	private bool isShown = false;
	public FSM.PathSystem pathSystem = null;
	/// <summary>
	/// 경로 탐색 일시정지 
	/// </summary>
	private bool pathMovePause = false;
	public bool PathMovePause { get { return pathMovePause; } set { pathMovePause = value; } }
	/// <summary>
	/// Last contact damage dealt to the main character, taken from attackPower.
	/// </summary>
	private int contactDamage = 0;
	/// <summary>
	/// Items created ahead of time by PreMakeDropItem and released at the death position by
	/// MakeDropItem.
	/// </summary>
	private Queue<Item> dropItemQueue = new Queue<Item>();
	private Effect boosterEffect = null;

	private string boosterEffectName = "EnemyBooster";
	/// <summary>
	/// Captured after Create and ReUse so that ReUse can put back the property value after Init.
	/// </summary>
	private eUnitProperty savedProperty;
	private int lastSkillIndex = 0;

	private Vector2 prevPosition;
	private Vector2 nextPosition;
	private float waitTime = 0;
	/// <summary>
	/// True while a SetPathMovePause countdown is running. PathMovePause itself stays true until
	/// the countdown ends and no skill is active.
	/// </summary>
	private bool pathPauseActive = false;
	
	/// <summary>
	/// 데이터 초기화 
	/// </summary>
	private void InitData()
	{
		// 공용 데이터 초기화 
		InitInstance();

		// enemyInfo is replaced by Create straight afterwards, but ReUse keeps the existing row,
		// so this only creates an empty row when none has been assigned yet.
		if (EnemyInfo == null)
			enemyInfo = new DataTable.ST_BIG_ENEMY();

		if (dropItemQueue == null)
			dropItemQueue = new Queue<Item>();

		// Every timer and flag goes back to its starting value so that a pooled instance starts
		// clean on each ReUse.
		life = 0;
		waitTime = 0;
		skillActTimer = 0;
		transformTimer = 0;
		startTransform = false;
		isShown = false;
		isDying = false;
		dieTime = 1.0f;
		blinkTime = 0.03f;
		blinkOn = false;
		PathMovePause = false;

		pathPauseTime = 0f;
		pathPauseActive = false;
	}

	/// <summary>
	/// 생성 
	/// </summary>
	/// <param name="createData"></param>
	public void Create(DataTable.ST_BIG_ENEMY createData, int level = 1)
	{
		// 해당 실행 데이터 초기화 
		InitData();

		// 생성 정보 설정 
		enemyInfo = createData;
		unitType = eUnitType.BIG_ENEMY;
		
		// 체력 설정.(스테이지 단계 레벨의 참조를 받는다.)
		life = 0;
		// Life scales with the stage count by 5 percent per stage. For example, Life[0] = 1000 at
		// stage 4 gives 1000 + 4 × 0.05 × 1000 = 1200, truncated to int.
		if (EnemyInfo.Life != null)
		{
			if (EnemyInfo.Life.Count > level - 1)
				life = (int)(EnemyInfo.Life[level - 1] + (stageManagerInstance.StageCount * 0.05f * EnemyInfo.Life[level - 1]));
		}

		// 기본 데이터 설정 
		GameInfo gameInfo = new GameInfo();
		gameInfo.level = level;
		gameInfo.life = life;

		if (EnemyInfo.AttackPower != null)
			if (EnemyInfo.AttackPower.Count > level - 1)
				gameInfo.attackPower = EnemyInfo.AttackPower[level - 1];

		if (EnemyInfo.AttackSpeed != null)
			if (EnemyInfo.AttackSpeed.Count > level - 1)
				gameInfo.attackSpeed = EnemyInfo.AttackSpeed[level - 1];

		// The AI name is chosen per level. When no name exists for this level, aiName keeps its
		// previous value.
		if (bigEnemyAIName != null && bigEnemyAIName.Length >= level)
		{
			aiName = bigEnemyAIName[level - 1];
		}

		// Init must run before SetStateMachine and MakeWeapon, because both read aiName or
		// GetGameInfo.level.
		Init(gameInfo);

		SetStateMachine();

		// 무기 세팅 
		MakeWeapon();

		// SetSkill may start the body-rush trigger timer, so it follows weapon setup.
		SetSkill();

		// Booster effects are created once here. ReUse only hides or shows the slots again.
		MakeBooster(boosterEffectName);
		ShowBooster(false);
		SetFire(false);
		// Recorded after skill setup, so a property change made by the skill is part of what ReUse
		// restores.
		savedProperty = property;

		if (lifeUI != null)
		{
			lifeUI.Init(life);
			lifeUI.SetHP(life);
		}
		
		// 생성시 상태는 false 로 초기화 한다.
		Show(false);
	}

	/// <summary>
	/// 재사용 
	/// </summary>
	/// <param name="level"></param>
	public void ReUse(int level = 1)
	{
		// 캐릭터를 재사용 하기 위해 활성화 시켜준다.
		this.gameObject.SetActive(true);

		// 데이터 초기화 
		InitData();

		// 체력 설정.(스테이지 단계 레벨의 참조를 받는다.)
		life = 0;
		if (EnemyInfo.Life != null)
		{
			if (EnemyInfo.Life.Count > level - 1)
				life = (int)(EnemyInfo.Life[level - 1] + (stageManagerInstance.StageCount * 0.05f * EnemyInfo.Life[level - 1]));
		}

		// 기본 데이터 설정 
		GameInfo gameInfo = new GameInfo();
		gameInfo.level = level;
		gameInfo.life = life;

		if (EnemyInfo.AttackPower != null)
			if (EnemyInfo.AttackPower.Count > level - 1)
				gameInfo.attackPower = EnemyInfo.AttackPower[level - 1];

		if (EnemyInfo.AttackSpeed != null)
			if (EnemyInfo.AttackSpeed.Count > level - 1)
				gameInfo.attackSpeed = EnemyInfo.AttackSpeed[level - 1];

		Init(gameInfo);
		// Restores the property recorded at the end of Create or of the previous ReUse, after Init
		// has run.
		property = savedProperty;
		SetStateMachine();

		// 무기 세팅 
		ResetWeapon();			// 부품만 재사용

		SetSkill();

		ShowBooster(false);
		Show(false);
		SetFire(false);

		// ReUse fills the drop queue here. Create does not call PreMakeDropItem.
		PreMakeDropItem();
		savedProperty = property;

		if (lifeUI != null)
		{
			lifeUI.Init(life);
			lifeUI.SetHP(life);
		}
	}

	/// <summary>
	/// Writes the initial blackboard values the FSM reads. It does nothing when there is no state
	/// machine or when aiName names no state group in it. Keys are string hash codes, so the FSM
	/// side must use the same strings.
	/// </summary>
	void SetStateMachine()
	{
		if (stateMachine == null)
			return;

		if (stateMachine.FindStateGroup(aiName) == null)
			return;

		stateMachine.SetBoolValue("Move".GetHashCode(), move);
		stateMachine.SetBoolValue("UseSkill".GetHashCode(), useSkill);

		// CallUseSkill is offered only when skill ids are configured in skillIndex.
		if (skillIndex != null)
		{
			if (skillIndex.Length > 0)
			{
				// 스킬 구간에서 사용할 메서드 콜 함수 전달
				stateMachine.SetObjectValue("CallUseSkill".GetHashCode(), new FSM.MethodCallAction.OnMethodHandler(CallUseSkill));
			}
		}

		if (transformAniInfo.hasTransformAni)
		{
			stateMachine.SetObjectValue("CallTransform".GetHashCode(), new FSM.MethodCallAction.OnMethodHandler(CallTransform));
			stateMachine.SetBoolValue("startTransform".GetHashCode(), startTransform);
		}

		stateMachine.SetBoolValue("Die".GetHashCode(), false);

		// Each path is stored under its own hash key so that FSM states can look it up by name.
		if (pathSystem != null)
		{
			for (int i = 0; i < pathSystem.pathIndexList.Count; ++i)
			{
				FSM.Path path = pathSystem.GetPath(i);
				stateMachine.SetObjectValue(path.key.hashKey, path);
			}
		}
	}

	/// <summary>
	/// 무기 만들기. 
	/// </summary>
	void MakeWeapon()
	{
		// For every entry with a prefab name, builds a Weapon through the unit manager, parents it
		// to the entry's slot at local zero and leaves it unequipped, so that nothing fires until
		// SetFire or ControlMainWeapon.
		if (bigEnemyWeaponInfo == null)
			return;

		if (bigEnemyWeaponInfo.Length <= 0)
			return;

		for (int i = 0; i < bigEnemyWeaponInfo.Length; ++i)
		{
			if (string.IsNullOrEmpty(bigEnemyWeaponInfo[i].weaponPrefabName))
				continue;

			// 무기 정보 설정 
			Weapon.WeaponData weaponData = new Weapon.WeaponData();
			weaponData.prefabName = bigEnemyWeaponInfo[i].weaponPrefabName;

			if (bigEnemyWeaponInfo[i].weapon == null)
				bigEnemyWeaponInfo[i].weapon = gameObject.AddComponent<Weapon>();

			weaponData.level = GetGameInfo.level;
			weaponData.shotType = bigEnemyWeaponInfo[i].shotType;
			if (bigEnemyWeaponInfo[i].atkSpeed.Length <= 0)
				weaponData.fireSpeed = EnemyInfo.AttackSpeed[GetGameInfo.level - 1];
			else
				weaponData.fireSpeed = bigEnemyWeaponInfo[i].atkSpeed[GetGameInfo.level - 1];
			weaponData.ownerUnit = this;

			// SKIP weapons take per-level burst sizes and pauses. CONTINUE weapons have both
			// values zeroed.
			if (weaponData.shotType == eWeaponShotType.SKIP)
			{
				if (bigEnemyWeaponInfo[i].shotCount != null)
				{
					if (bigEnemyWeaponInfo[i].shotCount.Length > GetGameInfo.level - 1)
						weaponData.shotCount = bigEnemyWeaponInfo[i].shotCount[GetGameInfo.level - 1];
				}

				if (bigEnemyWeaponInfo[i].skipTime != null)
				{
					if (bigEnemyWeaponInfo[i].skipTime.Length > GetGameInfo.level - 1)
						weaponData.skipTime = bigEnemyWeaponInfo[i].skipTime[GetGameInfo.level - 1];
				}
			}
			else if (weaponData.shotType == eWeaponShotType.CONTINUE)
			{
				weaponData.shotCount = 0;
				weaponData.skipTime = 0f;
			}

			// The weapon returned by CreateWeapon replaces whatever the entry held before.
			bigEnemyWeaponInfo[i].weapon = unitManagerInstance.CreateWeapon(weaponData);

			// A failed creation leaves this entry without a weapon, and every later loop skips it.
			if (bigEnemyWeaponInfo[i].weapon == null)
				continue;

			bigEnemyWeaponInfo[i].weapon.gameObject.transform.parent = bigEnemyWeaponInfo[i].slot;
			bigEnemyWeaponInfo[i].weapon.gameObject.transform.localPosition = Vector3.zero;

			// 공격 애니메이션
			bigEnemyWeaponInfo[i].weapon.AttackAniName = bigEnemyWeaponInfo[i].attackAnimName;

			// 무기 장착 
			bigEnemyWeaponInfo[i].weapon.Equiped = false;
		}
	}

	/// <summary>
	/// Meant to run as a coroutine during loading. LoadingStep is raised on entry and lowered at
	/// the end, so loading counts as unfinished while projectile resources are still loading.
	/// </summary>
	public IEnumerator PreCreateProjectileCoroutine()
	{
		if (GameSceneManager.Instance != null)
			GameSceneManager.Instance.LoadingStep += 1;

		if (bigEnemyWeaponInfo != null && bigEnemyWeaponInfo.Length > 0)
		{
			for (int i = 0; i < bigEnemyWeaponInfo.Length; i++)
			{
				if (bigEnemyWeaponInfo[i].weapon == null || bigEnemyWeaponInfo[i].weapon.projectileSlotData == null)
					continue;

				for (int j = 0; j < bigEnemyWeaponInfo[i].weapon.projectileSlotData.Length; j++)
				{
					for (int k = 0; k < bigEnemyWeaponInfo[i].weapon.projectileSlotData[j].projectilePrefabName.Length; k++)
					{
						// Prefabs already in the projectile pool are skipped, so a name shared by
						// several slots is loaded once.
						if (unitManagerInstance.IsInProjectilePool(bigEnemyWeaponInfo[i].weapon.projectileSlotData[j].projectilePrefabName[k].GetHashCode()) != null)
							continue;

						Projectile.InitData initData = new Projectile.InitData();
						initData.prefabName = bigEnemyWeaponInfo[i].weapon.projectileSlotData[j].projectilePrefabName[k];
						int count = bigEnemyWeaponInfo[i].weapon.prcreateProjectileCount;
						if (count <= 0)
							count = 1;

						// 투사체 미리 만들기 
						unitManagerInstance.LoadProjectileResource(initData.prefabName);
					}

					// Yields one frame after each projectile slot, spreading the resource loads
					// over several frames.
					yield return 0;
				}
			}
		}

		if (GameSceneManager.Instance != null)
			GameSceneManager.Instance.LoadingStep -= 1;
	}

	/// <summary>
	/// 무기 재사용 
	/// </summary>
	void ResetWeapon()
	{
		// Writes the current level's fire speed, delay, animation and SKIP values back into
		// weapons built earlier. Entries without a weapon are skipped.
		if (bigEnemyWeaponInfo == null)
			return;

		if (bigEnemyWeaponInfo.Length <= 0)
			return;

		for (int i = 0; i < bigEnemyWeaponInfo.Length; ++i)
		{
			if (bigEnemyWeaponInfo[i].weapon == null)
				continue;

			if (bigEnemyWeaponInfo[i].atkSpeed.Length <= 0)
				bigEnemyWeaponInfo[i].weapon.WeaponInfo.fireSpeed = EnemyInfo.AttackSpeed[GetGameInfo.level - 1];
			else
				bigEnemyWeaponInfo[i].weapon.WeaponInfo.fireSpeed = bigEnemyWeaponInfo[i].atkSpeed[GetGameInfo.level - 1];
			// Restores the base fire delay the weapon recorded, so that a changed delay does not
			// carry over into the next life.
			bigEnemyWeaponInfo[i].weapon.fireDelayTime = bigEnemyWeaponInfo[i].weapon.OrignFireDelayTime;
			bigEnemyWeaponInfo[i].weapon.AttackAniName = bigEnemyWeaponInfo[i].attackAnimName;

			if (bigEnemyWeaponInfo[i].weapon.WeaponInfo.shotType == eWeaponShotType.SKIP)
			{
				if (bigEnemyWeaponInfo[i].shotCount != null)
				{
					if (bigEnemyWeaponInfo[i].shotCount.Length > GetGameInfo.level - 1)
						bigEnemyWeaponInfo[i].weapon.WeaponInfo.shotCount = bigEnemyWeaponInfo[i].shotCount[GetGameInfo.level - 1];
				}

				if (bigEnemyWeaponInfo[i].skipTime != null)
				{
					if (bigEnemyWeaponInfo[i].skipTime.Length > GetGameInfo.level - 1)
						bigEnemyWeaponInfo[i].weapon.WeaponInfo.skipTime = bigEnemyWeaponInfo[i].skipTime[GetGameInfo.level - 1];
				}
			}
			bigEnemyWeaponInfo[i].weapon.WeaponInfo.level = GetGameInfo.level;

			// The number of active projectile slots follows the level through actSlotCount[level -
			// 1].
			bigEnemyWeaponInfo[i].weapon.SlotInfoCount = bigEnemyWeaponInfo[i].weapon.actSlotCount[GetGameInfo.level - 1];

			bigEnemyWeaponInfo[i].weapon.Equiped = false;
		}
	}

	/// <summary>
	/// 스킬 설정.
	/// </summary>
	void SetSkill()
	{
		// 스킬 설정 
		if (EnemyInfo.SkillIndex > 0)
		{
			// A SkillIndex of zero or less means the enemy has no passive skill.
			skill = dataManagerInstance.GetSkillTable(EnemyInfo.SkillIndex);
			if (skill != null)
			{
				InitSkill(skill);

				// A SkillType of 0 is applied at once.
				if (skill.SkillType == 0)
				{
					UseSkillImmediate((eSKILL)skill.SkillState, this);

					// For a trigger body-rush skill, RunTime becomes the delay before
					// ActSkillTimer fires. It is truncated to a whole number, so a RunTime of 2.7
					// becomes 2 seconds.
					if (skill.SkillState == (int)eSKILL.TRIGGER_BODYRUSH)
					{
						SkillActTime = (int)skill.RunTime;
					}
				}
			}
		}
	}

	/// <summary>
	/// 제트기 추진 파티클 만들기. 
	/// </summary>
	void MakeBooster(string boosterName)
	{
		// Plays a non-looping-flagged booster effect under each slot. boosterEffect ends up
		// holding the effect for the last slot, and that is the one ForceDie and ReleaseData stop.
		if (boosterSlot == null)
			return;

		for (int i = 0; i < boosterSlot.Length; ++i)
		{
			// 제트기 마이너스 파티클 이미터 생성.
			boosterEffect = hfEffectManagerInstance.PlayEffect(boosterName, false, boosterSlot[i], boosterSlot[i].position, Vector3.zero, Vector3.one);
		}
	}

	/// <summary>
	/// 아이템 생성 
	/// </summary>
	void PreMakeDropItem()
	{
		// Builds hidden item instances for every ItemIndex entry. Entries whose table row or
		// instance is missing are skipped.
		if (EnemyInfo.ItemIndex.Count <= 0)
			return;

		if (dropItemQueue == null)
			dropItemQueue = new Queue<Item>();

		// A queue that is already filled is kept as it is, so repeated ReUse calls do not create
		// duplicate items.
		if (dropItemQueue.Count > 0)
			return;

		dropItemQueue.Clear();
		for (int i = 0; i < EnemyInfo.ItemIndex.Count; ++i)
		{
			DataTable.ST_ITEM itemData = dataManagerInstance.GetItemTable(EnemyInfo.ItemIndex[i]);

			if (itemData != null)
			{
				Item item = unitManagerInstance.CreateItem(itemData);
				if (item == null)
					continue;

				item.Show(false);
				dropItemQueue.Enqueue(item);
			}
		}
	}

	/// <summary>
	/// Empties the queue, showing each prepared item at the current position. A second call before
	/// the next PreMakeDropItem drops nothing.
	/// </summary>
	void MakeDropItem()
	{
		if (dropItemQueue.Count <= 0)
			return;

		int dropCount = dropItemQueue.Count;
		float dropDelay = 0.01f;
		for (int i = 0; i < dropCount; ++i)
		{
			// Each item gets a drop delay 0.03 larger than the previous one so the items spread
			// out: 0.04, 0.07, 0.10, and so on.
			dropDelay += 0.03f;
			dropItemQueue.Dequeue().ReUse(dropDelay, transform.position);
		}
	}

	/// <summary>
	/// 스킬 콜백 
	/// </summary>
	#region CallBack
	/// <summary>
	/// FSM 에서 호출할 스킬 발동 시점 함수.
	/// </summary>
	public void CallUseSkill()
	{
		if (this.skillIndex == null)
			return;

		if (this.skillIndex.Length <= 0)
			return;

		// UseSkill is raised before the index is checked, so it stays true even when the FSM index
		// is out of range. UseSkillend clears it.
		useSkill = true;
		stateMachine.SetBoolValue("UseSkill".GetHashCode(), useSkill);

		int skillIndex = stateMachine.GetIntValue("skillIndex".GetHashCode());

		if (skillIndex < 0 || skillIndex >= this.skillIndex.Length)
			return;

		DataTable.ST_SKILL skillData = dataManagerInstance.GetSkillTable(this.skillIndex[skillIndex]);
		if (skillData == null)
			return;

		UseSkillImmediate((eSKILL)skillData.SkillState, skillData, this);

		// Stores the table id that was used, not the position in the array.
		lastSkillIndex = this.skillIndex[skillIndex];
	}


	/// <summary>
	/// FSM 에서 호출할 스킬 종료 시점 함수.
	/// </summary>
	public void UseSkillend()
	{
		move = true;
		useSkill = false;
		stateMachine.SetBoolValue("Move".GetHashCode(), move);
		stateMachine.SetBoolValue("UseSkill".GetHashCode(), useSkill);
	}

	/// <summary>
	/// Switches every weapon, including skill weapons, on or off. Equiped is what makes a weapon
	/// fire.
	/// </summary>
	public void SetFire(bool fire)
	{
		if (bigEnemyWeaponInfo == null)
			return;
		
		for (int i = 0; i < bigEnemyWeaponInfo.Length; ++i)
		{
			if (bigEnemyWeaponInfo[i].weapon == null)
				continue;

			bigEnemyWeaponInfo[i].weapon.Equiped = fire;
		}
	}

	/// <summary>
	/// Fires or stops the non-skill weapons at the given positions. For example, index {0, 2} with
	/// fire = true equips weapons 0 and 2 unless they are skill weapons. Positions past the end of
	/// the array are ignored.
	/// </summary>
	public void ControlMainWeapon(int[] index, bool fire, bool allStop = false)
	{
		if (bigEnemyWeaponInfo == null)
			return;

		// While movement is off or life is below zero, the call turns into a full stop of every
		// non-skill weapon.
		if (!move || GetGameInfo.life < 0)
		{
			allStop = true;
			fire = false;
		}

		if (allStop)
		{
			for (int i = 0; i < bigEnemyWeaponInfo.Length; ++i)
			{
				if (bigEnemyWeaponInfo[i].weapon == null)
					continue;

				if (bigEnemyWeaponInfo[i].isSkill)
					continue;

				bigEnemyWeaponInfo[i].weapon.Equiped = false;
			}
		}

		for (int i = 0; i < index.Length; ++i)
		{
			if (index[i] >= bigEnemyWeaponInfo.Length)
				continue;

			if (bigEnemyWeaponInfo[index[i]].weapon == null)
				continue;

			if (bigEnemyWeaponInfo[index[i]].isSkill)
				continue;

			bigEnemyWeaponInfo[index[i]].weapon.Equiped = fire;
		}
	}

	/// <summary>
	/// 보여주기.
	/// </summary>
	/// <param name="show"></param>
	public void Show(bool show)
	{
		gameObject.SetActive(show);
		isShown = show;

		if (this != null)
		{
			move = show;
			useSkill = false;
			stateMachine.SetBoolValue("Move".GetHashCode(), move);
			stateMachine.SetBoolValue("UseSkill".GetHashCode(), useSkill);
		}
	}

	/// <summary>
	/// Turning the state machine off freezes the AI. ActSkillTimer does this before the body rush.
	/// </summary>
	public void EnableAI(bool enable)
	{
		stateMachine.enabled = enable;
	}

	public void ShowBooster(bool show)
	{
		if (boosterSlot == null)
			return;

		for (int i = 0; i < boosterSlot.Length; ++i)
			boosterSlot[i].gameObject.SetActive(show);
	}

	/// <summary>
	/// Pauses path movement for time seconds. PathMovePauseControl counts this down in LateUpdate.
	/// </summary>
	public void SetPathMovePause(float time)
	{
		PathMovePause = true;
		pathPauseTime = time;
		pathPauseActive = true;
	}
	#endregion

	#region Unit process logic
	/// <summary>
	/// 체력 감소.
	/// </summary>
	/// <param name="nDamage"></param>
	public override void HarmDamage(int nDamage)
	{
		// A unit that is already dead ignores further damage, which prevents ForceDie or the die
		// sequence from starting twice.
		if (GetGameInfo.life <= 0)
			return;

		base.HarmDamage(nDamage);
		
		if (lifeUI != null)
		{
			if (!lifeUI.gameObject.activeSelf)
				lifeUI.Show(true);

			lifeUI.SetHP(GetGameInfo.life);
		}
		
		SetHitEffectColor();

		if (GetGameInfo.life <= 0)
		{
			// With a die animation, death is deferred: the FSM Die flag is set and DieAnimation
			// calls ForceDie one second later. Otherwise the enemy dies at once.
			if (hasDieAnim)
			{
				// Only the first lethal hit starts the sequence.
				if (!isDying)
				{
					// 죽는 상태값 변이시 
					if (stateMachine != null)
						stateMachine.SetBoolValue("Die".GetHashCode(), true);

					// 폭발 이펙트
					hfEffectManagerInstance.PlayEffect("Explosion", true, null, transform.position, Vector3.zero, Vector3.one);

					isDying = true;
				}
			}
			else
			{
				ForceDie();
			}
		}
	}

	/// <summary>
	/// 강제적으로 파괴되는 구문 처리.
	/// </summary>
	public override void ForceDie()
	{
		// 무기 발사 중단 
		SetFire(false);

		// Objects under the projectile slots are detached from the enemy, so that changes to the
		// enemy's hierarchy no longer apply to them.
		for (int i = 0; i < bigEnemyWeaponInfo.Length; i++)
		{
			if (bigEnemyWeaponInfo[i].weapon == null)
				continue;

			for (int j = 0; j < bigEnemyWeaponInfo[i].weapon.projectileSlotData.Length; j++)
			{
				if (bigEnemyWeaponInfo[i].weapon.projectileSlotData[j].slot == null)
					continue;

				if (bigEnemyWeaponInfo[i].weapon.projectileSlotData[j].slot.childCount <= 0)
					continue;

				while (bigEnemyWeaponInfo[i].weapon.projectileSlotData[j].slot.childCount > 0)
				{
					bigEnemyWeaponInfo[i].weapon.projectileSlotData[j].slot.GetChild(0).parent = null;
				}
			}
		}

		if (lifeUI != null)
			lifeUI.Show(false);

		// Rewards are read per level. Level 2, for example, uses GainExp[1] and GainScore[1].
		dataManagerInstance.GetInGameData.gainExp += EnemyInfo.GainExp[GetGameInfo.level - 1];

		if (unitControlManagerInstance != null)
			unitControlManagerInstance.SetScore(enemyInfo.GainScore[GetGameInfo.level - 1]);

		stageManagerInstance.CurrentGroup.CurrentNode.PhaseScore += enemyInfo.GainScore[GetGameInfo.level - 1];

		if (boosterEffect != null)
			hfEffectManagerInstance.StopEffect(boosterEffect);
		boosterEffect = null;

		hfEffectManagerInstance.PlayEffect("BigEnemy_Explosion02", true, null, transform.position, Vector3.zero, new Vector3(2.0f, 2.0f, 2.0f));
		gameSceneManagerInstance.gameSound.PlayAudio("Die_BossBigExp", false, eSoundType.FX);
		
		// The enemy's own prepared items drop first. The stage node then makes its own drop at the
		// same position.
		MakeDropItem();

		// 무적 상태를 되돌림.
		ReturnHitEffectColor();

		// 아이템 드랍 
		stageManagerInstance.CurrentGroup.CurrentNode.MakeDropItem(transform.position);

		// The base class finishes the death once effects, rewards and drops have been handled.
		base.ForceDie();
	}

	// 기본 데이터 해제 
	private void ReleaseData()
	{
		// 무기 해제 
		if (bigEnemyWeaponInfo != null)
		{
			// Releases each weapon, returns queued items to the unit manager and stops the
			// booster. The queue is set to null, and InitData recreates it on the next ReUse.
			for (int i = 0; i < bigEnemyWeaponInfo.Length; ++i)
			{
				if (bigEnemyWeaponInfo[i].weapon == null)
					continue;

				bigEnemyWeaponInfo[i].weapon.Release();
			}
		}

		if (dropItemQueue != null)
		{
			while (dropItemQueue.Count > 0)
			{
				// 아이템 큐를 순회하며 반환 처리를 한다.
				Item item = dropItemQueue.Dequeue();
				unitManagerInstance.Remove(eUnitType.ITEM, item, true);
			}
			dropItemQueue.Clear();
		}
		dropItemQueue = null;

		if (boosterEffect != null)
			hfEffectManagerInstance.StopEffect(boosterEffect);

		boosterEffect = null;
	}

	public override void Release()
	{
		// 부모 릴리즈 
		base.Release();

		// 데이터 해제 
		ReleaseData();
	}

	public void ReleaseAll()
	{
		// 부모 릴리즈 
		base.ReleaseAll();

		ReleaseData();
	}
	#endregion

	#region Update logic
	/// <summary>
	/// 스킬 발동 시간 체크.
	/// </summary>
	void ActSkillTimer()
	{
		// Runs only while the enemy is shown, a delay is pending and the TRIGGER_BODYRUSH buff is
		// active.
		if (!isShown || SkillActTime <= 0.0f || !BuffType.Contains(eSKILL.TRIGGER_BODYRUSH))
			return;

		skillActTimer += GameTimer.smoothDeltaTime;
		if (skillActTimer >= SkillActTime)
		{
			// The trigger skill's Arg1[0] holds the id of the skill to start when the delay ends.
			DataTable.ST_SKILL actSkillData = dataManagerInstance.GetSkillTable((int)skill.Arg1[0]);

			if (actSkillData != null)
			{
				// The AI is switched off while the rushing skill takes over.
				EnableAI(false);

				InitSkill(actSkillData);
				UseSkillImmediate((eSKILL)actSkillData.SkillState, actSkillData, this);

				if (actSkillData.SkillState == (int)eSKILL.BODY_RUSH)
				{
					// Rush damage is read per level from Arg2.
					SkillActDamage = (int)actSkillData.Arg2[GetGameInfo.level - 1];
				}
			}

			// Both values are zeroed, so the trigger fires once. Only SetSkill arms it again.
			skillActTimer = 0.0f;
			SkillActTime = 0.0f;
		}
	}

	/// <summary>
	/// Called by the FSM. It stops firing, starts the transform animation trigger and raises
	/// startTransform until TransfromTimer clears it.
	/// </summary>
	void CallTransform()
	{
		if (unitObject == null || !transformAniInfo.hasTransformAni)
			return;

		SetFire(false);

		unitObject.SetTrigger(transformAniInfo.transformAniName);
		startTransform = true;
		stateMachine.SetBoolValue("startTransform".GetHashCode(), startTransform);

		gameSceneManagerInstance.gameSound.PlayAudio("Battleship_DeckOpen", false, eSoundType.FX);
	}

	void TransfromTimer()
	{
		if (!startTransform || unitObject == null || !transformAniInfo.hasTransformAni)
			return;

		transformTimer += GameTimer.smoothDeltaTime;

		// For example, with transformAniTime = 1.5, the flag drops on the first frame where the
		// accumulated time reaches 1.5 seconds.
		if (transformTimer >= transformAniInfo.transformAniTime)
		{
			startTransform = false;
			stateMachine.SetBoolValue("startTransform".GetHashCode(), startTransform);
		}
	}

	/// <summary>
	/// Counts down the one-second dying period and toggles the hit colour every 0.03 seconds, which
	/// gives roughly 33 toggles, before calling ForceDie.
	/// </summary>
	void DieAnimation()
	{
		if (!isDying)
			return;

		dieTime -= GameTimer.smoothDeltaTime;
		blinkTime -= GameTimer.smoothDeltaTime;
		if (dieTime <= 0.0f)
		{
			// isDying is cleared before ForceDie, so the sequence cannot run a second time.
			isDying = false;
			ForceDie();
		}
		else
		{
			if (blinkTime < 0.0f)
			{
				if (!blinkOn)
				{
					GetHitEffect.SetHitColor();
					blinkOn = true;
				}
				else
				{
					GetHitEffect.ColorReturn();
					blinkOn = false;
				}

				blinkTime = 0.03f;
			}
		}
	}

	/// <summary>
	/// Once the pause time runs out, movement resumes only if no skill is active. Otherwise the
	/// pause holds, with the time going negative, until UseSkillend clears useSkill.
	/// </summary>
	void PathMovePauseControl()
	{
		if (!pathPauseActive)
			return;

		pathPauseTime -= GameTimer.smoothDeltaTime;
		if (pathPauseTime <= 0f)
		{
			if (!useSkill)
			{
				PathMovePause = false;
				pathPauseActive = false;
			}
			else
			{
				// 공격중일 때는 움직임을 멈춘 채로 기다린다.
			}
		}
	}

	void Update()
	{
		PrevUpdate();
		PostUpdate();
		ActSkillTimer();
	}

	/// <summary>
	/// The hit effect, transform, die and path-pause timers all stop while GameTimer is paused.
	/// </summary>
	void LateUpdate()
	{
		if (GameTimer.Pause)
			return;

		if (GetHitEffect != null)
			GetHitEffect.LateUpdate();

		TransfromTimer();
		DieAnimation();
		PathMovePauseControl();
	}
	#endregion

	#region 충돌

	/// <summary>
	/// Contact with the active main character deals this enemy's attackPower to it, unless that
	/// character is using a skill or is unbeatable.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if (!gameObject.activeSelf)
			return;

		if (other.gameObject.layer == (int)eDefineLayer.NON_TARGET)
			return;

		// 캐릭터 충돌인경우.
		if (other.gameObject.layer == (int)eDefineLayer.MAIN_UNIT
			&& unitControlManagerInstance != null)
		{
			if (unitControlManagerInstance.MainCharacter != null && unitControlManagerInstance.MainCharacter.gameObject.activeSelf == true
				&& unitControlManagerInstance.MainCharacter.ActSkill == false && !unitControlManagerInstance.MainCharacter.Unbeatable)
			{
				// During a body rush, the contact also drains the enemy's whole remaining life, so
				// the rush ends in its death.
				if (BuffType.Contains(eSKILL.BODY_RUSH))
					HarmDamage(GetGameInfo.life);

				if (GetGameInfo == null)
					return;

				contactDamage = (int)GetGameInfo.attackPower;

				unitControlManagerInstance.MainCharacter.HarmDamage(contactDamage);
			}
		}
	}

	/// <summary>
	/// Applies the same contact rules as OnTriggerEnter2D on every physics step while the colliders
	/// overlap, so the damage repeats while the main character stays inside.
	/// </summary>
	void OnTriggerStay2D(Collider2D other)
	{
		if (!gameObject.activeSelf)
			return;

		if (other == null)
			return;

		if (other.gameObject.layer == (int)eDefineLayer.NON_TARGET)
			return;

		if (!other.gameObject.activeSelf)
			return;

		// 캐릭터 충돌인경우.
		if (other.gameObject.layer == (int)eDefineLayer.MAIN_UNIT
			&& unitControlManagerInstance != null)
		{
			if (unitControlManagerInstance.MainCharacter != null && unitControlManagerInstance.MainCharacter.gameObject.activeSelf == true
				&& unitControlManagerInstance.MainCharacter.ActSkill == false && !unitControlManagerInstance.MainCharacter.Unbeatable)
			{
				if (BuffType.Contains(eSKILL.BODY_RUSH))
					HarmDamage(GetGameInfo.life);

				if (GetGameInfo == null)
					return;

				contactDamage = (int)GetGameInfo.attackPower;

				unitControlManagerInstance.MainCharacter.HarmDamage(contactDamage);
			}
		}
	}
	#endregion
}
