/*
 * Runs one game unit's lifecycle on top of a StateMachine component. Init pushes the unit's values
 * and callbacks into the state machine under hashed string keys, creates a skill FSM for every
 * type except projectiles and items, and starts an element effect for enemies. Damage goes through
 * HarmDamage, which scales it by CheckShield, lowers gameInfo.life and then lets the buff state
 * react. The skill methods forward to the skill FSM and do nothing when it is absent. The teardown
 * paths share ReleaseData and differ in whether the unit is also removed from UnitManager, so
 * InitInstance must run first to cache the managers they use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FSM;

[RequireComponent(typeof(StateMachine))]
public class BaseUnit : MonoBehaviour
{
	/// <summary>
	/// Current unit state with the arguments given to SetUnitState; ClearUnitState resets it to
	/// NONE with null args.
	/// </summary>
	public struct UnitStateData
	{
		public eUnitState state;
		public object[] arg;
	}
	
	public MovableObject mover = null;
	public StateMachine stateMachine = null;

	public eUnitType unitType = eUnitType.NONE;
	public eUnitProperty property = eUnitProperty.NONE;
	public Renderer materialRenderer;
	/// <summary>
	/// Indexed by (int)eUnitProperty, so the array has one slot for each value below MAXCOUNT.
	/// </summary>
	public Material[] propertyMaterials = new Material[(int)eUnitProperty.MAXCOUNT];
	public float propertyEffectScale = 1.0f;

	public float moveSpeed = 0.0f;

	public string aiName;

	private UnitStateData unitState;
	public UnitStateData UnitState
	{ 
		get
		{ 
			return unitState; 
		} 
	}
	
	/// <summary>
	/// Active buffs, newest first. AddBuff keeps entries unique, and CheckShield looks here for
	/// MAKE_SHIELD.
	/// </summary>
	private LinkedList<eSKILL> buffType = new LinkedList<eSKILL>();
	public LinkedList<eSKILL> BuffType
	{
		get
		{ 
			return buffType; 
		} 
	}
	
	/// <summary>
	/// Created with the object and again in Init if missing; HarmDamage hands it this unit after
	/// each hit.
	/// </summary>
	private BuffState buffState = new BuffState();
	
	public Animator unitObject;
	/// <summary>
	/// Effect names and the playing effect for each property share the eUnitProperty index, and a
	/// slot is nulled once its effect is stopped.
	/// </summary>
	string[] strPropertyEffects = new string[(int)eUnitProperty.MAXCOUNT];
	Effect[] effPropertyEffects = new Effect[(int)eUnitProperty.MAXCOUNT];
	
	
	/// <summary>
	/// Stays null for PROJECTILE and ITEM units, which makes each skill method below a no-op or a
	/// false or null result.
	/// </summary>
	SkillFSM skillStateManager = null;
	
	private HitEffect hitEffect = null;
	public HitEffect GetHitEffect { get { return hitEffect; } }
	
	private GameInfo gameInfo = null;
	public GameInfo GetGameInfo { get { return gameInfo; } set { gameInfo = value; }  }
	

	protected UnitManager unitManagerInstance;
	protected HFEffectManager hfEffectManagerInstance;
	protected UnitControlManager unitControlManagerInstance;
	protected DataManager dataManagerInstance;
	protected GameSceneManager gameSceneManagerInstance;
	protected StageManager stageManagerInstance;
	protected InputManager inputManagerInstance;
	
	protected GameSound gameSound;
	
	#region NORMAL ATTACK
	private float skillActTime;
	public float SkillActTime { get { return skillActTime; } set { skillActTime = value; } }
	
	private int skillActDamage;
	public int SkillActDamage { get { return skillActDamage; } set { skillActDamage = value; } }
	
	/// <summary>
	/// Reset to 0 by Init.
	/// </summary>
	private int nShieldProtectedDamage;
	public int ProtectedDamage { get { return nShieldProtectedDamage; } set { nShieldProtectedDamage = value; } }
	
	private Effect sparkEffect;
	public Effect StunSparkEffect { get {  return sparkEffect; } set { sparkEffect = value; } }
	
	#endregion NORMAL ATTACK
	

	private float fAtkPower;
	public float AtkPower { get { return fAtkPower; } set { fAtkPower = value; } }

	
	#region INIT
	
	/// <summary>
	/// Fills the mover and the state machine from this GameObject only when nothing was assigned in
	/// the Inspector. RequireComponent ensures there is a StateMachine to find.
	/// </summary>
	void Awake()
	{
		if(stateMachine == null) {
			stateMachine = GetComponent<StateMachine>();
		}
		
		if(mover == null) {
			mover = GetComponent<MovableObject>();
		}
	}
	
	/// <summary>
	/// Caches the manager singletons. SetPropertyEffect, SetStun and the release paths dereference
	/// these, so this must run before them.
	/// </summary>
	public void InitInstance()
	{
		unitManagerInstance = UnitManager.Instance;
		hfEffectManagerInstance = HFEffectManager.Instance;
		unitControlManagerInstance = UnitControlManager.Instance;
		dataManagerInstance = DataManager.Instance;
		gameSceneManagerInstance = GameSceneManager.Instance;
		stageManagerInstance = StageManager.Instance;
		inputManagerInstance = InputManager.Instance;
		
		if(gameSound == null && gameSceneManagerInstance != null)
		{
			gameSound = gameSceneManagerInstance.gameSound;
		}
	}
	

	#region OVERLOAD FUNCTION
        
	/// <summary>
	/// Order matters: SetStateMachine creates the AI group before the property and skill setup, and
	/// ClearUnitState runs before anything reads UnitState. The skill FSM and buff state are kept
	/// when Init runs again and are only created when missing, while a projectile or item loses any
	/// skill FSM it had.
	/// </summary>
	public void Init(GameInfo info) 
	{ 
		if (gameObject == null)
			return;
		
		gameInfo = info;

		SetStateMachine();
		ClearUnitState();
		
		if(unitType == eUnitType.ENEMY)
		{
			SetPropertyEffect();
		}

		if(unitType != eUnitType.PROJECTILE && unitType != eUnitType.ITEM)
		{
			if(skillStateManager == null)
			{
				skillStateManager = new SkillFSM();
			}
		}
		else
		{
			skillStateManager = null;
		}
		
		if(buffState == null)
		{
			buffState = new BuffState();
		}
		
		InitHitEffect();
		nShieldProtectedDamage = 0;
	}
	
    #endregion
	
	/// <summary>
	/// Registers CallDisAppear as a state machine callback and adds the AI group. It then publishes
	/// each Path of the group's PathSystem under that path's own hash key, so states can look the
	/// paths up. A group without a PathSystem keeps the callback but gets no paths.
	/// </summary>
	public void SetStateMachineByPath()
	{
		if(aiName == string.Empty)	return;
		
		stateMachine.SetObjectValue("CallDisAppear".GetHashCode(), new MethodCallAction.OnMethodHandler(this.CallDisAppear));
		
		stateMachine.AddGroup(aiName);
		
		StateGroup group = stateMachine.FindStateGroup(aiName);
		PathSystem paths = group.GetComponent<PathSystem>();
		if(paths == null)	return;
		
		for(int i = 0; i < paths.pathIndexList.Count; i++)
		{
			Path path = paths.GetPath(i);
			stateMachine.SetObjectValue(path.key.hashKey, path);
		}
	}
	
	/// <summary>
	/// Creates the hit effect once and binds it to this unit, so repeated Init calls keep the same
	/// instance.
	/// </summary>
	void InitHitEffect()
	{
		if(hitEffect != null)	return;
		
		hitEffect = new HitEffect();
		hitEffect.Owner = this;
		hitEffect.InitColorEffect();
	}
	
	
    // 적의 피격표시용 Render 포인터
	public void SetHitEffectColor()
	{
		if(hitEffect == null)	return;
		hitEffect.SetHitColor();
	}
	public void ReturnHitEffectColor()
	{
		if(hitEffect == null)	return;
		hitEffect.ColorReturn();
	}
	
    /** 리턴 상태에 접어든 후, 다른 유닛을 리턴 시키는 등의
      * 복잡한 elvis 연결관계에서 자신을 해제했을 때,
      * 아무곳에서도 자신의 해제여부를 알 수 없게 되는것을 차단. 
      */
	public void CallDisAppear()
	{
		// Unlike ReleaseData, this path also returns the hit color and clears stun before it wipes
		// state, buffs and skills.
		if(hitEffect != null)
		{
			hitEffect.ColorReturn();
		}
		
		if(CheckUnitState(eUnitState.STUN))
		{
			SetStun(false);
		}

		InitPorpertyEffect();
		ClearUnitState();
		RemoveAllBuff();
		RemoveSkill();
		
		// The object is deactivated before it is removed from UnitManager. HarmDamage checks
		// activeSelf, so no damage lands after this point.
		gameObject.SetActive(false);
		
		// 각 매니저에서 Remove한다.
		unitManagerInstance.Remove(unitType, this, true);
				
		if(gameInfo != null)
		{
			gameInfo.life = 0;
		}
		stateMachine.Release();
	}
	
	void SetStateMachine()
	{
		// Each key below is the hash of a literal name, so states that read Unit, MoveSpeed or
		// Stun must hash the same spelling.
		if(aiName == string.Empty) return;

		// StateMachine에 공통적으로 전달하는부분
		stateMachine.SetMonoValue("Unit".GetHashCode(), this);
		stateMachine.SetFloatValue("MoveSpeed".GetHashCode(), moveSpeed);
		
		if(unitType == eUnitType.ENEMY ||
			unitType == eUnitType.ENEMY_PART ||
			unitType == eUnitType.ENEMY_SUMMON)
		{
			stateMachine.SetBoolValue("Stun".GetHashCode(), false);
			
			// Only enemies that have an element get the ChangeUnitProperty callback.
			if(property > eUnitProperty.NONE)
			{
				stateMachine.SetObjectValue("ChangeUnitProperty".GetHashCode(), new MethodCallAction.OnMethodHandler(this.ChangeUnitProperty));
			}
		}
		
		// GroupName이 없으면 Group를 추가해준다.
		if(stateMachine.FindStateGroup(aiName) == null)
		{
			stateMachine.AddGroup(aiName);
		}
	}
	/// <summary>
	/// 유닛에 설정된 StateMachine에 해당 GroupName이 있는지에 대한 체크 
	/// </summary>
	/// <returns>
	/// 유무 리턴
	/// </returns>
	/// <param name='groupName'>
	/// Group name.
	/// </param>
	bool IsStateMachineGroup(string groupName)
	{
		// A missing state machine counts as no group rather than throwing.
		if(stateMachine == null)
		{
			return false;
		}
		
		if(stateMachine.FindStateGroup(groupName) == null)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Stops each property effect and clears its slot, so a later PlayEffect never leaves an older
	/// effect running on another index.
	/// </summary>
	void InitPorpertyEffect()
	{
		if(effPropertyEffects == null || hfEffectManagerInstance == null)
		{
			return;
		}
		
		for(int i = 0; i < effPropertyEffects.Length; i++)
		{
			hfEffectManagerInstance.StopEffect(effPropertyEffects[i]);
			effPropertyEffects[i] = null;
		}
	}

	/// <summary>
	/// The name table below is filled here and in ChangeUnitProperty, so ResetMaterial depends on
	/// one of them having run for the unit first.
	/// </summary>
	void SetPropertyEffect()
	{
		if(property == eUnitProperty.NONE)
		{
			return;
		}
		
		if(unitObject == null)
		{
			return;
		}
		
		// Any previous effect is stopped first. The name table is then filled, and the effect for
		// the current property is parented to the unit object and placed 50 units lower on z.
		InitPorpertyEffect();

		strPropertyEffects[(int)eUnitProperty.NONE] = string.Empty;
		strPropertyEffects[(int)eUnitProperty.ICE] = "FX_Property_Blue";
		strPropertyEffects[(int)eUnitProperty.HELL] = "FX_Property_Red";
		
		int index = (int)property;
		Vector3 pos = unitObject.transform.position;
		pos.z -= 50.0f;
		
		effPropertyEffects[index] = hfEffectManagerInstance.PlayEffect(
				strPropertyEffects[index],
				false,
				unitObject.transform,
				pos,
				Vector3.zero,
				new Vector3(propertyEffectScale, propertyEffectScale, propertyEffectScale));
	}

	/// <summary>
	/// Scaling applies only to an ENEMY whose buff list holds MAKE_SHIELD and whose skill is the
	/// TRIGGER_SHIELD that raised it. Any other case returns the damage unchanged.
	/// </summary>
	public int CheckShield(int damage)
	{
		// 보호막 쓰는놈이면 데미지 계산을...
		if(buffType.Contains(eSKILL.MAKE_SHIELD) && unitType == eUnitType.ENEMY)
		{
			Enemy enemy = this as Enemy;
			if(enemy == null)	return damage;
			
			if(enemy.Skill == null)	return damage;
			if(enemy.Skill.SkillState != (int)eSKILL.TRIGGER_SHIELD)	return damage;
			
			// The trigger skill's first Arg2 entry selects the skill row whose first Arg2 value is
			// the multiplier. With damage 7 and a multiplier of 0.3, the result 2.1 is truncated
			// to 2.
			DataTable.ST_SKILL skillData = dataManagerInstance.GetSkillTable((int)enemy.Skill.Arg2[0]);
			
			if(skillData == null)	return damage;
			damage = (int)(damage * skillData.Arg2[0]);
		}
		
		return damage;
	}

	#endregion

	/// <summary>
	/// Releases the current state machine, fetches the component again and rebuilds the keys for
	/// the new AI name. An empty name or the current name changes nothing.
	/// </summary>
	public void ChangeStateMachine(string name)
	{
		if(name == string.Empty || name == aiName)
		{
			return;
		}
		
		stateMachine.Release();
		stateMachine = GetComponent<StateMachine>();
		
		this.aiName = name;
		SetStateMachine();
	}
	
	/// <summary>
	/// 처음 시작 능력치와 같은 매터리얼로 내부 속성값은 그대로인 채로 비주얼만 변경을 시켜 주기위한 코드
	/// </summary>
	public void ResetMaterial()
	{
		if((int)property >= (int)eUnitProperty.MAXCOUNT)
		{
			return;
		}
		
		if(property == eUnitProperty.NONE)
		{
			return;
		}
		
		if(propertyMaterials == null)
		{
			return;
		}
		if(propertyMaterials[(int)property] == null)
		{
			return;
		}
		
		if(unitObject == null)
		{
			return;
		}
		
		if(materialRenderer == null)
		{
			return;
		}
		
		// Replays the current property's effect and reapplies its material without changing
		// property itself.
		InitPorpertyEffect();
		
		int index = (int)property;
		Vector3 pos = unitObject.transform.position;
		pos.z -= 50.0f;
		
		effPropertyEffects[index] = hfEffectManagerInstance.PlayEffect(
				strPropertyEffects[index],
				false,
				unitObject.transform,
				pos,
				Vector3.zero,
				new Vector3(propertyEffectScale, propertyEffectScale, propertyEffectScale));
		
		materialRenderer.material = propertyMaterials[index];
		
	}
	
	/// <summary>
	/// Called by the state machine. It reads the target element from the changeProperty int and
	/// rejects 0 and any value at or past MAXCOUNT. For example, with property ICE and
	/// changeProperty holding HELL's index, the ICE effect stops and property becomes HELL. HELL's
	/// material and effect are then applied, and a TagEffect plays at 0.15 scale, 10 units further
	/// along -z.
	/// </summary>
	public void ChangeUnitProperty()
	{
		if((int)property >= (int)eUnitProperty.MAXCOUNT) 
		{
			return;
		}
		
		if(propertyMaterials == null)
		{
			return;
		}
		if(propertyMaterials[(int)property] == null)
		{
			return;
		}
		
		if(unitObject == null)
		{
			return;
		}
		
		if(materialRenderer == null)
		{
			return;
		}
		
		int nIndex = stateMachine.GetIntValue("changeProperty".GetHashCode());
		if(nIndex >= (int)eUnitProperty.MAXCOUNT || nIndex == 0)
		{
			return;
		}
		
		hfEffectManagerInstance.StopEffect(this.effPropertyEffects[(int)property]);
		
		effPropertyEffects[(int)property] = null;        
		
		this.property = (eUnitProperty)nIndex;
		materialRenderer.material = propertyMaterials[nIndex];

		strPropertyEffects[(int)eUnitProperty.NONE] = string.Empty;
		strPropertyEffects[(int)eUnitProperty.ICE] = "FX_Property_Blue";
		strPropertyEffects[(int)eUnitProperty.HELL] = "FX_Property_Red";


		Vector3 pos = unitObject.transform.position;
		pos.z -= 50.0f;
		
		effPropertyEffects[nIndex] = hfEffectManagerInstance.PlayEffect(
				strPropertyEffects[nIndex],
				false,
				unitObject.transform,
				pos,
				Vector3.zero,
				new Vector3(propertyEffectScale, propertyEffectScale, propertyEffectScale));


		pos.z -= 10.0f;
		hfEffectManagerInstance.PlayEffect(
				"TagEffect",
				true,
				unitObject.transform,
				pos,
				Vector3.zero,
				new Vector3(0.15f, 0.15f, 0.15f));		
		
	}
	
	/// <summary>
	/// The speed changes only while the named group exists on this state machine. The new value is
	/// pushed to the MoveSpeed key so that running states see it.
	/// </summary>
	public void ChangeUnitMoveSpeed(string groupName, float speed)
	{
		if(IsStateMachineGroup(groupName) == false) {
			return;
		}
		
		moveSpeed = speed;
		stateMachine.SetFloatValue("MoveSpeed".GetHashCode(), moveSpeed);
	}
	
	/// <summary>
	/// Disabling the StateMachine component stops its Unity updates until Resume turns it back on.
	/// </summary>
	public virtual void Puse()
	{
		stateMachine.enabled = false;
	}

	public virtual void Resume()
	{
		stateMachine.enabled = true;
	}
	
	/// <summary>
	/// The guards run in this order: inactive object, friendly SUBCHARACTER, missing info, already
	/// dead. Shield scaling applies before the subtraction. Life may drop below zero, and the life
	/// check then blocks further hits.
	/// </summary>
	public virtual void HarmDamage(int nDamage)
	{ 
		// 이미 비활성화 됐으면 끄고...
		if(!this.gameObject.activeSelf) return;

		// 아군이면 리턴!
		if(unitType == eUnitType.SUBCHARACTER)
		{
			return;
		}
		
		if(gameInfo == null)	return;
		
		if(gameInfo.life <= 0)	return;
		
		nDamage = CheckShield(nDamage);
		
		gameInfo.life -= nDamage;
		
		// 해당 유닛에게 버프배열을 체크하여 팀버프 갱신 혹은 자신삭제를 체크한다		
		buffState.CheckBuff(this);
	}

	/// <summary>
	/// Shared teardown: stops property effects, clears state, buffs and skills, hides the object,
	/// zeroes life and releases the state machine. It does not touch UnitManager.
	/// </summary>
	void ReleaseData()
	{
		InitPorpertyEffect();
		ClearUnitState();
		RemoveAllBuff();
		RemoveSkill();
		
		gameObject.SetActive(false);
		
		if(gameInfo != null)
		{
			gameInfo.life = 0;
		}
		stateMachine.Release();
	}

	/// <summary>
	/// Does the same as Release except for stopping the stun spark.
	/// </summary>
	public void ForceDieByTimeLimit()
	{
		ReleaseData();
		unitManagerInstance.Remove(unitType, this, true);
	}
	
	// MagicBookUI에 등록된 유닛들 초기화 시키기 위해
	public void ForceDieCharacter()
	{
		// Only clears stun, spark and state and zeroes life. The object stays active and stays
		// registered with UnitManager.
		if(unitType == eUnitType.SUBCHARACTER) {
			return;
		}
		
		if(CheckUnitState(eUnitState.STUN))
		{
			SetStun(false);
		}
		
		if(hfEffectManagerInstance != null)
		{
			hfEffectManagerInstance.StopEffect(sparkEffect);
		}
		StunSparkEffect = null;
		
		ClearUnitState();
		
		if(gameInfo != null)
		{
			gameInfo.life = 0;
		}
	}
	
	public virtual void ForceDie()
	{
		// 다른곳에서 제거하므로 패스
		if(unitType == eUnitType.SUBCHARACTER) {
			return;
		}

		// Counts the kill for the current stage node but clamps it to the created count. With 5
		// created and 5 killed, the increment gives 6, which is then set back to 5.
		if(unitType == eUnitType.ENEMY || unitType == eUnitType.BIG_ENEMY)
		{
			stageManagerInstance.CurrentGroup.CurrentNode.KilledEnemyCount += 1;
			if(stageManagerInstance.CurrentGroup.CurrentNode.CreatedEnemyCount < stageManagerInstance.CurrentGroup.CurrentNode.KilledEnemyCount)
			{// 강제 몹 처리에 따른 몹 집계 유지(생성된 몹 보다 처리한 몹 숫자가 커지는 상황 처리)
				stageManagerInstance.CurrentGroup.CurrentNode.KilledEnemyCount = stageManagerInstance.CurrentGroup.CurrentNode.CreatedEnemyCount;
			}
		}
		
		if(CheckUnitState(eUnitState.STUN))
		{
			SetStun(false);
		}
		
		Release();
	}
	
	/// <summary>
	/// After ReleaseData, removes the unit from UnitManager and stops the stun spark.
	/// </summary>
	public virtual void Release()
	{
		ReleaseData();
		
		// 각 매니저에서 Remove한다.
		unitManagerInstance.Remove(unitType, this, true);
		if(hfEffectManagerInstance != null)
		{
			hfEffectManagerInstance.StopEffect(sparkEffect);
		}
		
		StunSparkEffect = null;
		
		if(stateMachine != null)
		{
			// StateMachine과 연결되어 있는 사용하던 포인터들의 할당을 해제한다.
			stateMachine.Release();
		}	
		
	}
	
	/// <summary>
	/// Runs the same teardown as Release but stays registered in UnitManager. It also drops the
	/// unitObject reference, so the property effect and material methods return early afterwards.
	/// </summary>
	public void ReleaseAll()
	{
		ReleaseData();
		if(hfEffectManagerInstance != null)
		{
			hfEffectManagerInstance.StopEffect(sparkEffect);
		}
		
		StunSparkEffect = null;
		
		if(stateMachine != null)
		{
			// StateMachine과 연결되어 있는 사용하던 포인터들의 할당을 해제한다.
			stateMachine.Release();
		}
        
		unitObject = null;
	}
	
	public void StateMachineRelease()
	{
		if(stateMachine != null)
		{
			stateMachine.Release();
		}
	}

	/// <summary>
	/// The skill is registered in UnitControlManager first. If that registration fails, the FSM
	/// state is not initialized.
	/// </summary>
	public void InitSkill(DataTable.ST_SKILL data)
	{
		if(data == null)	return;
		
		if(unitControlManagerInstance.AddSkillToDic(data) == false)
		{
			return;
		}
		
		if(skillStateManager == null)	return;
		
		skillStateManager.InitState((eSKILL)data.SkillState);
	}

	public void InitSkill(eSKILL state)
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.InitState(state);
	}
	
	/// <summary>
	/// 상태를 넘긴다. Additive 실행이 되며 동일한
	/// </summary>
	/// <param name='skill'>
	/// 상태 정보
	/// </param>
	public void UseSkill(DataTable.ST_SKILL skill)
	{
		// Passes the whole table row as the state argument, so skill must not be null.
		if(skillStateManager == null)	return;
		skillStateManager.AddState((eSKILL)skill.SkillState, skill);
	}
	
	public void UseSkill(eSKILL state, params object[] arg)
	{
		if(skillStateManager == null)	return;
		skillStateManager.AddState(state, arg);
	}

	/// <summary>
	/// SkillController에 있는 인덱스로 스킬을 사용한다.(아군 전용)
	/// </summary>
	/// <param name="index">
	/// 스킬 인덱스.
	/// </param>
	public void UseSkill(int index)
	{
		// Fetches the skill row by index twice: once to check that it exists and once to use it.
		if(unitControlManagerInstance.GetSkill(index) == null) return;
		
		if(skillStateManager == null)	return;
		
		UseSkill(unitControlManagerInstance.GetSkill(index));
	}
	
	public void UseSkillImmediate(eSKILL state, params object[] arg)
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.AddStateImmediate(state, arg);
	}
	
	public void UseSkillImmediate(DataTable.ST_SKILL skill)
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.AddStateImmediate((eSKILL)skill.SkillState, skill);
	}
	
	public void UseSkillImmediate(int index)
	{
		if(unitControlManagerInstance.GetSkill(index) == null) return;
		
		if(skillStateManager == null)	return;
		
		UseSkillImmediate(unitControlManagerInstance.GetSkill(index));
	}

	public bool IsExists(eSKILL state)
	{
		if(skillStateManager == null)	return false;
		
		return skillStateManager.IsExists(state);
	}

	public bool CheckSkill(eSKILL state)
	{
		if(skillStateManager == null)	return false;
		
		return skillStateManager.CheckState(state);
	}
	
	/// <summary>
	/// Reference comparison: true only when fsm is this unit's own skill FSM instance.
	/// </summary>
	public bool EqualsFSM(TGameFSM<eSKILL> fsm)
	{
		if(skillStateManager == null)	return false;
		
		return skillStateManager == fsm;
	}
	
	public TSkillState<eSKILL> GetSkill(eSKILL state)
	{
		if(skillStateManager == null)	return null;
		
		return skillStateManager.GetState(state);
	}
	
	public void RemoveSkillImmediate(eSKILL state)
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.RemoveStateImmediate(state);
	}
	
	public void EndSkill(eSKILL state)
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.EndSkill(state);
	}
	
	public void ReleaseSkill(eSKILL state)
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.ReleaseSkill(state);
	}

	public void RemoveSkill(eSKILL state)
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.RemoveState(state);
	}
	
	public void RemoveSkill()
	{
		if(skillStateManager == null)	return;
		
		skillStateManager.Release();
	}
	
	/// <summary>
	/// Stores the state and its args. For ENEMY and ENEMY_PART it then turns stun on and stops
	/// firing, whatever state was set.
	/// </summary>
	public void SetUnitState(eUnitState state, params object[] arg)
	{
		unitState.state = state;
		unitState.arg = arg;
		
		if(unitType == eUnitType.ENEMY ||
			unitType == eUnitType.ENEMY_PART)
		{
			SetStun(true);
			
			Enemy enemy = this as Enemy;
			if(enemy != null)
			{
				enemy.SetFire(false);
			}
		}
	}
	
	public bool CheckUnitState(eUnitState state)
	{
		if(unitState.state == state)
		{
			return true;
		}
		
		return false;
	}
	
	public void ClearUnitState()
	{
		unitState.state = eUnitState.NONE;
		unitState.arg = null;
	}
	
	/// <summary>
	/// Any earlier spark is stopped first, so repeated calls never stack sparks. Turning stun on
	/// plays a new spark parented to the unit, 400 units toward -z.
	/// </summary>
	public void SetStun(bool stun)
	{
		stateMachine.SetBoolValue("Stun".GetHashCode(), stun);
		
		hfEffectManagerInstance.StopEffect(sparkEffect);		
    	StunSparkEffect = null;

		if(stun)
		{
			Vector3 pos = gameObject.transform.position;
			pos.z -= 400;
			
			StunSparkEffect = hfEffectManagerInstance.PlayEffect(
					"Spark",
					false,
					gameObject.transform,
					pos,
					Vector3.zero,
					Vector3.one);
		}
	}
	
	#region BUFF
	/// <summary>
	/// Newest buffs go to the front of the list; friendly SUBCHARACTER units never carry buffs.
	/// </summary>
	public void AddBuff(eSKILL state)
	{
		if(unitType == eUnitType.SUBCHARACTER) {
			return;
		}
		
		// 동일한게 있으면 추가하지 않는다.
		if(buffType.Contains(state))
		{
			return;
		}
		
		buffType.AddFirst(state);
	}

	public void RemoveBuff(eSKILL state)
	{
		if(buffType == null)	return;		
		
		if(buffType.Contains(state) == false)	return;

		buffType.Remove(state);
	}
	
	public void RemoveAllBuff()
	{
		if(buffType == null)	return;
		
		// 리스트 삭제
		buffType.Clear();
	}	
	#endregion
	
	/// <summary>
	/// These three forward the skill FSM's update phases and do nothing for units without a skill
	/// FSM.
	/// </summary>
	public void PrevUpdate()
	{
		// 스킬 상태머신은 MovableObject가 업데이트 될때 같이 업데이트 처리된다.
		if(skillStateManager == null)	return;

		skillStateManager.PrevUpdate();
	}
	
	public void PostUpdate()
	{
		if(skillStateManager == null)	return;

		skillStateManager.PostUpdate();
	}
	
	public void LateUpdateSkillFSM()
	{
		if(skillStateManager == null)	return;

		skillStateManager.LateUpdate();
	}
}
