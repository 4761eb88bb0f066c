using UnityEngine;
using System;

/// <summary>
/// Sets the main character, its upgrade parts, the extra weapon and any sub character to level 3 in
/// one go, then removes itself in the same call, so it never stays active across frames.
/// </summary>
public class UpgradeLv3State : TSkillState<eSKILL>
{
	private DataTable.ST_SKILL skillinfo;
	private	bool bEffect = true;
	/// <summary>
	/// Always reassigned to 3 in BeginState, so the field starts at the target level on every use.
	/// </summary>
	private int upgradeLevel = 3;
	
	public UpgradeLv3State()
	{
		m_eState = eSKILL.UPGRADE_LV3;

	}

	public override void BeginState()
	{
		base.BeginState();

		// The first argument must be the skill table entry; a null entry ends the state before
		// anything is changed.
		skillinfo = (DataTable.ST_SKILL)m_arg[0];

		if(skillinfo==null)
		{
			EndState();  
			return;
		}

		upgradeLevel = 3;
		bEffect=true;

		// An optional second argument turns the sound and transform effect off; when it is missing
		// or null, bEffect keeps the true it was reset to just above, so the effect plays.
		if(m_arg.Length>=2 && m_arg[1]!=null)
			bEffect = (bool)m_arg[1];
	
		if(UnitControlManager.Instance.MainCharacter==null)
		{
			EndState();
			return;
		}
	

		// 업그레이드 레벨로 강제 세팅 
		UnitControlManager.Instance.MainCharacter.GetGameInfo.level = upgradeLevel;

		if(UnitControlManager.Instance.MainCharacter.UpgradeParts!=null)
			UnitControlManager.Instance.MainCharacter.UpgradeParts.Level = upgradeLevel;

		if(UnitControlManager.Instance.AddWeapon!=null)
			UnitControlManager.Instance.AddWeapon.GetGameInfo.level = upgradeLevel;
	
		// The buff is added to the main character before the FULL_POWER check, so the level and
		// buff are recorded even when the visible weapon change below is skipped.
		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.UPGRADE_LV3);
		if(UnitControlManager.Instance.SubCharacter!=null)
		{
			UnitControlManager.Instance.SubCharacter.GetGameInfo.level = upgradeLevel;
			
			if(UnitControlManager.Instance.SubCharacter.UpgradeParts!=null)
				UnitControlManager.Instance.SubCharacter.UpgradeParts.Level = upgradeLevel;
			UnitControlManager.Instance.SubCharacter.AddBuff(eSKILL.UPGRADE_LV3);
		}      

		// While FULL_POWER is active the weapon models are left alone and only the stored levels
		// change; the visual upgrade is applied only when that buff is absent.
		if(!UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.FULL_POWER))
		{
			UnitControlManager.Instance.MainCharacter.ChangeWeaponLevel(upgradeLevel);

			if(UnitControlManager.Instance.MainCharacter.UpgradeParts!=null)
				UnitControlManager.Instance.MainCharacter.UpgradeParts.SetTransform();
			if(UnitControlManager.Instance.AddWeapon!=null)
				UnitControlManager.Instance.AddWeapon.Upgrade(upgradeLevel);
			if(UnitControlManager.Instance.SubCharacter!=null)
				UnitControlManager.Instance.SubCharacter.ChangeWeaponLevel(upgradeLevel);

		}

		if(bEffect)
		{
			Vector3 pos = UnitControlManager.Instance.MainCharacter.transform.position;
			// Pulling the effect 400 units toward negative z keeps it in front of the character
			// along the depth axis.
			pos.z -=400f;

			GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Upgrade", eSoundType.FX);
			HFEffectManager.Instance.PlayEffect("FX_Transform",true, UnitControlManager.Instance.MainCharacter.transform , 
			                                    pos, Vector3.zero, new Vector3(1.5f,1.5f,1.5f));
		}

		EndState();
	}
	public override void EndState()
	{
		base.EndState();
		// Every state here unregisters itself from its caller on exit, so the same skill can be
		// started again later.
		m_caller.RemoveState(m_eState);
	}

}


/// <summary>
/// Identical flow to UpgradeLv3State with level 4 and the UPGRADE_LV4 buff; a change to one usually
/// needs the same change in the other.
/// </summary>
public class UpgradeLv4State : TSkillState<eSKILL>
{
	private DataTable.ST_SKILL skillinfo;
	private int upgradeLevel = 4;
	private bool bEffect = true;

