/*
 * Fires a laser from one of the boss's first two parts, chosen at random. A warning effect appears
 * at waitTime and follows a point on that part. At casting time the part switches to the skill's
 * weapon and fires, and after CoolTime more seconds it gets its own weapon back. PostUpdateState
 * calls ShowEffect, UpdataTraceProjectilePos and fire each frame in that order, all reading
 * currentTime. It ends the state once run time passes or the boss or main character is gone.
 */
using UnityEngine;

public class Kraken03State : TSkillState<eSKILL>
{
	public Kraken03State()
	{
		m_eState = eSKILL.KRAKEN03;
	}

	private string effectName = string.Empty;
	private string mainWeaponName;
	private float castingTime;

	private float runTime;
	private float returnTime;
	private float waitTime;
	private float currentTime = 0f;

	private int index;
	private float angle;
	private bool showEffectOnce = false;
	private bool fireOnce = false;
	private bool endflag = false;

	private Projectile effectProjectile = null;
	private Projectile fireProjectile = null;
	private Transform[] endEffectTransform;

	public override void BeginState()
	{
		base.BeginState();
		DataTable.ST_SKILL skillData = (DataTable.ST_SKILL)m_arg[0];

		if (skillData == null || UnitControlManager.Instance.CurrentBoss == null)
		{
			EndState();
			return;
		}

		effectName = skillData.EffectName[0];
		castingTime = skillData.CastingTime;
		runTime = skillData.RunTime;
		// CoolTime serves as the delay between firing and giving the part its own weapon back.
		returnTime = skillData.CoolTime;
		currentTime = 0f;
		mainWeaponName = skillData.EffectName[1];
		waitTime = skillData.Arg1[1];
		showEffectOnce = false;
		fireOnce = false;
		endflag = false;
		// index must be set before Angle() runs. Index 0 gives 5 to 10 degrees and index 1 gives
		// -10 to -5, because integer Random.Range excludes 11 and 2.
		index = UnityEngine.Random.Range(0, 2);
		angle = Angle();
		effectProjectile = null;
		fireProjectile = null;

		if (UnitControlManager.Instance.CurrentBoss.enemyPart == null)
		{
			EndState();
			return;
		}

		if (UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy == null)
		{
			EndState();
			return;
		}

		if (UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject != null)
		{
			UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject.SetBool("LegAttack2", true);
			// The warning and the laser are placed at the second-to-last of these transforms; the
			// list includes the unitObject's own transform.
			endEffectTransform = UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject.GetComponentsInChildren<Transform>();
		}
	}

	private void ShowEffect()
	{
		// A stationary boss hides and drops the warning. Once showEffectOnce is set, the warning
		// is not created again.
		if (!UnitControlManager.Instance.CurrentBoss.Move && effectProjectile != null)
		{
			effectProjectile.gameObject.SetActive(false);
			effectProjectile = null;
		}

		if (showEffectOnce || effectProjectile != null)
			return;

		if (waitTime > currentTime)
			return;

		Projectile.InitData initData = new Projectile.InitData();
		initData.prefabName = effectName;
		initData.moveSpeed = 0f;
		initData.owner = UnitControlManager.Instance.CurrentBoss;
		initData.targetObj = null;
		effectProjectile = UnitManager.Instance.CreateProjectile(initData);

		if (effectProjectile == null)
			return;

		effectProjectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT;
		effectProjectile.OwnDamage = 0f;
		effectProjectile.transform.rotation = Quaternion.identity;
		// The warning turns three times as far as the laser: angle 7 tilts it 21 degrees about z,
		// while the laser tilts only 7.
		effectProjectile.gameObject.transform.Rotate(0f, 0f, angle * 3f, (Space.Self));

		if (endEffectTransform == null)
			return;
		effectProjectile.SetFire(true);
		showEffectOnce = true;
	}

