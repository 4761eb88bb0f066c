/*
 * Runs a single-shot skill. The character scales up with a cut scene, and after 1.85 s one
 * untargeted projectile leaves the weapon slot carrying Arg1 damage and the Arg3 damage rate.
 * PostUpdateState counts its timers down by GameTimer.smoothDeltaTime and ends the state once time
 * reaches CastingTime. Unlike the other skills, EndState itself restores animation, unit actions
 * and tagging.
 */
using UnityEngine;

public class KingBladeSkill : TSkillState<eSKILL>
{
	private string effect;

	private float cast_time;

	private float time;

	private float damage;

	private float projectile_speed;

	private float change_animation;

	private float damage_rate;

	private bool isScaleUPTime = true;

	/// <summary>
	/// Fire delay, and also the point from which the cut scene is hidden every frame.
	/// </summary>
	private float wait_transform_time = 1.85f;

	private MainCharcterUpdatePosition posUpdateMgr = new MainCharcterUpdatePosition();

	private bool incPosition;

	private float blink_time;

	/// <summary>
	/// Keeps Fire to one call per cast.
	/// </summary>
	private bool fire;

	public KingBladeSkill()
	{
		m_eState = eSKILL.KINGBLADE;
	}

	public override void BeginState()
	{
		base.BeginState();
		int levelIndex = UnitControlManager.Instance.MainCharacter.GetGameInfo.level - 1;
		if (levelIndex < 0)
		{
			levelIndex = 0;
		}
		DataTable.ST_SKILL skillInfo = (DataTable.ST_SKILL)m_arg[0];
		effect = skillInfo.EffectName[0];
		cast_time = skillInfo.CastingTime;
		change_animation = skillInfo.ScaleUpTime;
		damage = skillInfo.Arg1[0];
		projectile_speed = skillInfo.Arg2[0];
		damage_rate = skillInfo.Arg3[0];
		blink_time = skillInfo.FxBlinkTime;
		time = 0f;
		isScaleUPTime = true;
		wait_transform_time = 1.85f;
		fire = false;
		if (posUpdateMgr == null)
		{
			posUpdateMgr = new MainCharcterUpdatePosition();
		}
		incPosition = posUpdateMgr.Init();
		UnitControlManager.Instance.SetAllUnitAction(false);
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("activeSKILL");
		UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim();
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("KingBlade_skill_Start");
		UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(isScaleUPTime);
		UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1);
		UnitControlManager.Instance.TagAble = false;
	}

	public override void PostUpdateState()
	{
		time += GameTimer.smoothDeltaTime;
		wait_transform_time -= GameTimer.smoothDeltaTime;
		change_animation -= GameTimer.smoothDeltaTime;
		blink_time -= GameTimer.smoothDeltaTime;
		// The else-if skips position updates on the one frame the scale flips.
		if (change_animation <= 0f && isScaleUPTime)
		{
			UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(isScaleUPTime);
			isScaleUPTime = false;
			UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(isScaleUPTime);
		}
		else if (incPosition)
		{
			posUpdateMgr.UpdataCharacterPosX();
			posUpdateMgr.UpdataCharacterPosY();
		}
		if (wait_transform_time <= 0f)
		{
			if (!fire)
			{
				Fire();
				fire = true;
			}
			UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, show: false);
		}
		if (blink_time <= 0f)
		{
			posUpdateMgr.ShowBlinkEffect();
		}
		// Uses >=, so a CastingTime below 1.85 s ends the state before Fire runs.
		if (time >= cast_time)
		{
			EndState();
		}
	}

	/// <summary>
	/// Creates a projectile with no target that moves at projectile_speed from the weapon slot. If
	/// creation fails, nothing is fired and fire still becomes true.
	/// </summary>
	private void Fire()
	{
		Projectile.InitData initData = new Projectile.InitData();
		initData.prefabName = effect;
		initData.moveSpeed = projectile_speed;
		initData.owner = UnitControlManager.Instance.MainCharacter;
		initData.targetObj = null;
		Projectile projectile = UnitManager.Instance.CreateProjectile(initData, addToList: true);
		if (!(projectile == null))
		{
			Vector3 position = UnitControlManager.Instance.MainCharacter.mainWeaponSlot.position;
			projectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET;
			projectile.OwnDamage = damage;
			projectile.OwnDamageRate = damage_rate;
			projectile.transform.position = position;
			projectile.SetFire(act: true);
		}
	}

	/// <summary>
	/// Releases position tracking only if Init succeeded, and nulls the manager so the next
	/// BeginState builds a new one. It then returns the character and units to normal play before
	/// the caller drops the state.
	/// </summary>
	public override void EndState()
	{
		if (incPosition)
		{
			posUpdateMgr.End();
		}
		posUpdateMgr = null;
		UnitControlManager.Instance.MainCharacter.UnbeatableBySkill = true;
		UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(isScaleUPTime);
		UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(act: false);
		UnitControlManager.Instance.SetAllUnitAction(act: true);
		UnitControlManager.Instance.TagAble = true;
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
