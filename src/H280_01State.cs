/// <summary>
/// Runs a timed skill for the current boss. BeginState loads the casting and run times.
/// PostUpdateState adds GameTimer.smoothDeltaTime each frame, arms the skill weapons once the
/// casting time is reached, and ends the state at the run time. EndState disarms the weapons,
/// reports the skill finished and removes the state from its caller. BeginState calls EndState at
/// once if the skill data, boss, boss life or weapon list rules the skill out.
/// </summary>
public class H280_01State : TSkillState<eSKILL>
{
	public H280_01State()
	{
		m_eState = eSKILL.H280_01;
	}

	DataTable.ST_SKILL skillData;
	private float castingTime;
	private float runTime;
	private float currentRunTime = 0f;
	private bool isFire = false;

	public override void BeginState()
	{
		base.BeginState();

		skillData = (DataTable.ST_SKILL)m_arg[0];
		if (skillData == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			EndState();
			return;
		}

		castingTime = skillData.CastingTime;
		runTime = skillData.RunTime;
		currentRunTime = 0f;
		isFire = false;
		if (UnitControlManager.Instance.CurrentBoss.bossWeaponInfo == null)
		{
			EndState();
			return;
		}
	}

	/// <summary>
	/// Only the first four weapon slots are checked. Slots beyond the array, empty slots and
	/// non-skill slots are skipped, and each remaining slot sets "MissileFire" and its Equiped flag
	/// to the given value.
	/// </summary>
	private void Fire(bool fire)
	{
		if (UnitControlManager.Instance.CurrentBoss == null)
		{
			return;
		}

		if (UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			return;
		}

		if (UnitControlManager.Instance.CurrentBoss.bossWeaponInfo == null)
		{
			return;
		}

		for (int i = 0; i < 4; i++)
		{
			if (i >= UnitControlManager.Instance.CurrentBoss.bossWeaponInfo.Length)
				continue;

			if (UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i].weapon == null)
				continue;

			if (!UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i].isSkill)
				continue;

			UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("MissileFire", fire);
			UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i].weapon.Equiped = fire;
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

		currentRunTime += GameTimer.smoothDeltaTime;
		// With casting 1 s and run 3 s, the weapons arm at about 1 s and the state ends at about 3
		// s. isFire keeps the arming to a single call.
		if (currentRunTime >= castingTime && !isFire)
		{
			Fire(true);
			isFire = true;
		}

		if (currentRunTime >= runTime)
		{
			EndState();
			return;
		}

	}
	public override void EndState()
	{
		Fire(false);
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
