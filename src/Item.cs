/*
 * A pooled pickup unit that moves on its state machine, can be pulled toward the main character
 * and applies its skill when collected. Create or ReUse resets state and places the item. It also
 * gives the state machine its Drop flag, start position and paths, and registers the item's skills
 * on the main character. With a nonzero drop time the item waits in Update until Drop enables the
 * state machine. Once dropped, coin and score items inside the character's magnetic radius are
 * moved onto the character and collected through the same OnTriggerEnter2D used by collisions.
 */
using UnityEngine;
using static DataTable;
public class Item : BaseUnit {
	private ST_ITEM itemInfo = null;
	// 아이템도 다양한 형태의 이동로직으로 움직일수도 있기때문에 미리 만들어서 가지고 있는다. 
	public FSM.PathSystem pathSystem;
	public eItemType itemType;
	private bool isDrop;	
	private bool isMagnetic;
	private float magneticTimer;
	private float dropTimer;
	private Vector3 skillStart;
	/// <summary>
	/// Despite its name this is a duration in seconds, not a speed: the pull ends when
	/// magneticTimer exceeds it.
	/// </summary>
	private float magneticSpeed = 0.3f;
	// 등장할때 혹시 동시에 두개가 등장하면 ReleaseBegin할때 이벤트가 두번불려서 문제가 생기는경우가 있다
	// 그래서 g_item_drop_t를 활용해서 조금 텀을 두고 등장하게 한다.
	private float dropTime = 0.01f;
	private Vector3 magneticPosition = Vector3.zero;
	public DataTable.ST_ITEM ItemInfo {
		get { return itemInfo;}
		set { itemInfo = value;}
	}

	/// <summary>
	/// Resets the per-use flags and timings, and callers overwrite dropTime right after.
	/// Init(GameInfo) is a separate overload called later.
	/// </summary>
	private void Init ()
	{	
		InitInstance ();
		isDrop = false;
		isMagnetic = false;
		magneticTimer = 0.0f;
		magneticSpeed = 0.3f;
		dropTime = 0.01f;
	}	
	/// <summary>
	/// 아이템 생성할때 호출되는 함수
	/// </summary>
	public void Create (DataTable.ST_ITEM createData, float dropT, Vector3 position)
	{	
		Init ();
		dropTime = dropT;
		transform.position = position;
		if (itemInfo == null) 
		{
			itemInfo = new DataTable.ST_ITEM ();
		}
		itemInfo = createData;

		// A zero drop time marks the item dropped at once. Otherwise the state machine stays
		// disabled until Drop's timer reaches dropTime.
		if (dropTime == 0.0f) {
			isDrop = true;		
		} else {
			isDrop = false;	
			stateMachine.enabled = false;
		}
		
		unitType = eUnitType.ITEM;
		
		GameInfo	gameInfo = new GameInfo ();
		
		gameInfo.level = 1;
		gameInfo.life = -1; 
		gameInfo.attackPower = 0.0f;
		gameInfo.attackSpeed = 0.0f;
		
		Init (gameInfo);	
		SetStateMachine ();
		SetSkill ();
		Show (true);
	}
	
	void SetStateMachine ()
	{
		if (null == stateMachine) {
			return;
		}
		
		
		// Values are keyed by string hash codes, and each path is stored under its own hashKey.
		if (null == stateMachine.FindStateGroup (aiName)) {
			return;
		}
		
		
		stateMachine.SetBoolValue ("Drop".GetHashCode (), isDrop);
		stateMachine.SetObjectValue ("StartPos".GetHashCode (), transform.position);
		
		if (null != pathSystem) {
			for (int i = 0; i < pathSystem.pathIndexList.Count; ++i) {
				FSM.Path path = pathSystem.GetPath (i);
				stateMachine.SetObjectValue (path.key.hashKey, path);
			}
		}
	}
	
