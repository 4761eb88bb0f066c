/// <summary>
/// Plays the boss's robot transformation. BeginState fires "ChangeRobot", sets "Rotation", plays
/// the appear sound and takes the run time. PostUpdateState ends the state once that much smoothed
/// time has passed. EndState then activates the game object of the part in slot 0 and reports the
/// skill finished.
/// </summary>
public class HE280R_TransformState : TSkillState<eSKILL>
{
	public HE280R_TransformState()
	{
		m_eState = eSKILL.HE280R_TRANSFORM;
	}

	private float currentTime;
	private float expendTime;
	
	public override void BeginState()
	{
		base.BeginState();
		DataTable.ST_SKILL skillData = (DataTable.ST_SKILL)m_arg[0];
		if (skillData == null || UnitControlManager.Instance.CurrentBoss == null)
		{
			EndState();
			return;
		}

		expendTime = skillData.RunTime;
		currentTime = 0f;

		UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("ChangeRobot");
		UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rotation", true);

		GameSceneManager.Instance.gameSound.PlayOneShotAudio("HE280R_appear", eSoundType.FX);
	}

	public override void PostUpdateState()
	{
		base.PostUpdateState();
		currentTime += GameTimer.smoothDeltaTime;
		if (currentTime >= expendTime)
		{
			EndState();
			return;
		}
	}

	public override void EndState()
	{
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.enemyPart[0].enemy.gameObject.SetActive(true);
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
