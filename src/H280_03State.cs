/*
 * Plays the boss's destruction sequence, timed by one counter, currentTime. BeginState records the
 * boss position and stops its attack and booster. PostUpdateState sinks the boss for three seconds
 * while explosions scatter around it. It then detaches the part in slot boosterPartIndex once and
 * lifts it slowly until four seconds, then fast with its booster shown until five. Finally it
 * kills that part and ends the state.
 */
using UnityEngine;

public class H280_03State : TSkillState<eSKILL>
{
	public H280_03State()
	{
		m_eState = eSKILL.H280_03;
	}

	private Vector3 bossPosition = new Vector3();
    private Vector3 EndPosition = new Vector3();
    private Vector3 ExplosionPosition = new Vector3();
    private float currentTime;
	private int boosterPartIndex = 4;
	private int bossBoosterListLength;
	private float effectTime = 0.1f;
	private int effectCount;
	private bool deathOnce = false;

	public override void BeginState()
	{
		base.BeginState();
		DataTable.ST_SKILL skillData = (DataTable.ST_SKILL)m_arg[0];
		if (skillData == null || UnitControlManager.Instance.CurrentBoss == null)
		{
			EndState();
			return;
		}

		bossBoosterListLength = (int)skillData.Arg1[0];
		currentTime = 0f;
		bossPosition = UnitControlManager.Instance.CurrentBoss.gameObject.transform.position;
		deathOnce = false;

		// Resetting these makes each run wait 0.1 s before its first explosion, with the explosion
		// count back at zero.
		effectTime = 0.1f;
		effectCount = 0;
		boosterPartIndex = 4;

		UnitControlManager.Instance.CurrentBoss.SetAttack(false);
		UnitControlManager.Instance.CurrentBoss.StopBooster();
	}

	public override void PostUpdateState()
	{
		base.PostUpdateState();
		currentTime += GameTimer.smoothDeltaTime;

		if (currentTime <= 3f)
		{
			// The boss drops moveSpeed units per second; smoothDeltaTime 0.02 and moveSpeed 100
			// lower it 2 units this frame.
			float speed = GameTimer.smoothDeltaTime * UnitControlManager.Instance.CurrentBoss.moveSpeed;
			bossPosition.y -= speed;
			UnitControlManager.Instance.CurrentBoss.gameObject.transform.position = bossPosition;
			BossExplosionEffect();
		}
		else
		{
			if (!deathOnce)
			{
				UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Destroy", true);
				GameSceneManager.Instance.gameSound.PlayOneShotAudio("HE280_off", eSoundType.FX);

                // Clearing the parent lets the part move by itself away from the sunken boss, and
                // EndPosition starts from its world position.
                if (UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy != null)
                {
                    UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.transform.parent = null;
                    EndPosition = UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.transform.position;
                    if (UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.unitObject != null)
                    {
                        UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.unitObject.SetTrigger("Exit");
                    }
                }
				deathOnce = true;
			}

			if (currentTime <= 4f)
			{
				// The part rises at 60 units per second until four seconds, then at 800 per second
				// until five.
				float speed = GameTimer.smoothDeltaTime * 60;
				EndPosition.y += speed;
				if (UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy != null)
				{
					UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.transform.position = EndPosition;
				}
				BossExplosionEffect();
			}
			else if (currentTime <= 5f)
			{
				float speed = GameTimer.smoothDeltaTime * 800f;
				EndPosition.y += speed;
				if (UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy != null)
				{
					UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.transform.position = EndPosition;
					UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.ShowBooster(true);
				}
				BossExplosionEffect();
			}
			else
			{
				if (UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy != null)
				{
					ExplosionPosition = UnitControlManager.Instance.CurrentBoss.transform.position;
					ExplosionPosition.z -= 30f;

                    UnitControlManager.Instance.CurrentBoss.enemyPart[boosterPartIndex].enemy.ForceDieByTimeLimit();
				}
				EndState();
				return;
			}
		}
	}

	private void BossExplosionEffect()
	{
		// At most 25 explosions are spawned, one each time the 0.1 s countdown expires. Each sits
		// 30 units lower on z than the boss, offset by an integer x in [-200, 200) and y in [-150,
		// 40), because integer Random.Range excludes its maximum.
		if (effectCount >= 25)
			return;

		effectTime -= GameTimer.smoothDeltaTime;
		if (effectTime <= 0f)
		{
			ExplosionPosition = UnitControlManager.Instance.CurrentBoss.transform.position;
			ExplosionPosition.z -= 30f;
			GameSceneManager.Instance.gameSound.PlayOneShotAudio("Explosion1", eSoundType.FX);

			ExplosionPosition.x += UnityEngine.Random.Range(-200, 200);
			ExplosionPosition.y += UnityEngine.Random.Range(-150, 40);

			HFEffectManager.Instance.PlayEffect("Explosion", true, null, ExplosionPosition, Vector3.zero, Vector3.one);
			effectCount++;
			effectTime = 0.1f;
		}
	}

	public override void EndState()
	{
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