	private void UpdataTraceProjectilePos()
	{
		if (effectProjectile == null || !showEffectOnce)
			return;

		// This needs at least two transforms. The main character's z replaces the boss's z
		// whenever a main character exists.
		Vector3 tracePos = endEffectTransform[endEffectTransform.Length - 2].position;
		Vector3 bossFixedPosition = UnitControlManager.Instance.CurrentBoss.transform.position;
		tracePos.z = bossFixedPosition.z;


		// 캐릭터와 시점 동일화
		if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
		{
			tracePos.z = UnitControlManager.Instance.MainCharacter.gameObject.transform.position.z;
		}

		effectProjectile.gameObject.transform.position = tracePos;
	}

	private void fire()
	{
		if (endflag)
		{
			return;
		}

		// If no projectile is found under the weapon's first slot, fireOnce stays false, so the
		// whole step, weapon change included, runs again next frame.
		if (!fireOnce)
		{
			if (currentTime >= castingTime)
			{
				if (effectProjectile != null)
				{
					effectProjectile.ForceDie();
				}
				if (UnitControlManager.Instance.CurrentBoss.enemyPart == null)
				{
					return;
				}
				if (UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy == null)
				{
					return;
				}

				// The part keeps its current attack speed while its main weapon becomes the one
				// named by the second effect name.
				UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.ChangeMainWeapon(mainWeaponName, UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.GetGameInfo.attackSpeed);
				UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.SetFire(true);




				if (UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.GetWeapon != null)
				{
                    fireProjectile = UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.GetWeapon.projectileSlotData[0].slot.GetComponentInChildren<Projectile>();
				}

				if (fireProjectile == null)
				{
					return;
				}

				fireProjectile.transform.rotation = Quaternion.identity;
				fireProjectile.transform.localScale = ((Vector3.one));
				fireProjectile.gameObject.transform.Rotate(0, 0, angle, (Space.Self));

				if (endEffectTransform == null)
				{
					return;
				}

				Vector3 tracePos = endEffectTransform[endEffectTransform.Length - 2].position;
				Vector3 fixedPosition = UnitControlManager.Instance.CurrentBoss.transform.position;
				tracePos.z = fixedPosition.z;

				// 캐릭터와 시점 동일화
				if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
				{
					tracePos.z = UnitControlManager.Instance.MainCharacter.gameObject.transform.position.z;
				}

				fireProjectile.gameObject.transform.position = tracePos;
				fireProjectile.SetFire(true);

				GameSceneManager.Instance.gameSound.PlayAudio("Item_Laser", false, eSoundType.FX);

				fireOnce = true;
			}
		}
		else if (fireOnce)
		{
			// With casting 1.5 s and CoolTime 2 s, the laser fires at about 1.5 s, the countdown
			// starts on the next update and the weapon is restored near 3.5 s, provided run time
			// has not passed.
			returnTime -= GameTimer.smoothDeltaTime;
			if (returnTime < 0f)
			{
				if (UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy != null)
				{
					// mainWeaponName is reused to hold the part's own weapon from EnemyInfo, and
					// endflag stops fire from doing anything further.
					mainWeaponName = UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.EnemyInfo.WeaponName;
					UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.SetFire(false);
					UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.ChangeMainWeapon(mainWeaponName, UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.GetGameInfo.attackSpeed);
				}
				endflag = true;
			}
		}
	}

	public override void PostUpdateState()
	{
		base.PostUpdateState();
		if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0 || UnitControlManager.Instance.MainCharacter == null)
		{
			EndState();
			return;
		}

		currentTime += GameTimer.smoothDeltaTime;

		ShowEffect();
		UpdataTraceProjectilePos();
		fire();

		// The test is strictly greater, so the state survives the frame in which currentTime
		// equals runTime.
		if (currentTime > runTime)
		{
			EndState();
			return;
		}
	}

	private int Angle()
	{
		if (index == 0)
		{
			return UnityEngine.Random.Range(5, 11);
		}
		return -UnityEngine.Random.Range(5, 11);
	}
	public override void EndState()
	{
		if (effectProjectile != null)
		{			
			effectProjectile.ForceDie();
		}

		if (fireProjectile != null)
		{
			fireProjectile.ForceDie();
		}
		fireProjectile = null;
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			if (UnitControlManager.Instance.CurrentBoss.enemyPart != null && UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy != null)
			{
				UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject.SetBool("LegAttack2", false);
			}

			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}
		
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
