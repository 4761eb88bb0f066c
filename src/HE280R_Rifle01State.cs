/// <summary>
/// Runs a rifle skill on boss part 0. BeginState hides parts 0 to 3, shows only part 0 and raises
/// the "Rifle" animator bool. PostUpdateState starts the part's fire once elapsedTime reaches
/// CastingTime and ends the skill at RunTime. EndState clears the bool, stops fire and calls
/// UseSkillend before removing the state from its caller. Part visibility is left as set, so part 0
/// stays shown afterwards.
/// </summary>
public class HE280R_Rifle01State : TSkillState<eSKILL>
{
	private float runTime;
	private float castingTime;
	private float elapsedTime;
	private bool haveFire;

	private int currentWeapon = 0;// 현재 사용 무기

	public HE280R_Rifle01State()
	{
		m_eState = eSKILL.HE280R_RIFLE01;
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
		currentWeapon = 0;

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

		// haveFire makes SetFire(true) happen only once per phase.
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

		// Time is added after the checks, so each check sees the total up to the previous frame.
		// With CastingTime 0, fire starts on the first update.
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
