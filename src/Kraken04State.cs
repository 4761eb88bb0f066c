/*
 * Slams a tentacle at the spot where the main character stands when the skill begins. BeginState
 * picks part 0 or 1, starts its "LegAttack3" animation and creates a warning projectile there.
 * ShowEffect activates the warning at casting time. Damage replaces it with six hit effects at
 * damageTime and hurts the character if still in range. PostUpdateState runs both each frame
 * before ending after the run time, and EndState releases any warning still held and clears the
 * animation.
 */
using UnityEngine;

public class Kraken04State : TSkillState<eSKILL>
{
	public Kraken04State()
	{
		m_eState = eSKILL.KRAKEN04;
	}

	private int index;
	private float castingTime;
	private float runTime;
	private float currentTime = 0f;
	private string effectName = string.Empty;
	private string hitEffectName = string.Empty;
	private bool showEffectOnce = false;
	private bool damageOnce = false;
	private Projectile projectile;
	Vector3 spawnPosition = Vector3.zero;
	Vector3 createRandomPos = Vector3.zero;
	private float effectRange;
	private float damageTime;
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
		hitEffectName = skillData.EffectName[1];
		castingTime = skillData.CastingTime;
		runTime = skillData.RunTime;
		currentTime = 0f;
		// The first argument is the half-width of the hit area and of the effect scatter. The
		// second is the time at which the damage lands.
		effectRange = skillData.Arg1[0];
		damageTime = skillData.Arg1[1];
		showEffectOnce = false;
		damageOnce = false;
		index = UnityEngine.Random.Range(0, 2);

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

		UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject.SetBool("LegAttack3", true);

		// 시점 정렬
		spawnPosition = UnitControlManager.Instance.MainCharacter.transform.position;
		// The target is the character's position moved 250 units along -z, fixed here and never
		// updated afterwards.
		spawnPosition.z -= 250f;

		GameSceneManager.Instance.gameSound.PlayOneShotAudio("Boss_Attack_Tentacle", eSoundType.FX);

		Projectile.InitData initData = new Projectile.InitData();
		initData.prefabName = effectName;
		initData.moveSpeed = 0f;
		initData.owner = null;
		initData.targetObj = null;
		projectile = UnitManager.Instance.CreateProjectile(initData);
		if (projectile != null)
		{
			projectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT;
			projectile.transform.position = spawnPosition;
			projectile.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
		}
	}

	private void ShowEffect()
	{
		if (showEffectOnce)
			return;

		if (currentTime >= castingTime)
		{
			if (projectile != null)
			{
				projectile.gameObject.SetActive(true);
				GameSceneManager.Instance.gameSound.PlayOneShotAudio("Boss_Attack_warn", eSoundType.FX);
			}
			showEffectOnce = true;
		}
	}

	private void Damage()
	{
		// damageOnce limits this to one run. Releasing the projectile and clearing the field keeps
		// EndState from releasing it again.
		if (damageOnce)
			return;

		if (currentTime >= damageTime)
		{
			GameSceneManager.Instance.gameSound.PlayOneShotAudio("Boss_Skill_Explosion", eSoundType.FX);	
			if (projectile != null)
			{
				projectile.gameObject.SetActive(false);
				projectile.Release();
				projectile = null;
			}

			for (int i = 0; i < 6; ++i)
			{
				createRandomPos = spawnPosition;
				// The int casts truncate the range, and integer Random.Range excludes the maximum,
				// so a range of 150.7 gives offsets from -150 to 149. Each effect is also moved
				// 500 units further along -z.
				createRandomPos.x += UnityEngine.Random.Range(-(int)effectRange, (int)effectRange);
				createRandomPos.y += UnityEngine.Random.Range(-(int)effectRange, (int)effectRange);
				createRandomPos.z -= 500f;

				HFEffectManager.Instance.PlayEffect(hitEffectName, true, null, createRandomPos, Vector3.zero, Vector3.one);
			}

			float characterPos = UnitControlManager.Instance.MainCharacter.transform.position.x;

			// Only x is tested, against the fixed spawn point. With spawn x 100 and range 150, the
			// character is hit anywhere from -50 to 250.
			if (characterPos >= spawnPosition.x - effectRange && characterPos <= spawnPosition.x + effectRange)
			{
				// Damage is the boss's attack power truncated to an int.
				int damage = (int)UnitControlManager.Instance.CurrentBoss.GetGameInfo.attackPower;
				UnitControlManager.Instance.MainCharacter.HarmDamage(damage);
			}

			damageOnce = true;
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

		currentTime += GameTimer.smoothDeltaTime;

		// Effects and damage are checked before the run-time test, so a frame that crosses both
		// damageTime and runTime still lands the hit.
		ShowEffect();
		Damage();

		if (currentTime > runTime)
		{
			EndState();
			return;
		}
	}

	public override void EndState()
	{
		if (projectile != null)
		{
			projectile.gameObject.SetActive(false);
			projectile.Release();
			projectile = null;
		}

		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			if (UnitControlManager.Instance.CurrentBoss.enemyPart != null && UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy != null)
			{
				UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject.SetBool("LegAttack3", false);
			}

			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