	void SetSkill ()
	{
		// A skill index of 0 or below means the item carries no skill.
		if (itemInfo.SkillIndex > 0) {
			DataTable.ST_SKILL st_skill = dataManagerInstance.GetSkillTable (itemInfo.SkillIndex);
			if (st_skill != null && null != unitControlManagerInstance.MainCharacter) {
				unitControlManagerInstance.MainCharacter.InitSkill (st_skill);
			}
			
			// 업그레이드 스킬은 3개다
			if (itemInfo.SkillIndex == 46) {
				// Skill 46 also registers 47 and 48, the indexes that UseItemSkill passes for the
				// LV3 and LV4 upgrade tiers.
				st_skill = dataManagerInstance.GetSkillTable (47);
				if (st_skill != null && null != unitControlManagerInstance.MainCharacter) {
					unitControlManagerInstance.MainCharacter.InitSkill (st_skill);
				}
				
				st_skill = dataManagerInstance.GetSkillTable (48);
				if (st_skill != null && null != unitControlManagerInstance.MainCharacter) {
					unitControlManagerInstance.MainCharacter.InitSkill (st_skill);
				}				
			}
		}
	}
	
	/// <summary>
	/// 풀링으로 캐릭터가 생성됐을때 호출되는 함수
	/// </summary>
	public void ReUse (float dropT, Vector3 position)
	{	
		// Unlike Create, this keeps the existing itemInfo and reuses the current game info. isDrop
		// follows the same zero-drop-time rule.
		Init ();
		dropTime = dropT;
		isDrop = (dropTime == 0.0f);
		transform.position = position;
		gameObject.SetActive (true);
		Init (GetGameInfo);		
		SetStateMachine ();
		SetSkill ();
	}
	
	/// <summary>
	/// 화면에 보여주기
	/// </summary>
	public void Show (bool show)
	{
		gameObject.SetActive (show);
	}
	
	/// <summary>
	/// 강제로 죽이기
	/// </summary>
	public override void ForceDie ()
	{		
		isDrop = false;
		// The Drop flag is cleared in the state machine before the base kill runs.
		stateMachine.SetBoolValue ("Drop".GetHashCode (), isDrop);
		base.ForceDie ();
	}

	void CheckMagnetic ()
	{
		// Only COIN_1, COIN_10 and SCORE items can be attracted. Once attracted, the flag stays
		// set until MagneticMove finishes.
		if (itemType != eItemType.COIN_1 && itemType != eItemType.COIN_10 && itemType != eItemType.SCORE) {
			isMagnetic = false;
			return;
		}
		
		if (isMagnetic) {
			return;
		}
		
		if (null == unitControlManagerInstance || null == unitControlManagerInstance.MainCharacter) {
			isMagnetic = false;
			return;
		}
		
		Vector3 mainPos = unitControlManagerInstance.MainCharacter.transform.position;
		Vector3 targetPos = transform.position;
		// z is zeroed so that only XY distance is compared with the magnetic radius.
		mainPos.z = 0.0f;
		targetPos.z = 0.0f;
		float len = Vector3.Distance (targetPos, mainPos);
		
		if (len > unitControlManagerInstance.MainCharacter.MagneticRadius) {
			return;
		}
		
		isMagnetic = true;
		// The start point is fixed here, while the end point follows the character. After the
		// state machine is released, MagneticMove alone positions the item.
		skillStart = transform.position;
		stateMachine.Release ();
	}
	
	/// <summary>
	/// 자석효과 이동로직
	/// </summary>
	void MagneticMove ()
	{
		if (!isMagnetic) {
			return;
		}

		// While paused the timer does not advance, so the pull resumes where it stopped.
		if (GameTimer.Pause) {
			return;
		}

		if (null == unitControlManagerInstance || null == unitControlManagerInstance.MainCharacter) {
			return;
		}

		magneticTimer += GameTimer.smoothDeltaTime;
		
		if (magneticTimer > magneticSpeed) {
			isMagnetic = false;		
			// Collection goes through the same path as a real collision, using the character's
			// item collider.
			OnTriggerEnter2D (unitControlManagerInstance.MainCharacter.itemCollisionCollider);
			return;
		}
		
		//이동시간
		float val = magneticTimer / magneticSpeed;
		
		if (null != unitControlManagerInstance.MainCharacter) {
			magneticPosition = unitControlManagerInstance.MainCharacter.transform.position;
		}

		// val is the elapsed fraction of the pull. For example, 0.15 s of 0.3 gives 0.5, which
		// places the item halfway from skillStart to the character's current position.
		gameObject.transform.position = Vector3.Lerp (skillStart, magneticPosition, val);
	}
	
