/// <summary>
/// Drives a leg attack in which the boss's parts fire their own weapons. BeginState sets each
/// part's "LegAttack1" bool and switches firing off. PostUpdateState counts the casting time down,
/// turns firing on once it expires and ends the state after the run time. EndState clears the bool,
/// switches firing off and reports the skill finished. A boss without a part list ends the state at
/// once.
/// </summary>
public class Kraken01State : TSkillState<eSKILL>
{
	public Kraken01State()
	{
		m_eState = eSKILL.KRAKEN01;
	}

	DataTable.ST_SKILL skillData = new DataTable.ST_SKILL();

	private float castingTime;
	private float runTime;
	private float currentRunTime = 0f;
	private bool isFire = false;
	public override void BeginState()
	{
		base.BeginState();
		if (UnitControlManager.Instance.CurrentBoss == null ||
			UnitControlManager.Instance.CurrentBoss.enemyPart == null)
		{
			EndState();
			return;
		}

		skillData = (DataTable.ST_SKILL)m_arg[0];
		castingTime = skillData.CastingTime;
		runTime = skillData.RunTime;
		currentRunTime = 0f;

		for (int partSlotIndex = 0; partSlotIndex < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; ++partSlotIndex)
		{
			if (UnitControlManager.Instance.CurrentBoss.enemyPart[partSlotIndex].enemy == null)
				continue;

			UnitControlManager.Instance.CurrentBoss.enemyPart[partSlotIndex].enemy.unitObject.SetBool("LegAttack1", true);
		}

		Fire(false);
	}

	/// <summary>
	/// Parts with no enemy or no weapon are skipped, so only armed parts receive SetFire.
	/// </summary>
	private void Fire(bool fire)
	{
		if (UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.enemyPart != null)
		{
			for (int partSlotIndex = 0; partSlotIndex < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; ++partSlotIndex)
			{
				if (UnitControlManager.Instance.CurrentBoss.enemyPart[partSlotIndex].enemy == null)
					continue;

				if (UnitControlManager.Instance.CurrentBoss.enemyPart[partSlotIndex].enemy.GetWeapon == null)
					continue;

				UnitControlManager.Instance.CurrentBoss.enemyPart[partSlotIndex].enemy.SetFire(fire);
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

		// Firing starts only when a positive casting time runs down to zero. A casting time of
		// zero or less never turns firing on.
		if (castingTime > 0f)
		{
			castingTime -= GameTimer.smoothDeltaTime;
			if (castingTime <= 0)
			{
				castingTime = 0f;
				isFire = true;
				Fire(true);
			}
		}

		// The run time is tested before this frame's time is added, so the state ends one update
		// after the counter reaches runTime. With runTime 2 and 0.5 s frames, it ends on the fifth
		// update.
		if (currentRunTime >= runTime)
		{
			EndState();
			return;
		}

		currentRunTime += GameTimer.smoothDeltaTime;
	}

	public override void EndState()
	{
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			if (UnitControlManager.Instance.CurrentBoss.enemyPart != null)
			{
				for (int partSlotIndex = 0; partSlotIndex < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; ++partSlotIndex)
				{
					if (UnitControlManager.Instance.CurrentBoss.enemyPart[partSlotIndex].enemy == null)
						continue;

					UnitControlManager.Instance.CurrentBoss.enemyPart[partSlotIndex].enemy.unitObject.SetBool("LegAttack1", false);
				}
			}
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		Fire(false);
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
