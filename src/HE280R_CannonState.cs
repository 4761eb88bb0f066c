/// <summary>
/// Runs the "Cannon" skill. After 1 s it hides the boss's parts 0 to 3 and shows part 4, fires part
/// 4 from CastingTime until Arg1[0], and ends at RunTime. elapsedTime grows by frame time before
/// any check, and HaveChangeEnemy and haveFire make the swap and the fire start happen once each.
/// On exit, EndState hides part 4, brings back part 0 and reports the end with UseSkillend before
/// removing the state from its caller.
/// </summary>
public class HE280R_CannonState : TSkillState<eSKILL>
{
	private float runTime;
	private float castingTime;
	private float elapsedTime;
	private float attackTime;
	private bool HaveChangeEnemy;
	private bool haveFire;
	private int currentWeapon;
	private int changeWeapon = 4;// 현재 사용 무기

	public HE280R_CannonState()
	{
		m_eState = eSKILL.HE280R_CANNON;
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

		UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("Cannon");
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

		// A stop time at or before the fire start turns fire off in the same frame it turns on.
		// Example: CastingTime 2, Arg1[0] 1 and RunTime 5 give one frame of fire at 2 s and an end
		// at 5 s.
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
			// Parts 1 to 3 are not reactivated here; only part 0 is.
			UnitControlManager.Instance.CurrentBoss.enemyPart[currentWeapon].enemy.gameObject.SetActive(true);
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
