/*
 * Runs a timed skill on the current boss's weapons in slots 4 and 5, with the "Thrill" animator
 * bool and a ready sound at the start. BeginState takes CastingTime as the end time, RunTime as
 * the moment both weapons get equipped, and Arg1[0] as their fireSpeed. PostUpdateState adds frame
 * time to runTime and acts on those two thresholds. EndState clears the bool, unequips both
 * weapons, calls UseSkillend and removes the state from its caller.
 */
using UnityEngine;

public class GiantMantis_02State : TSkillState<eSKILL>
{
	private float runTime;
	private float castingTime;
	private float reloadSpeed;
	private float startTime;
	private int left = 4; // 왼쪽
	private int right = 5; // 오른쪽

	public GiantMantis_02State()
	{
		m_eState = eSKILL.GIANTMANTIS_02;
	}

	public override void BeginState()
	{
		base.BeginState();

		DataTable.ST_SKILL skillInfo = (DataTable.ST_SKILL)m_arg[0];
		if (skillInfo == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			EndState();
			return;
		}

		castingTime = skillInfo.CastingTime;
		startTime = skillInfo.RunTime;
		reloadSpeed = skillInfo.Arg1[0];
		runTime = 0;
		left = 4;
		right = 5;

		UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Thrill", true);
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.Equiped = false;
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.Equiped = false;
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.WeaponInfo.fireSpeed = reloadSpeed;
		UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.WeaponInfo.fireSpeed = reloadSpeed;
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("Gmantis_Attack_ThrilReady", eSoundType.FX);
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

		// Example: RunTime 1 and CastingTime 4 give about 3 s with the weapons equipped. If
		// RunTime is not below CastingTime, the equip and the end fall on the same frame, and
		// EndState unequips the weapons at once.
		if (runTime >= startTime)
		{
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.Equiped = true;
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.Equiped = true;
		}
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
			UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Thrill", false);
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[left].weapon.Equiped = false;
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[right].weapon.Equiped = false;
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		base.EndState();
		m_caller.RemoveState(m_eState);
	}

}