	/// <summary>
	/// stateMachine이 꺼져있으면 g_item_drop_t시간동안 기다린뒤 stateMachine을 작동시키고 
	/// gameObject를 보여준다.
	/// </summary>
	private void Drop ()
	{	
		dropTimer += GameTimer.smoothDeltaTime;
		// dropTimer is reset after firing, so one Drop activates the item once per wait.
		if (dropTimer >= dropTime) {
			// With the default 0.01 s wait, the first frame whose smoothed delta reaches 0.01 s
			// enables the state machine and shows the item.
			isDrop = true;
			stateMachine.SetBoolValue ("Drop".GetHashCode (), isDrop);
			stateMachine.enabled = true;
			gameObject.SetActive (true);
			dropTimer = 0.0f;
		}
	}
	
	/// <summary>
	/// 아이템이 가지고있는 스킬을 사용한다.
	/// </summary>
	void UseItemSkill ()
	{
		if (itemInfo.SkillIndex <= 0) {
			return;
		}
		
		// 업그레이드스킬인경우
		if (unitControlManagerInstance.GetSkill (itemInfo.SkillIndex).SkillState == (int)eSKILL.UPGRADE_LV2) {
			// 레벨이 최대 레벨 이상이면 업그레이드 먹지 말고 사라진다
			if (dataManagerInstance.GetInGameData.mainOrignLevel >= dataManagerInstance.GetConstantValue().MaxLevel) {
				return;
			}
			
			// A BUY_FULL_LEVELUP buff also blocks the upgrade.
			if (unitControlManagerInstance.MainCharacter.BuffType.Contains (eSKILL.BUY_FULL_LEVELUP)) {
				return;
			}
			
			// With no upgrade buff, the tier comes from the level: 1 applies LV2 with skill 46, 2
			// applies LV3 with 47, and 3 applies LV4 with 48. Any other level does nothing.
			if (!unitControlManagerInstance.MainCharacter.BuffType.Contains (eSKILL.UPGRADE_LV2) 
				&& !unitControlManagerInstance.MainCharacter.BuffType.Contains (eSKILL.UPGRADE_LV3)
				&& !unitControlManagerInstance.MainCharacter.BuffType.Contains (eSKILL.UPGRADE_LV4)) {
				int level = unitControlManagerInstance.MainCharacter.GetGameInfo.level;
				//풀파워 중에는 원래 레벨을 기준으로 한다
				if(unitControlManagerInstance.MainCharacter.BuffType.Contains(eSKILL.FULL_POWER)) {
					level = dataManagerInstance.GetInGameData.mainOrignLevel;
				}
				
				if(level == 1) {
					unitControlManagerInstance.MainCharacter.UseSkill (eSKILL.UPGRADE_LV2, new object[]{unitControlManagerInstance.GetSkill (46), true});
				} else if(level == 2) {
					unitControlManagerInstance.MainCharacter.UseSkill (eSKILL.UPGRADE_LV3, new object[]{unitControlManagerInstance.GetSkill (47), true});
				} else if(level == 3) {
					unitControlManagerInstance.MainCharacter.UseSkill (eSKILL.UPGRADE_LV4, new object[]{unitControlManagerInstance.GetSkill (48), true});
				}
			} else if(unitControlManagerInstance.MainCharacter.BuffType.Contains (eSKILL.UPGRADE_LV2)) {
				// Holding LV2 or LV3 replaces that buff and skill with the next tier. Holding LV4
				// matches no branch, so nothing is applied.
				unitControlManagerInstance.MainCharacter.RemoveBuff (eSKILL.UPGRADE_LV2);	
				unitControlManagerInstance.MainCharacter.RemoveSkill (eSKILL.UPGRADE_LV2);
				unitControlManagerInstance.MainCharacter.UseSkill (eSKILL.UPGRADE_LV3, new object[]{unitControlManagerInstance.GetSkill (47), true});
			} else if(unitControlManagerInstance.MainCharacter.BuffType.Contains (eSKILL.UPGRADE_LV3)) {
				unitControlManagerInstance.MainCharacter.RemoveBuff (eSKILL.UPGRADE_LV3);
				unitControlManagerInstance.MainCharacter.RemoveSkill (eSKILL.UPGRADE_LV3);				
				unitControlManagerInstance.MainCharacter.UseSkill (eSKILL.UPGRADE_LV4, new object[]{unitControlManagerInstance.GetSkill (48), true});
			} 
		} else if (unitControlManagerInstance.GetSkill (itemInfo.SkillIndex).SkillState == (int)eSKILL.FULL_POWER) {
			// FULL_POWER and WIDE_LASER receive the skill data and its RunTime as arguments. Every
			// other skill is used by index alone.
			unitControlManagerInstance.MainCharacter.UseSkill (eSKILL.FULL_POWER, new object[]{unitControlManagerInstance.GetSkill (itemInfo.SkillIndex), true, unitControlManagerInstance.GetSkill (itemInfo.SkillIndex).RunTime});
		} else if (unitControlManagerInstance.GetSkill (itemInfo.SkillIndex).SkillState == (int)eSKILL.WIDE_LASER) {
			unitControlManagerInstance.MainCharacter.UseSkill (eSKILL.WIDE_LASER, new object[]{unitControlManagerInstance.GetSkill (itemInfo.SkillIndex), unitControlManagerInstance.GetSkill (itemInfo.SkillIndex).RunTime});
		} else {
			unitControlManagerInstance.MainCharacter.UseSkill (itemInfo.SkillIndex);
		}
	}
	
