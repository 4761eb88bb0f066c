/*
 * Runs a timed area skill. After a scale-up and cut scene it plays a wave effect; from RunTime on
 * it strikes the boss and its on-screen parts once and works through a snapshot of the enemy list,
 * spreading the hits evenly up to CastingTime. PostUpdateState drives every step from timers
 * counted by GameTimer.smoothDeltaTime, and the one-shot steps are guarded by log_wave,
 * effect_shown and hit. After the boss hit, up to 15 extra explosions play on the boss at 0.07 s
 * intervals. One last Damage call before EndState handles every enemy not yet reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuiltyDragonSkill : TSkillState<eSKILL>
{
	private string effect1;

	private string effect2;

	private float cast_time;

	private float time;

	private float change_time;

	private float run_time;

	private float damage;

	private float attack_power;

	/// <summary>
	/// Counts ScaleUpTime down; at zero the character scales back down once.
	/// </summary>
	private float change_animation;

	private bool isScaleUPTime = true;

	private float wait_transform_time = 2f;

	private bool effect_shown;

	/// <summary>
	/// Guards the one-time cut-scene hide and wave effect.
	/// </summary>
	private bool log_wave;

	private float wait_anim_end = 2.37f;

	private bool skill_end_anim_call;

	private MainCharcterUpdatePosition posUpdateMgr = new MainCharcterUpdatePosition();

	private bool incPosition;

	private float cut_in_timer;

	/// <summary>
	/// Follow-up explosions played on the boss, capped at 15.
	/// </summary>
	private int calCount;

	/// <summary>
	/// Set by BossDamage so the boss is struck only once; it also allows the follow-up explosions
	/// to start.
	/// </summary>
	private bool hit;

	/// <summary>
	/// Index of the next snapshot entry to hit. It only grows, so each entry is hit at most once
	/// per cast.
	/// </summary>
	private int minionHitCount;

	private int bigMinionHitCount;

	private float blink_time;

	/// <summary>
	/// Snapshot of EnemyList taken by the first Damage call that sees enemies; enemies that appear
	/// later are not added.
	/// </summary>
	private List<Enemy> enemies = new List<Enemy>();

	private List<BigEnemy> bigEnemies = new List<BigEnemy>();

	public GuiltyDragonSkill()
	{
		m_eState = eSKILL.GUILTYDRAGON;
	}

	public override void BeginState()
	{
		base.BeginState();
		minionHitCount = 0;
		bigMinionHitCount = 0;
		log_wave = false;
		int levelIndex = UnitControlManager.Instance.MainCharacter.GetGameInfo.level - 1;
		if (levelIndex < 0)
		{
			levelIndex = 0;
		}
		DataTable.ST_SKILL skill = (DataTable.ST_SKILL)m_arg[0];
		cast_time = skill.CastingTime;
		change_animation = skill.ScaleUpTime;
		run_time = skill.RunTime;
		// Arg1 is flat damage for regular enemies. Arg2 is a fraction of level life for the boss,
		// its parts and big enemies.
		damage = skill.Arg1[0];
		attack_power = skill.Arg2[0];
		effect1 = skill.EffectName[0];
		this.effect2 = skill.EffectName[1];
		blink_time = skill.FxBlinkTime;
		time = 0f;
		isScaleUPTime = true;
		// The wave plays at 2.1 s; wait_anim_end (2.37 s) separately ends the animation.
		wait_transform_time = 2.1f;
		change_time = 0f;
		hit = false;
		effect_shown = false;
		wait_anim_end = 2.37f;
		skill_end_anim_call = false;
		cut_in_timer = 0f;
		calCount = 0;
		if (posUpdateMgr == null)
		{
			posUpdateMgr = new MainCharcterUpdatePosition();
		}
		incPosition = posUpdateMgr.Init();
		UnitControlManager.Instance.SetAllUnitAction(false);
		UnitControlManager.Instance.MainCharacter.SetAnimation("ActSkill");
		UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim();
		UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(isScaleUPTime);
		UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1);
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("GuiltyDragon_skill_Start");
		UnitControlManager.Instance.TagAble = false;
		enemies.Clear();
		bigEnemies.Clear();
	}

	public override void PostUpdateState()
	{
		time += GameTimer.smoothDeltaTime;
		wait_transform_time -= GameTimer.smoothDeltaTime;
		change_animation -= GameTimer.smoothDeltaTime;
		blink_time -= GameTimer.smoothDeltaTime;
		if (change_animation <= 0f && isScaleUPTime)
		{
			UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(isScaleUPTime);
			isScaleUPTime = false;
			UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(isScaleUPTime);
		}
		else if (incPosition)
		{
			posUpdateMgr.UpdataCharacterPosX();
			posUpdateMgr.UpdataCharacterPosY();
		}
		if (wait_transform_time <= 0f && !log_wave)
		{
			log_wave = true;
			UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, show: false);
			Vector3 position = UnitControlManager.Instance.MainCharacter.mainWeaponSlot.position;
			position.y += 100f;
			HFEffectManager.Instance.PlayEffect(effect1, autoRelease: true, null, position, Vector3.zero, Vector3.one);
		}
		if (blink_time <= 0f)
		{
			posUpdateMgr.ShowBlinkEffect();
		}
		// From RunTime on, every frame: the fixed effect and the boss hit fire once, and Damage
		// advances through the snapshot.
		if (run_time < time)
		{
			ShowEffect();
			BossDamage();
			Damage();
		}
		// 15 explosions at 0.07 s take about 1.05 s. They stop early if the boss is gone or
		// inactive.
		if (hit && calCount < 15 && UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.gameObject.activeSelf)
		{
			cut_in_timer += GameTimer.smoothDeltaTime;
			if (cut_in_timer >= 0.07f)
			{
				Vector3 explosionPos = UnitControlManager.Instance.CurrentBoss.gameObject.transform.position;
				explosionPos.x += UnityEngine.Random.Range(-65, 65);
				explosionPos.y += UnityEngine.Random.Range(-35, 110);
				explosionPos.z -= 30f;
				GameSceneManager.Instance.gameSound.PlayAudio("Hit");
				HFEffectManager.Instance.PlayEffect("SkillExplosion", autoRelease: true, null, explosionPos, Vector3.zero, Vector3.one);
				calCount++;
				cut_in_timer = 0f;
			}
		}
		SkillAnimEnd();
		// With t clamped to 1, this extra call reaches every snapshot enemy before the state ends.
		if (time > cast_time)
		{
			Damage();
			EndState();
		}
	}

	/// <summary>
	/// Plays effect2 once, at a fixed position.
	/// </summary>
	private void ShowEffect()
	{
		if (!effect_shown)
		{
			Vector3 position = new Vector3(240f, 400f, 430f);
			HFEffectManager.Instance.PlayEffect(effect2, autoRelease: true, null, position, Vector3.zero, Vector3.one);
			effect_shown = true;
		}
	}

	/// <summary>
	/// Looser than on-screen: accepts points up to 40 units past the left, right and bottom edges
	/// and 50 past the top. Points exactly on the far limits are rejected.
	/// </summary>
	private bool IsInArea(Vector3 pos)
	{
		if (pos.x < -40f || pos.x >= (float)UnitControlManager.Instance.gameCamera.nativeResolutionWidth + 40f || pos.y < -40f || pos.y >= (float)UnitControlManager.Instance.gameCamera.nativeResolutionHeight + 50f)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Plays the explosion at pos shifted 50 units along -z, together with the hit sound.
	/// </summary>
	private void ShowSkillExplosionEffect(Vector3 pos)
	{
		Vector3 position = pos;
		position.z -= 50f;
		HFEffectManager.Instance.PlayEffect("SkillExplosion", autoRelease: true, null, position, Vector3.zero, Vector3.one);
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("Hit");
	}

	/// <summary>
	/// Runs once per cast. It hits the boss body, if in area, and each active, living, in-area
	/// part, each for attack_power of its level life truncated to int; for example, life 5000 and
	/// attack_power 0.1 give 500. hit is set even when nothing was in area, so there is no retry.
	/// </summary>
	private void BossDamage()
	{
		if (hit || UnitControlManager.Instance.CurrentBoss == null || !UnitControlManager.Instance.CurrentBoss.gameObject.activeSelf)
		{
			return;
		}
		if (IsInArea(UnitControlManager.Instance.CurrentBoss.transform.position))
		{
			ShowSkillExplosionEffect(UnitControlManager.Instance.CurrentBoss.transform.position);
			UnitControlManager.Instance.CurrentBoss.HarmDamage((int)((float)UnitControlManager.Instance.CurrentBoss.BossInfo.Life[UnitControlManager.Instance.CurrentBoss.GetGameInfo.level - 1] * attack_power));
		}
		if (UnitControlManager.Instance.CurrentBoss.enemyPart != null)
		{
			for (int i = 0; i < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; i++)
			{
				if (!(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy == null) && UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.activeSelf && UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.EnemyInfo.Life.Count > 0 && IsInArea(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.transform.position))
				{
					ShowSkillExplosionEffect(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.transform.position);
					UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.HarmDamage((int)((float)UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.EnemyInfo.Life[UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.GetGameInfo.level - 1] * attack_power));
				}
			}
		}
		hit = true;
	}

	private void Damage()
	{
		// Returns while the live list is empty, even when a snapshot already exists.
		if (UnitControlManager.Instance.EnemyList == null || UnitControlManager.Instance.EnemyList.Count <= 0)
		{
			return;
		}
		if (enemies.Count == 0)
		{
			enemies.AddRange(UnitControlManager.Instance.EnemyList);
		}
		change_time -= GameTimer.smoothDeltaTime;
		if (change_time < 0f)
		{
			// Fraction of the hit window elapsed. Example: RunTime 1, CastingTime 3, time 2 gives
			// t 0.5, so 5 of 10 snapshot enemies (indices 0 to 4) have been processed.
			float t = (time - run_time) / (cast_time - run_time);
			if (t > 1f)
			{
				t = 1f;
			}
			int hitTarget = (int)Mathf.Lerp(0f, enemies.Count, t);
			while (minionHitCount < hitTarget)
			{
				Enemy enemy = enemies[minionHitCount];
				// Null or out-of-area entries are skipped but still counted, so they are never
				// revisited.
				if (enemy != null && IsInArea(enemy.transform.position))
				{
					int hitDamage = (int)damage;
					// Matching property scales damage by the character's PropertyDamage.
					if (UnitControlManager.Instance.MainCharacter.property == enemy.property)
					{
						hitDamage = (int)(damage * UnitControlManager.Instance.MainCharacter.CharacterInfo.PropertyDamage);
					}
					ShowSkillExplosionEffect(enemy.transform.position);
					enemy.HarmDamage(hitDamage);
				}
				minionHitCount++;
			}
			hitTarget = (int)Mathf.Lerp(0f, bigEnemies.Count, t);
			while (bigMinionHitCount < hitTarget)
			{
				BigEnemy bigEnemy = bigEnemies[bigMinionHitCount];
				if (bigEnemy != null && IsInArea(bigEnemy.transform.position))
				{
					ShowSkillExplosionEffect(bigEnemy.transform.position);
					bigEnemy.HarmDamage((int)((float)bigEnemy.EnemyInfo.Life[bigEnemy.GetGameInfo.level - 1] * attack_power));
				}
				bigMinionHitCount++;
			}
		}
	}

	/// <summary>
	/// Same restore as the other skills, and it also sets ActSkill, which EndState clears again.
	/// </summary>
	private void SkillAnimEnd()
	{
		if (!skill_end_anim_call)
		{
			wait_anim_end -= GameTimer.smoothDeltaTime;
			if (wait_anim_end <= 0f)
			{
				UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(isScaleUPTime);
				UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(act: false);
				UnitControlManager.Instance.MainCharacter.ActSkill = true;
				UnitControlManager.Instance.SetAllUnitAction(act: true);
				wait_transform_time = 3f;
				UnitControlManager.Instance.TagAble = true;
				UnitControlManager.Instance.MainCharacter.UnbeatableBySkill = true;
				skill_end_anim_call = true;
			}
		}
	}

	/// <summary>
	/// Releases position tracking only if Init succeeded, and hides the cut scene in case its timer
	/// had not run out.
	/// </summary>
	public override void EndState()
	{
		if (incPosition)
		{
			posUpdateMgr.End();
		}
		UnitControlManager.Instance.MainCharacter.ActSkill = false;
		UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, show: false);
		posUpdateMgr = null;
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