	public UpgradeLv4State()
	{
		m_eState = eSKILL.UPGRADE_LV4;
		
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		skillinfo = (DataTable.ST_SKILL)m_arg[0];
		
		if(skillinfo==null)
		{
			EndState();  
			return;
		}

		upgradeLevel = 4;
		bEffect = true;

		if(m_arg.Length>=2 && m_arg[1]!=null)
			bEffect = (bool)m_arg[1];
	

		if(UnitControlManager.Instance.MainCharacter==null)
		{
			EndState();
			return;
		}


		// 업그레이드 레벨로 강제 세팅 
		UnitControlManager.Instance.MainCharacter.GetGameInfo.level = upgradeLevel;
		if(UnitControlManager.Instance.MainCharacter.UpgradeParts!=null)
			UnitControlManager.Instance.MainCharacter.UpgradeParts.Level = upgradeLevel;

		if(UnitControlManager.Instance.AddWeapon!=null)
			UnitControlManager.Instance.AddWeapon.GetGameInfo.level = upgradeLevel;
		
		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.UPGRADE_LV4);
		if(UnitControlManager.Instance.SubCharacter!=null)
		{
			UnitControlManager.Instance.SubCharacter.GetGameInfo.level = upgradeLevel;
			
			if(UnitControlManager.Instance.SubCharacter.UpgradeParts!=null)
				UnitControlManager.Instance.SubCharacter.UpgradeParts.Level = upgradeLevel;
			UnitControlManager.Instance.SubCharacter.AddBuff(eSKILL.UPGRADE_LV4);
		}

		if(!UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.FULL_POWER))
		{
			UnitControlManager.Instance.MainCharacter.ChangeWeaponLevel(upgradeLevel);
			if(UnitControlManager.Instance.MainCharacter.UpgradeParts!=null)
				UnitControlManager.Instance.MainCharacter.UpgradeParts.SetTransform();
			if(UnitControlManager.Instance.AddWeapon!=null)
				UnitControlManager.Instance.AddWeapon.Upgrade(upgradeLevel);
			if(UnitControlManager.Instance.SubCharacter!=null)
				UnitControlManager.Instance.SubCharacter.ChangeWeaponLevel(upgradeLevel);
		}



		if(bEffect)
		{
			Vector3 pos = UnitControlManager.Instance.MainCharacter.transform.position;
			pos.z -=400f;
			
			GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Upgrade", eSoundType.FX);
			HFEffectManager.Instance.PlayEffect("FX_Transform",true, UnitControlManager.Instance.MainCharacter.transform , 
			                                    pos, Vector3.zero, new Vector3(1.5f,1.5f,1.5f));

		}
		
		EndState();
	}
	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// Raises the main character's magnet radius for a timed run and puts the old radius back when the
/// state ends.
/// </summary>
public class MagneticUpState : TSkillState<eSKILL>
{
	private bool bEnd;
	private float duration;
	private float magneticUp;
	private float magneticBackUp;
	private float curTime = 0;
	
	public MagneticUpState()
	{
		m_eState = eSKILL.MAGNETIC_UP;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];		
		// Duration comes from the skill's RunTime and the new radius from the first Arg1 value,
		// which replaces the radius rather than adding to it.
		duration = skillinfo.RunTime;
		magneticUp = skillinfo.Arg1[0];
		bEnd = false;
		curTime = 0;

		// 주인공 캐릭터가 없으면 리턴 
		if(UnitControlManager.Instance.MainCharacter==null)
		{
			EndState();
			return;
		}

		// The current radius is saved before it is overwritten, and EndState restores exactly this
		// value.
		magneticBackUp = UnitControlManager.Instance.MainCharacter.MagneticRadius;
		UnitControlManager.Instance.MainCharacter.MagneticRadius = magneticUp;


		// The handler is removed in EndState, which also runs on the early exit above; removing a
		// handler that was never added leaves the event unchanged.
		StageManager.Instance.onStageClear += OnStageClear;
	}
	
	public override void PostUpdateState()
	{
		base.PostUpdateState();
		
		// 게임 끝날때 종료
		if(bEnd) return;
		
		// The check comes before the increment and is strict, so the state lasts one frame longer
		// than it takes curTime to pass duration.
		if(curTime>duration)
		{
			EndState();
			return;
		}
		curTime+=GameTimer.smoothDeltaTime;
	}

	void OnStageClear()
	{
		bEnd = true;
	}

	public override void EndState()
	{	
		StageManager.Instance.onStageClear -= OnStageClear;

		curTime = 0;
		if(UnitControlManager.Instance.MainCharacter!=null)
			UnitControlManager.Instance.MainCharacter.MagneticRadius = magneticBackUp;

		base.EndState();
		m_caller.RemoveState(m_eState);
	}
	
}

