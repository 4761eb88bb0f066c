/*
 * Runs a rifle skill on boss part 3. It shows only that part and sets the "Rifle" animator bool in
 * BeginState, fires from CastingTime and ends at RunTime in PostUpdateState. EndState then clears
 * the bool, stops the fire and calls UseSkillend before removing the state from its caller. Parts
 * stay as BeginState set them, with part 3 the one shown.
 */
using UnityEngine;

public class HE280R_Rifle04State : TSkillState<eSKILL>
{
	private float runTime;
	private float castingTime;
	private float elapsedTime;
	private bool haveFire;
	private int currentWeapon = 3;// 현재 사용 무기

	public HE280R_Rifle04State()
	{
		m_eState = eSKILL.HE280R_RIFLE04;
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
		if (UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			EndState();
			return;
		}

		castingTime = skillInfo.CastingTime;
		runTime = skillInfo.RunTime;
		elapsedTime = 0;
		haveFire = false;
		currentWeapon = 3;

		for (int i = 0; i < 4; ++i)
		{
			UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.SetActive(false);
		}

		UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rifle", true);
		UnitControlManager.Instance.CurrentBoss.enemyPart[currentWeapon].enemy.gameObject.SetActive(true);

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

		// elapsedTime holds elapsed seconds. haveFire makes fire start only once.
		if (elapsedTime >= castingTime && haveFire == false)
		{
			UnitControlManager.Instance.CurrentBoss.enemyPart[currentWeapon].enemy.SetFire(true);
			haveFire = true;
		}

		if (elapsedTime >= runTime)
		{
			EndState();
			return;
		}

		// Adding time after the checks means a threshold is seen one frame after it is crossed.
		// With CastingTime 0, fire starts on the very first update.
		elapsedTime += GameTimer.smoothDeltaTime;
	}

	public override void EndState()
	{
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rifle", false);
			UnitControlManager.Instance.CurrentBoss.enemyPart[currentWeapon].enemy.SetFire(false);
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