	void OnTriggerEnter2D (Collider2D other)
	{
		if (null == other) {
			return;
		}
		
		// 캐릭터인지 여부 check
		if (other.gameObject.layer != (int)eCollisionLayer.ITEM_COLLISION) {
			return;
		}
		
		// The item dies on collection whatever happens afterwards, including the early returns in
		// UseItemSkill.
		ForceDie ();
		
		// 이 아이템 종류가 기존 스킬과 겹치면 기존 스킬은 제거
		eSKILL skillState = (eSKILL)unitControlManagerInstance.GetSkill (itemInfo.SkillIndex).SkillState;
		// These three states are removed immediately, before the new skill is used below.
		if (skillState == eSKILL.WIDE_LASER
		    || skillState == eSKILL.ATK_UP
		    || skillState == eSKILL.FULL_POWER) {
			unitControlManagerInstance.MainCharacter.RemoveSkillImmediate ((eSKILL)unitControlManagerInstance.GetSkill (itemInfo.SkillIndex).SkillState);
		}
		
		// 코인먹으면 큰폭발이 일어난다.
		if (!unitControlManagerInstance.MainCharacter.ActSkill) {
			UseItemSkill ();
		} else if (itemType == eItemType.COIN_1 || itemType == eItemType.COIN_10 || itemType == eItemType.SCORE) {
			if (itemInfo.SkillIndex > 0) {
				unitControlManagerInstance.MainCharacter.UseSkill (itemInfo.SkillIndex);
			}
		}
		
		// 아이템 먹었을때 소리
		if (itemType == eItemType.COIN_1) {
			gameSound.PlayAudio ("Coin1", false, eSoundType.FX);
		} else if (itemType == eItemType.COIN_10) {
			gameSound.PlayAudio ("Coin2", false, eSoundType.FX);
		} else if (itemType == eItemType.SCORE) {
			// SCORE items reuse the Coin1 sound.
			gameSound.PlayAudio ("Coin1", false, eSoundType.FX);
		}
		
		// 일정 아이템을 먹었을때  이펙트표시
		if (itemInfo.ShotItemText && null != gameSceneManagerInstance) {
			gameSceneManagerInstance.ShowItemTextEffect (itemInfo.Index);
			gameSound.PlayOneShotAudio ("Get_Item", eSoundType.FX);
		}
	}
	
	void Update ()
	{
		// Drop runs whenever a positive drop time is set, ahead of the isDrop gate.
		if (null != itemInfo && dropTime > 0) {
			Drop ();
		}
		
		if (!isDrop) {
			return;
		}
		
		CheckMagnetic ();
		MagneticMove ();
		
		// 이동로직에 의해서 화면밑으로 사라진 경우
		if (transform.position.y <= -20.0f) {
			ForceDie ();
		}
	}
}