/// <summary>
/// Only registers and unregisters the ATKPOW_UP state; BeginState applies no change of its own.
/// </summary>
public class AtkPowUpState : TSkillState<eSKILL>
{
	public AtkPowUpState()
	{
		m_eState = eSKILL.ATKPOW_UP;	
	}
	
	public override void BeginState()
	{
		base.BeginState();
	}
	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
	
}


public class AtkSpeedUpState : TSkillState<eSKILL>
{
	public AtkSpeedUpState()
	{
		m_eState = eSKILL.ATKSPEED_UP;	
	}
	
	public override void BeginState()
	{
		base.BeginState();
	}
	
	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// Raises the main character straight to the maximum level and clears any earlier upgrade or full
/// power buff.
/// </summary>
public class BuyFullLevelUpState : TSkillState<eSKILL>
{

	private bool bEffect = true;
	
	public BuyFullLevelUpState()
	{
		m_eState = eSKILL.BUY_FULL_LEVELUP;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		
		// Having the BUY_FULL_LEVELUP buff already makes a second purchase end at once without any
		// change.
		if(skillinfo==null || UnitControlManager.Instance==null|| UnitControlManager.Instance.MainCharacter==null
		   || UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.BUY_FULL_LEVELUP))
		{
			EndState();  
			return;
		}

		if(m_arg.Length>=2 && m_arg[1]!=null)
			bEffect = (bool)m_arg[1];	

		// FULL_POWER is released and the level 2 to 4 upgrade buffs are removed and ended first,
		// so the maximum level set below is not overridden by an older upgrade.
		if(UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.FULL_POWER))
		{
			UnitControlManager.Instance.MainCharacter.ReleaseSkill(eSKILL.FULL_POWER);
		}
		if(UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV2))
		{
			UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.UPGRADE_LV2);
			UnitControlManager.Instance.MainCharacter.EndSkill(eSKILL.UPGRADE_LV2);
		}
		if(UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV3))
		{
			UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.UPGRADE_LV3);
			UnitControlManager.Instance.MainCharacter.EndSkill(eSKILL.UPGRADE_LV3);
		}
		if(UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV4))
		{
			UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.UPGRADE_LV4);
			UnitControlManager.Instance.MainCharacter.EndSkill(eSKILL.UPGRADE_LV4);
		}

		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.BUY_FULL_LEVELUP);
		// The stored original level is set to the maximum before UpgradeCharacter runs, so both
		// agree on the new level.
		DataManager.Instance.GetInGameData.SetCharacterOrignLevel(DataManager.Instance.GetConstantValue().MaxLevel);
		UnitControlManager.Instance.UpgradeCharacter(DataManager.Instance.GetConstantValue().MaxLevel,bEffect);
		

		EndState();
	}

	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// Gives the main character a damage absorbing shield from the skill table and shows its effect,
/// then ends in the same call.
/// </summary>
public class BuyShieldState : TSkillState<eSKILL>
{
	//Effect 관련 
	string effName=string.Empty;

	public BuyShieldState()
	{
		m_eState = eSKILL.BUY_SHIELD;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		

		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		
		if(skillinfo==null || UnitControlManager.Instance==null|| UnitControlManager.Instance.MainCharacter==null)
		{
			EndState();  
			return;
		}

		effName = skillinfo.EffectName[0];

		if(!UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.BUY_SHIELD))
		{
			UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.BUY_SHIELD);
		}

		// The first Arg1 value is truncated to an int, e.g. 150.7 becomes 150 points of protected
		// damage.
		UnitControlManager.Instance.MainCharacter.ProtectedDamage = (int)skillinfo.Arg1[0];

		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.BUY_SHIELD);

		
		Vector3 pos = UnitControlManager.Instance.MainCharacter.unitObject.transform.position;
		pos.z -=50f;

		// Any shield effect already playing is stopped and cleared before a new one starts, so at
		// most one shield effect is attached to the character.
		if(UnitControlManager.Instance.MainCharacter.BuyShieldEffect!=null)
		{
			HFEffectManager.Instance.StopEffect(UnitControlManager.Instance.MainCharacter.BuyShieldEffect);
			UnitControlManager.Instance.MainCharacter.BuyShieldEffect = null;
		}
		
		// The effect handle is stored on the character rather than in this state, since the state
		// is removed at once while the effect keeps playing.
		UnitControlManager.Instance.MainCharacter.BuyShieldEffect = HFEffectManager.Instance.PlayEffect(effName ,false, UnitControlManager.Instance.MainCharacter.unitObject.transform , 
		                                    pos, Vector3.one, Vector3.one);


		EndState();
	}

	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}

