/*
 * Drives a boss attack through the boss's skill weapons rather than its parts. BeginState needs a
 * non-empty weapon list, reads casting time, run time and a fire speed from the first skill
 * argument, and starts the weapons' attack animations. PostUpdateState equips the skill weapons
 * once casting time runs out and ends the state after the run time. EndState unequips the weapons,
 * stops the animations and reports the skill finished.
 */
using UnityEngine;

public class Kraken02State : TSkillState<eSKILL> 
{
	public Kraken02State()
	{
		m_eState = eSKILL.KRAKEN02;
	}

	private float castingTime;
	private float runTime;
	private float currentRunTime = 0f;

	private float speed;

	public override void BeginState()
	{
		base.BeginState();
		if (UnitControlManager.Instance.CurrentBoss == null ||
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo == null ||
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo.Length <= 0)
		{
			EndState();
			return;
		}

		DataTable.ST_SKILL skillData = (DataTable.ST_SKILL)m_arg[0];
		castingTime = skillData.CastingTime;
		runTime = skillData.RunTime;
		speed = skillData.Arg1[0];
		currentRunTime = 0f;

		SetAtkAnim(true);
	}

	/// <summary>
	/// Only slots with a non-empty animation name, a weapon and the skill flag are touched. Equiped
	/// is set while fireSpeed is 0.001, and speed is written afterwards, so speed is the value left
	/// on the weapon after either call.
	/// </summary>
	private void SetAttack(bool fire)
	{
		if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.bossWeaponInfo == null)
			return;

		for (int weaponCount = 0; weaponCount < UnitControlManager.Instance.CurrentBoss.bossWeaponInfo.Length; ++weaponCount)
		{
			if (UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[weaponCount].animName == string.Empty)
				continue;

			if (UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[weaponCount].weapon == null)
				continue;

			if (!UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[weaponCount].isSkill)
				continue;

			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[weaponCount].weapon.WeaponInfo.fireSpeed = 0.001f;

			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[weaponCount].weapon.Equiped = fire;

			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[weaponCount].weapon.WeaponInfo.fireSpeed = speed;
		}
	}

	private void SetAtkAnim(bool start)
	{
		if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.bossWeaponInfo == null)
			return;

		string animName = string.Empty;
		// animName holds the last bool set, so a name repeated in consecutive slots is set only
		// once. Names A, A, B set A then B, while A, B, A set A twice.
		for (int idx = 0; idx < UnitControlManager.Instance.CurrentBoss.bossWeaponInfo.Length; ++idx)
		{
			if (UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[idx].animName == string.Empty)
				continue;

			if (UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[idx].weapon == null)
				continue;

			if (!UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[idx].isSkill)
				continue;

			if (animName != UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[idx].animName)
			{
				animName = UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[idx].animName;
				UnitControlManager.Instance.CurrentBoss.unitObject.SetBool(animName, start);
			}
		}
	}

	public override void PostUpdateState()
	{
		base.PostUpdateState();
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			if (UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
			{
				EndState();
				return;
			}
		}

		if (castingTime > 0f)
		{
			castingTime -= GameTimer.smoothDeltaTime;
			if (castingTime <= 0f)
			{
				castingTime = 0f;
				SetAttack(true);
			}
		}

		// The run time is compared before this frame's time is added, so the state ends one update
		// after the counter reaches runTime.
		if (currentRunTime >= runTime)
		{
			EndState();
			return;
		}
		currentRunTime += GameTimer.smoothDeltaTime;
	}

	public override void EndState()
	{
		SetAttack(false);
		SetAtkAnim(false);
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
