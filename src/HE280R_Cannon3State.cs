/*
 * Drives a cannon skill that swaps the current boss from parts 0–3 to part 4 and fires part 4
 * during a window. BeginState sets the "Cannon3" animator trigger and reads CastingTime as the
 * fire start, Arg1[0] as the fire stop and RunTime as the end. PostUpdateState adds frame time to
 * elapsedTime first, then compares it with these and with a fixed 1 s swap point; flags make the
 * swap and the fire start happen once. EndState hides part 4, reactivates part 0 and calls
 * UseSkillend.
 */
using UnityEngine;

public class HE280R_Cannon3State : TSkillState<eSKILL>
{
	private float runTime;
	private float castingTime;
	private float elapsedTime;
	private float attackTime;
	private bool HaveChangeEnemy;
	private bool haveFire;
	private int currentWeapon;
	private int changeWeapon = 4;// 현재 사용 무기

	public HE280R_Cannon3State()
	{
		m_eState = eSKILL.HE280R_CANNON3;
	}

	public override void BeginState()
	{
		base.BeginState();

		DataTable.ST_SKILL skillInfo = (DataTable.ST_SKILL)m_arg[0];
		if (skillInfo == null || UnitControlManager.Instance.CurrentBoss == null)
		{
			EndState();
			return;
		}

		castingTime = skillInfo.CastingTime;
		runTime = skillInfo.RunTime;
		attackTime = skillInfo.Arg1[0];
		elapsedTime = 0;
		HaveChangeEnemy = false;
		haveFire = false;
		currentWeapon = 0;
		changeWeapon = 4;

		UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("Cannon3");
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

		elapsedTime += GameTimer.smoothDeltaTime;
		if (elapsedTime >= 1.0f && HaveChangeEnemy == false)
		{
			for (int i = 0; i < 4; ++i)
			{
				UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.SetActive(false);
			}

			UnitControlManager.Instance.CurrentBoss.enemyPart[changeWeapon].enemy.gameObject.SetActive(true);
			// Part 4 fires from the swap on only if castingTime has already been reached.
			UnitControlManager.Instance.CurrentBoss.enemyPart[changeWeapon].enemy.SetFire(haveFire);

			HaveChangeEnemy = true;
		}


		if (elapsedTime >= castingTime && haveFire == false)
		{
			UnitControlManager.Instance.CurrentBoss.enemyPart[changeWeapon].enemy.SetFire(true);
			haveFire = true;
		}

		// This runs on every frame from attackTime on, so fire stays off until the end. Example:
		// CastingTime 1.5, Arg1[0] 3 and RunTime 4 fire from 1.5 s to 3 s and end at 4 s.
		if (elapsedTime >= attackTime && haveFire == true)
		{
			UnitControlManager.Instance.CurrentBoss.enemyPart[changeWeapon].enemy.SetFire(false);
		}

		if (elapsedTime >= runTime)
		{
			EndState();
			return;
		}
	}

	public override void EndState()
	{
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.enemyPart[changeWeapon].enemy.Show(false);
			// Only part 0 is reactivated; parts 1 to 3 keep whatever active state they have.
			UnitControlManager.Instance.CurrentBoss.enemyPart[currentWeapon].enemy.gameObject.SetActive(true);
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