/// <summary>
/// Adds a one time bonus to the global score rate; a repeat is refused while the BUY_SCOREBONUS
/// buff is present.
/// </summary>
public class BuyScoreBonusState : TSkillState<eSKILL>
{
	public BuyScoreBonusState()
	{
		m_eState = eSKILL.BUY_SCOREBONUS;
	}
	
	public override void BeginState()
	{
		base.BeginState();

		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];

		if(skillinfo == null || UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.BUY_SCOREBONUS))
			{
				EndState();
			    return;
			}

		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.BUY_SCOREBONUS);
		// The bonus adds to the current rate, e.g. a rate of 1.0 with Arg1[0] of 0.5 becomes 1.5.
		UnitControlManager.Instance.ScoreRate += skillinfo.Arg1[0];

		EndState();
	}

	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// 마그네틱버프 
/// </summary>
public class StarMagneticBuffState : TSkillState<eSKILL>
{
	Character mainChar = null;
	float magneticPerCnt = 0f;
	
	public StarMagneticBuffState()
	{
		m_eState = eSKILL.STAR_MAGNETIC_BUFF;
	}
	
	/// <summary>
	/// Expects three arguments: the skill entry, the Character to change and a float growth
	/// fraction.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		mainChar = (Character)m_arg[1];

		if(skillinfo == null || mainChar ==null)
		{
			EndState();
			return;
			}

		magneticPerCnt = (float)m_arg[2];
		// The radius grows by a fraction of itself, e.g. 100 with 0.2 becomes 120; running it
		// again compounds, giving 144.
		mainChar.MagneticRadius += mainChar.MagneticRadius*magneticPerCnt;

		EndState();
	}
	
	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// 스코어 버프 
public class StarScoreBuffState : TSkillState<eSKILL>
{
	Character mainChar = null;
	float scoreBonusRate = 0f;
	
	public StarScoreBuffState()
	{
		m_eState = eSKILL.STAR_SCORE_BUFF;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		mainChar = (Character)m_arg[1];
		
		if(skillinfo == null || mainChar ==null)
		{
			EndState();
			return;
		}

		// The third argument replaces the character's ScoreRate outright instead of adding to it,
		// unlike BuyScoreBonusState.
		scoreBonusRate = (float)m_arg[2];	
		mainChar.ScoreRate = scoreBonusRate;
		EndState();
	}
	
	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// Marks the unit passed as the first argument with the TRIGGER_SUICIDE buff and ends at once; a
/// null unit just ends the state.
/// </summary>
public class TriggerSuicideState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	public TriggerSuicideState()
	{
		m_eState = eSKILL.TRIGGER_SUICIDE;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		unit = (BaseUnit)m_arg[0];
		if(unit!=null)
		{
			unit.AddBuff(eSKILL.TRIGGER_SUICIDE); 
		}
		
		EndState();
	}
	
	public override void EndState()
	{
		unit = null;
		
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// 트리거 분열
/// </summary>
public class TriggerSplitState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	public TriggerSplitState()
	{
		m_eState = eSKILL.TRIGGER_SPLIT;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		unit = (BaseUnit)m_arg[0];
		if(unit!=null)
		{
			unit.AddBuff(eSKILL.TRIGGER_SPLIT); 
		}
		
		EndState();
	}
	
	public override void EndState()
	{
		unit = null;
		
		base.EndState();
		m_caller.RemoveState(m_eState);
	}

}

public class TriggerShieldState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	public TriggerShieldState()
	{
		m_eState = eSKILL.TRIGGER_SHIELD;
	}
	
	/// <summary>
	/// Unlike the suicide and split triggers, this BeginState does not end the state, so it stays
	/// registered after the buff is added.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		unit = (BaseUnit)m_arg[0];
		
