/*
 * Runs a timed skill that arms the current boss's weapons in slots 0 and 1 for the casting period.
 * BeginState reads the skill row from m_arg[0], sets both weapons' fireSpeed from Arg1[0], raises
 * the "Rifle" animator bool and leaves the weapons unequipped. PostUpdateState adds frame time to
 * runTime, equips them after 0.05 s and ends at CastingTime. EndState clears the bool, unequips
 * both weapons, calls UseSkillend and removes the state from its caller.
 */
using UnityEngine;

public class GiantMantis_01State : TSkillState<eSKILL>
{
	private float runTime;
	private float castingTime;
	private float reloadSpeed;
	private int left = 0; // 왼쪽
	private int right = 1; // 오른쪽


	public GiantMantis_01State()
	{
		m_eState = eSKILL.GIANTMANTIS_01;
	}

	public override void BeginState()
	{
		base.BeginState();

		DataTable.ST_SKILL skillInfo = (DataTable.ST_SKILL)m_arg[0];
		// A missing row, no boss, or a boss with no life left ends the skill before any weapon or
		// animator change.
		if (skillInfo == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			EndState();
			return;
		}

		castingTime = skillInfo.CastingTime;
		reloadSpeed = skillInfo.Arg1[0];
		runTime = 0;
		left = 0;
		right = 1;

		UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rifle", true);
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.Equiped = false;
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.Equiped = false;
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.WeaponInfo.fireSpeed = reloadSpeed;
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.WeaponInfo.fireSpeed = reloadSpeed;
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

		runTime += GameTimer.smoothDeltaTime;

		if (runTime >= 0.05f)
		{
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.Equiped = true;
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.Equiped = true;
		}
		// Example: with CastingTime 3, both weapons stay equipped from the first frame past 0.05 s
		// until runTime reaches 3.
		if (runTime >= castingTime)
		{
			EndState();
			return;
		}
	}

	public override void EndState()
	{
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rifle", false);
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.Equiped = false;
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.Equiped = false;
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