		if(unit != null)
		{
			unit.AddBuff(eSKILL.TRIGGER_SHIELD); 
		}
	}
	
	public override void EndState()
	{
		unit = null;
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


public class TriggerBomberCrossState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	public TriggerBomberCrossState()
	{
		m_eState = eSKILL.TRIGGER_BOMBER_CROSS;
	}
	
	/// <summary>
	/// As with TriggerShieldState, the state is not ended here and stays registered after the buff
	/// is set.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		
		unit = (BaseUnit)m_arg[0];
		
		if(unit!=null)
		{
			unit.AddBuff(eSKILL.TRIGGER_BOMBER_CROSS); 
		}
	}
	
	public override void EndState()
	{
		unit = null;
		
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


public class ScaleUpState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	
	public ScaleUpState()
	{
		m_eState = eSKILL.SCALE_UP;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		unit = (BaseUnit)m_arg[1];

		if(skillinfo==null || unit == null)
		{
			EndState();
			return;
		}

        // The position is read before the scale change and written back after it, so the unit
        // keeps its place while it grows.
        Vector3 pos = unit.transform.position;
		Vector3 scale = unit.transform.localScale;
		// Every axis is multiplied by the first Arg1 value, e.g. a scale of (1,1,1) with 1.5
		// becomes (1.5,1.5,1.5).
		scale *= skillinfo.Arg1[0];
		unit.transform.localScale = scale;
        unit.transform.position = pos;

		EndState();
	}
	
	public override void EndState()
	{
		unit = null;
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// Damages every other enemy within a radius of the exploding unit, scaled by that unit's own life.
/// </summary>
public class RangeExplosionState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	float  damagePer =0f;
	float radious=0f;
	
	public RangeExplosionState()
	{
		m_eState = eSKILL.RANGE_EXPLOSION;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		unit = (BaseUnit)m_arg[1];
		
		if(skillinfo==null || unit == null)
		{
			EndState();
			return;
		}
		
		// tempEnemy and enemyLife are set only when the unit is an enemy; otherwise enemyLife
		// stays 0.
		Enemy tempEnemy = null;
		int enemyLife = 0;
		if(unit.unitType == eUnitType.ENEMY)
		{
			tempEnemy = unit as Enemy;
			enemyLife = tempEnemy.GetGameInfo.life;
		}
		damagePer = skillinfo.Arg1[0];
		radious = skillinfo.Arg2[0];
		// Damage is the unit's life times Arg1[0], truncated, e.g. life 200 with 0.3 gives 60.
		int damage = (int)(enemyLife*damagePer);

		// 해당범위에 있는 적만 대미지 
		foreach(Enemy otherEnemy in UnitControlManager.Instance.EnemyList)
		{
			// The exploding enemy itself is skipped so it never damages itself.
			if(otherEnemy == null || tempEnemy == otherEnemy)
				continue;

			Vector3 bombEnemypos = otherEnemy.transform.position;
			Vector3 unitPos = tempEnemy.gameObject.transform.position;
			// Both z values are zeroed so the distance is measured in the x y plane only, whatever
			// the depth of each unit.
			bombEnemypos.z = 0f;
			unitPos.z = 0f;

			// An enemy exactly at the radius is still hit; only strictly farther enemies are
			// skipped.
			if(radious < Vector3.Distance(unitPos , bombEnemypos))
				continue;

			otherEnemy.HarmDamage(damage);
			
			bombEnemypos.z = 1000f;
		}




		EndState();
	}
	
	public override void EndState()
	{
		unit = null;
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


public class SelfCopyState : TSkillState<eSKILL>
{
	int myId=0;
	int cloneCount = 0;
	Vector3 pos = Vector3.zero;
	float lifeRate = 0f;
	float addValue = 0f; 
	public SelfCopyState()
	{
		m_eState = eSKILL.SELF_COPY;
	}
	
	/// <summary>
	/// Expects the skill entry, the enemy table id, the spawn position and a float spacing value,
	/// in that order; an id of 0 ends the state.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		myId = (int)m_arg[1];
		pos = (Vector3)m_arg[2];
		addValue =(float)m_arg[3];
	
		if(skillinfo==null || myId == 0)
		{
			EndState();
			return;
		}

		// Arg1[0] is the clone count and Arg1[1] the share of the table life each clone starts
		// with, e.g. life 100 and 0.5 gives 50.
		cloneCount = (int)skillinfo.Arg1[0];
		lifeRate = skillinfo.Arg1[1];
		
		
		for(int i=0; i<cloneCount;i++)
		{
			// The table entry is fetched again for each clone and its SkillIndex set to 0 before
			// the enemy is created from it.
			DataTable.ST_ENEMY clonestEnemy = DataManager.Instance.GetEnemyTable(myId);
			clonestEnemy.SkillIndex =0;
			Enemy newenemy= UnitManager.Instance.CreateEnemy(clonestEnemy , eUnitType.ENEMY , 1);
			if(newenemy==null) continue;

			newenemy.GetGameInfo.life =(int)(clonestEnemy.Life[0]*lifeRate);

			float xpos = pos.x;
			// Because pos.x is overwritten each pass, offsets build on the previous clone; with 2
			// clones, x 100 and addValue 3 they land at 98 then 102.
			if(cloneCount%2==0)
			{
				if(i%2==0)
					xpos -= (addValue-1f);
				else
					xpos += (addValue+1f);
			}
			else
			{
				// With an odd count the pattern repeats every three clones; with 3 clones, x 100
				// and addValue 3 they land at 99, 99 and 104, since the middle one reuses the
				// shifted pos.x.
				if(i%3 == 0)
					xpos -= (addValue-2f);
				else if(i%3 == 1)
					xpos = pos.x ;
				else if(i%3 == 2)
					xpos += (addValue+2f);
			}
			
			pos.x = xpos;
			// Every clone is placed at the fixed depth 1000, whatever depth was passed in.
			pos.z = 1000f;
			newenemy.transform.position = pos;
			newenemy.Show(true);
			newenemy.SetFire(true);
		}
		EndState();
	}
	
	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// Puts a timed shield buff and effect on a unit and removes both when the time runs out.
/// </summary>
public class MakeShieldState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	Effect shieldEff = null;
	string shieldName = string.Empty;
	float duration = 0f;
	float curTime= 0f;
	public MakeShieldState()
	{
		m_eState = eSKILL.MAKE_SHIELD;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		unit = (BaseUnit)m_arg[1];
		if(skillinfo==null || unit == null)
		{
			EndState();
			return;
		}
		
		shieldName = skillinfo.EffectName[0];
		// The duration is read from the first Arg1 value, not from RunTime.
		duration = skillinfo.Arg1[0];

		unit.AddBuff(eSKILL.MAKE_SHIELD); 
        Vector3 pos = unit.transform.position;
        // The effect is raised 10 units and pulled 30 toward negative z, then played with a 90
        // degree x rotation at scale 55.
        pos.y += 10f;
        pos.z -= 30f;
		shieldEff = HFEffectManager.Instance.PlayEffect(shieldName , true, unit.transform , 
		                                           pos , 
		                                           new Vector3(90,0,0), new Vector3(55,55,55));

		if (unit.unitType == eUnitType.ENEMY)
			GameSceneManager.Instance.gameSound.PlayAudio("SpecialMon_02", false, eSoundType.FX);
	}

	public override void PostUpdateState()
	{
		base.PostUpdateState();
		
		// The time is added before the check, so the state ends on the first frame where the total
		// passes duration.
		curTime +=GameTimer.smoothDeltaTime;
		
		if(curTime > duration)
		{		
			EndState();			
			return;
		}		
	}

	
	/// <summary>
	/// Clears all timing and effect fields, so a later BeginState starts the count from zero.
	/// </summary>
	public override void EndState() 
	{
		if(shieldEff!=null)
		{
			HFEffectManager.Instance.StopEffect(shieldEff);
			shieldEff = null;			
		}

		shieldEff=null;
		shieldName = string.Empty;
		duration = 0f;
		curTime =0f;


		// The unit is kept until here so the MAKE_SHIELD buff is taken off the same unit that got
		// it.
		if(unit != null)
		{
			unit.RemoveBuff(eSKILL.MAKE_SHIELD); 
		}
		unit = null;


		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


public class TriggerBodyRushState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	public TriggerBodyRushState()
	{
		m_eState = eSKILL.TRIGGER_BODYRUSH;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		unit = (BaseUnit)m_arg[0];
		
		if(unit!=null)
		{
			unit.AddBuff(eSKILL.TRIGGER_BODYRUSH); 
		}
		EndState();
	}
	
	public override void EndState()
	{
		unit = null;		
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// Moves a unit straight down each frame until it passes a floor, then kills it.
/// </summary>
public class BodyRushState : TSkillState<eSKILL>
{
	BaseUnit unit = null;
	float plusMoveYPos = 0f;
	float speed =0f;
    Vector3 pos = Vector3.zero;
	float moveFactor = -1f;
	bool isRushing = true;
	public BodyRushState()
	{
		m_eState = eSKILL.BODY_RUSH;
	}

	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		unit = (BaseUnit)m_arg[1];
		if(skillinfo==null || unit == null)
		{
			EndState();
			return;
		}
		
		// The speed is chosen by the unit's level, so level 1 reads Arg1[0] and level 3 reads
		// Arg1[2].
		speed =skillinfo.Arg1[unit.GetGameInfo.level-1];	
		unit.AddBuff(eSKILL.BODY_RUSH);   
		pos = unit.transform.position;

		// moveFactor is fixed at -1, so the unit always moves toward negative y.
		moveFactor = -1f;
		plusMoveYPos =0f;
		isRushing = true;
	}

	public override void PostUpdateState()
	{
		base.PostUpdateState();
		
		// The state also ends when the unit is deactivated by other code, so no further moves are
		// made on an inactive object.
		if(!isRushing || unit == null ||!unit.gameObject.activeSelf)
		{
			EndState();
			return;
		}
	
		// Once the unit passes below y = -200, it is killed as if by the time limit. isRushing then
		// ends the state on the next update rather than in the middle of this one.
		if(unit.transform.position.y >= -200f)
		{
			pos = unit.transform.position;
			// The step is speed times frame time, e.g. speed 300 and 0.02 seconds moves the unit 6
			// units down.
			plusMoveYPos = moveFactor*GameTimer.smoothDeltaTime*speed;
			pos.y +=plusMoveYPos;
			unit.transform.position = pos;
		}
		else
		{
			unit.RemoveBuff(eSKILL.BODY_RUSH); 
			unit.ForceDieByTimeLimit();
			unit = null;
			isRushing = false;
		}
	}
	
	public override void EndState()
	{
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}


/// <summary>
/// 둠가드의 머리 가농포 
/// </summary>
public class DoomGuardHeadCannonState : TSkillState<eSKILL>
{
	// 회전시킬 머리 오브젝트 
	GameObject headObj=null;
	/// <summary>
	/// Starts at 0.1 and grows by 0.2 each return frame as the lerp factor back to the rest angle.
	/// </summary>
	float elapsedTime;
	float castingTime; // 캐스팅 시간
	float runningTime; // 스킬 발동 시간 

	float curTime=0f;
	BigEnemy owner=null;
	Transform[] boardSlots;

	// 처음 각도 입력 
	Quaternion fromAngle;
	Quaternion toAngle;	

	// 포 구르기 및 스킬 끝나기 체크용도 
	bool bSkillStart = false;
	bool bSkillEnd = false;

	//Effect 
	string cloakEffectName;

	/// <summary>
	/// The indices of the two bigEnemyWeaponInfo entries whose slots turn with the head and whose
	/// weapons are switched on during the skill.
	/// </summary>
	int leftWeaponIndex = 7;
	int rightWeaponIndex = 8;
	public DoomGuardHeadCannonState()
	{
		m_eState = eSKILL.DOOMGUARD_HEAD_CANNON;
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		DataTable.ST_SKILL skillinfo = (DataTable.ST_SKILL)m_arg[0];
		owner = (BigEnemy)m_arg[1];
		
		if(skillinfo == null || owner ==null)
		{
			EndState();
			return;
		}

		castingTime = skillinfo.CastingTime;
		runningTime = skillinfo.RunTime;
		cloakEffectName = skillinfo.EffectName[0];

		curTime = 0f;
		elapsedTime = 0.1f;
		bSkillEnd = false;
		bSkillStart = false;

		// 이동 각도 , 포 가져오기 
		{
			leftWeaponIndex = 7;
			rightWeaponIndex = 8;
			// The head is found by searching every child transform for the name "Head"; the first
			// match is used and its rotation stored as the angle to return to.
			boardSlots = owner.GetComponentsInChildren<Transform>();		
			if(boardSlots!=null)
			{
				for(int i=0; i< boardSlots.Length; i++)
				{
					if(boardSlots[i].name != "Head")
						continue;
					
					headObj = boardSlots[i].gameObject;
					fromAngle = headObj.transform.rotation;
					break;
				}			
			}

			// Without a head object nothing can be aimed, so the state ends before any effect
			// plays.
			if(headObj==null)
			{
				EndState();
				return;
			}
		}

		// 클로킹 이펙트 
		HFEffectManager.Instance.PlayEffect(cloakEffectName,true, owner.bigEnemyWeaponInfo[leftWeaponIndex].slot, 
		                                    owner.bigEnemyWeaponInfo[leftWeaponIndex].slot.transform.position, Vector3.zero, Vector3.one);
		HFEffectManager.Instance.PlayEffect(cloakEffectName,true, owner.bigEnemyWeaponInfo[rightWeaponIndex].slot, 
		                                    owner.bigEnemyWeaponInfo[rightWeaponIndex].slot.transform.position, Vector3.zero, Vector3.one);
		
	}

	/// <summary>
	/// During casting it turns the head and both weapon slots toward the target each frame; at the
	/// end of casting it equips the two weapons once and stops turning them.
	/// </summary>
	void ToTargetRotation()
	{
		if(UnitControlManager.Instance == null)
		{
			EndState();
			return;
		}

		if(curTime >= castingTime)
		{
			if(bSkillStart == false)
			{
				owner.bigEnemyWeaponInfo[leftWeaponIndex].weapon.Equiped = true;
				owner.bigEnemyWeaponInfo[rightWeaponIndex].weapon.Equiped = true;
				bSkillStart = true;
			}

			return;
		}
		
		// Used as the target when there is no main character.
		Vector3 targetPos = new Vector3(240, -100f , headObj.transform.position.z);
		if(UnitControlManager.Instance !=null && UnitControlManager.Instance.MainCharacter!=null)
			targetPos  = UnitControlManager.Instance.MainCharacter.transform.position;

		Vector3 pos = headObj.transform.position;
		Vector3 dir = (pos-targetPos);
		dir.z = 0;
		dir.Normalize();
		// Forward stays along z and the up axis is set to the direction from the target to the
		// head in the x y plane, which points the head at the target.
		headObj.transform.rotation = Quaternion.LookRotation(new Vector3(0,0,1), dir );
		owner.bigEnemyWeaponInfo[leftWeaponIndex].slot.transform.rotation = Quaternion.LookRotation(new Vector3(0,0,1), dir );
		owner.bigEnemyWeaponInfo[rightWeaponIndex].slot.transform.rotation = Quaternion.LookRotation(new Vector3(0,0,1), dir );

		// The last aimed rotation is kept as the start point for turning back after the run.
		toAngle = headObj.transform.rotation;
	}
	
	public override void PostUpdateState()
	{
		base.PostUpdateState();

		// A destroyed owner ends the skill at once, before any rotation or weapon change.
		if(owner.GetGameInfo.life <= 0)
		{
			EndState();
			return;
		}

		ToTargetRotation();

		// Once the run time is reached the weapons are turned off once, then the head turns back
		// over several frames before the state ends.
		if(curTime >= runningTime)
		{
			if(bSkillEnd == false)
			{
				owner.bigEnemyWeaponInfo[leftWeaponIndex].weapon.Equiped = false;
				owner.bigEnemyWeaponInfo[rightWeaponIndex].weapon.Equiped = false;
				bSkillEnd = true;
			}
			
			if(UnitControlManager.Instance ==null || UnitControlManager.Instance.MainCharacter == null )
			{
				EndState();
				return;
			}
			
			// With factors 0.3, 0.5, 0.7, 0.9 and 1.1, the fifth frame passes 1, and
			// Quaternion.Lerp clamps t, giving fromAngle; the state ends when the rotation equals
			// it.
			if(fromAngle.Equals(headObj.transform.rotation) == false)
			{
				elapsedTime+=0.2f;
				headObj.transform.rotation = Quaternion.Lerp(toAngle, fromAngle , elapsedTime);
				owner.bigEnemyWeaponInfo[leftWeaponIndex].slot.transform.rotation = Quaternion.Lerp(toAngle, fromAngle , elapsedTime);
				owner.bigEnemyWeaponInfo[rightWeaponIndex].slot.transform.rotation = Quaternion.Lerp(toAngle, fromAngle , elapsedTime);
			}
			else
			{
				EndState();
				return;
			}		
		}
		
		// The timer is advanced last, so a frame sees the time from before its own step.
		curTime += GameTimer.smoothDeltaTime;
	}


	public override void EndState()
	{
		// This runs on every exit path, including early ones, so the owner, when set, is always
		// told the skill finished.
		if(owner != null)
			owner.UseSkillend();
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
