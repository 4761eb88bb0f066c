/*
 * Runs a timed skill in which the main character scales up, marks up to a level-based number of
 * on-screen enemies and then launches one homing projectile per marked entry. BeginState reads the
 * skill table row from m_arg[0], resets every timer and flag, and freezes the other units. Each
 * PostUpdateState call counts the timers down by GameTimer.smoothDeltaTime. As each timer expires
 * it runs target selection and marking (SetTargetUnit, ShowEffect), then the launch (FireBird),
 * then the animation restore (SkillAnimEnd). skill_targets, target_count and attack_rate are
 * shared by these steps, so targets must be chosen before anything is marked or launched; EndState
 * clears the list and hides the markers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EagleEyesState : TSkillState<eSKILL>
{
	private string effect1;

	private string effect2;

	private float cast_time;

	/// <summary>
	/// Starts 0.3 s before scale_up_time runs out; once it expires, target selection and marking
	/// run every frame.
	/// </summary>
	private float change_time;

	private float wait_time;

	private float damage_time;

	/// <summary>
	/// Arrows for the current level. The boss path counts it down as parts are taken, so later code
	/// sees only the arrows left.
	/// </summary>
	private int arrow_max;

	private float arrow_speed;

	private float scale_up_time;

    private bool isScaleUPTime = true;

    private float wait_transform_time = 2f;

	private float time;

	private bool fire;

	private bool fire_bird;

	private MainCharcterUpdatePosition posUpdateMgr = new MainCharcterUpdatePosition();

	/// <summary>
	/// Reset to CastingTime in BeginState; counts down to the point where SkillAnimEnd hands
	/// control back.
	/// </summary>
	private float wait_anim_end = 2.467f;

	private bool skill_end_anim_call;

	private List<BaseUnit> skill_targets = new List<BaseUnit>();

	/// <summary>
	/// First used as the insert position while boss parts are collected, then as the index of the
	/// next entry ShowEffect marks. It is reset to 0 between the two uses.
	/// </summary>
	private int target_count;

	/// <summary>
	/// Marker projectiles spawned by ShowEffect, kept so EndState can deactivate them.
	/// </summary>
	private LinkedList<Projectile> effects = new LinkedList<Projectile>();

	/// <summary>
	/// basis_bird and move_bird spread the bird launch x positions left and right of 240; see
	/// FireBird.
	/// </summary>
	private float basis_bird;

	private float move_bird;

	private Vector3 birdPos = Vector3.zero;

	private float effect_max;

	/// <summary>
	/// Share of a boss's or big enemy's life that each arrow takes: effect_max divided by the
	/// arrows aimed at them.
	/// </summary>
	private float attack_rate;

	private float blink_time;

	/// <summary>
	/// Set once targets are fixed, so SetTargetUnit stops searching on later frames.
	/// </summary>
	private bool unitAdd;

	private bool incPosition;

	public EagleEyesState()
	{
		m_eState = eSKILL.EAGLE_EYES;
	}

	public override void BeginState()
	{
		base.BeginState();
		// Level is 1-based in game info. Clamping at 0 makes level 0 read the first entry of the
		// per-level Arg arrays.
		int levelIndex = UnitControlManager.Instance.MainCharacter.GetGameInfo.level - 1;
		if (levelIndex < 0)
		{
			levelIndex = 0;
		}
		DataTable.ST_SKILL skillInfo = (DataTable.ST_SKILL)m_arg[0];
		cast_time = skillInfo.CastingTime;
		scale_up_time = skillInfo.ScaleUpTime;
		// Example: ScaleUpTime 1.5 gives change_time 1.2, so targeting starts 0.3 s before the
		// scale-down.
		change_time = scale_up_time - 0.3f;
		arrow_max = (int)skillInfo.Arg1[levelIndex];
		effect_max = skillInfo.Arg2[0];
		arrow_speed = skillInfo.Arg3[levelIndex];
		effect1 = skillInfo.EffectName[0];
		this.effect2 = skillInfo.EffectName[1];
		wait_time = skillInfo.RunTime;
		blink_time = skillInfo.FxBlinkTime;
		time = 0f;
		isScaleUPTime = true;
		wait_transform_time = 2f;
		damage_time = 0.05f;
		fire = false;
		fire_bird = false;
		wait_anim_end = skillInfo.CastingTime;
		skill_end_anim_call = false;
		target_count = 0;
		effects.Clear();
		move_bird = 50f;
		// Starts at -50, so odd-numbered birds begin 50 units left of center.
		basis_bird = 0f - move_bird;
		attack_rate = 0f;
		target_count = 0;
		unitAdd = false;
		if (posUpdateMgr == null)
		{
			posUpdateMgr = new MainCharcterUpdatePosition();
		}
		// The result decides whether position updates run each frame and whether End is called in
		// EndState.
		incPosition = posUpdateMgr.Init();
		birdPos.y -= 120f;
		// Other units stop acting and tagging is blocked until SkillAnimEnd restores them.
		UnitControlManager.Instance.SetAllUnitAction(false);
		UnitControlManager.Instance.MainCharacter.SetAnimation("ActSkill");
		UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim();
		UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(isScaleUPTime);
		UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1);
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("KingLion_Skill_Start");
		UnitControlManager.Instance.TagAble = false;
	}

	/// <summary>
	/// True when pos lies at least 20 units inside the camera's native resolution on both axes; a
	/// point exactly 20 units in still counts.
	/// </summary>
	private bool IsInArea(Vector3 pos)
	{
		if (pos.x < 20f || pos.x > (float)UnitControlManager.Instance.gameCamera.nativeResolutionWidth - 20f || pos.y < 20f || pos.y > (float)UnitControlManager.Instance.gameCamera.nativeResolutionHeight - 20f)
		{
			return false;
		}
		return true;
	}

	private void SetTargetUnit()
	{
		if (unitAdd)
		{
			return;
		}
		if (UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.gameObject.activeSelf)
		{
			if (UnitControlManager.Instance.CurrentBoss.enemyPart != null)
			{
				for (int i = 0; i < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; i++)
				{
					if (arrow_max <= 0)
					{
						break;
					}
					if (!(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy == null) && UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.activeSelf && !(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.collider2D == null) && UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.EnemyInfo.Life.Count > 0 && IsInArea(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.transform.position))
					{
						// Parts fill indices 0, 1, 2… Each one taken uses up one arrow.
						skill_targets.Insert(target_count, UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy);
						arrow_max--;
						target_count++;
					}
				}
			}
			// If the boss body is off screen, has no collider or no arrows are left, the parts
			// taken above are the targets. With none taken, the search runs again next frame.
			if (UnitControlManager.Instance.CurrentBoss.collisionCollider == null || !IsInArea(UnitControlManager.Instance.CurrentBoss.transform.position) || arrow_max <= 0)
			{
				unitAdd = skill_targets.Count > 0;
				target_count = 0;
				return;
			}
			// Example: arrow_max 5 with 2 parts taken leaves 3 arrows. attack_rate becomes
			// effect_max / 3, and the boss is inserted at indices 0 to 2, so the list reads boss,
			// boss, boss, part, part.
			attack_rate = effect_max / (float)arrow_max;
			for (int j = 0; j < arrow_max; j++)
			{
				skill_targets.Insert(j, UnitControlManager.Instance.CurrentBoss);
			}
			unitAdd = true;
			target_count = 0;
		}
		else
		{
			// With no enemies at all, the list is emptied and unitAdd stays false, so the search
			// repeats next frame.
			if (UnitControlManager.Instance.EnemyList.Count <= 0 && UnitControlManager.Instance.BigEnemyList.Count <= 0)
			{
				skill_targets.Clear();
				return;
			}
			if (UnitControlManager.Instance.EnemyList.Count > 0)
			{
				// Takes at most min(arrow_max, EnemyList.Count) regular enemies. Each pass picks
				// the first active enemy not yet chosen, so no enemy is listed twice.
				for (int k = 0; k < arrow_max; k++)
				{
					if (k < UnitControlManager.Instance.EnemyList.Count)
					{
						foreach (Enemy enemy in UnitControlManager.Instance.EnemyList)
						{
							if (!(enemy == null) && enemy.gameObject.activeSelf && !skill_targets.Contains(enemy))
							{
								skill_targets.Add(enemy);
								break;
							}
						}
					}
					else
					{
						break;
					}
				}
			}
			if (UnitControlManager.Instance.BigEnemyList.Count > 0)
			{
				// Whatever arrows are left after regular enemies go to big enemies, round-robin.
				// If arrowsLeft is 0, the division below yields infinity or NaN, but no big enemy is hit
				// in that case.
				int arrowsLeft = arrow_max - skill_targets.Count;
				// Example: arrow_max 6 with 2 regular targets leaves 4 arrows. Each takes
				// effect_max / 4, and two passes over 2 big enemies list each of them twice.
				attack_rate = effect_max / (float)arrowsLeft;
				// If every BigEnemy entry is null, arrowsLeft never drops and this loop does not exit.
				while (arrowsLeft > 0)
				{
					// Each big enemy is appended after the last target.
					foreach (BigEnemy bigEnemy in UnitControlManager.Instance.BigEnemyList)
					{
						if (!(bigEnemy == null))
						{
							skill_targets.Add(bigEnemy);
							arrowsLeft--;
						}
					}
				}
			}
			unitAdd = true;
			target_count = 0;
		}
	}

	/// <summary>
	/// Marks one target every 0.05 s with a stationary effect1 projectile parented to the target.
	/// Boss entries get a random offset, so repeated marks on one boss scatter over its body. After
	/// the last entry, fire stops further marking and target_count returns to 0.
	/// </summary>
	private void ShowEffect()
	{
		if (fire || skill_targets.Count <= 0)
		{
			return;
		}
		if (skill_targets[target_count] != null)
		{
			damage_time -= GameTimer.smoothDeltaTime;
			if (damage_time <= 0f)
			{
				Vector3 position = skill_targets[target_count].transform.position;
				Transform transform = skill_targets[target_count].transform;
				if (skill_targets[target_count].unitType == eUnitType.BOSS)
				{
					position.x += UnityEngine.Random.Range(-30f, 30f);
					position.y += UnityEngine.Random.Range(-50f, 150f);
				}
				Projectile.InitData initData = new Projectile.InitData();
				initData.prefabName = effect1;
				initData.moveSpeed = 0f;
				initData.owner = UnitControlManager.Instance.MainCharacter;
				initData.targetObj = skill_targets[target_count].gameObject;
				Projectile projectile = UnitManager.Instance.CreateProjectile(initData, addToList: true);
				if (projectile != null)
				{
					projectile.gameObject.SetActive(value: true);
					position.z -= 200f;
					// Parenting makes the marker follow the target as it moves.
					projectile.transform.parent = transform;
					projectile.transform.position = position;
					projectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT_EFFECT;
					projectile.transform.localScale = Vector3.one;
					effects.AddFirst(projectile);
				}
				damage_time = 0.05f;
				target_count++;
				if (target_count >= skill_targets.Count)
				{
					fire = true;
					target_count = 0;
				}
			}
		}
	}

	/// <summary>
	/// Runs once after targets exist. It launches one effect2 projectile per non-null entry toward
	/// that entry at arrow_speed, with the hit's damage stored in OwnDamage.
	/// </summary>
	private void FireBird()
	{
		if (fire_bird || skill_targets.Count <= 0)
		{
			return;
		}
		birdPos = UnitControlManager.Instance.MainCharacter.transform.position;
		for (int i = 0; i < skill_targets.Count; i++)
		{
			if (skill_targets[i] == null)
			{
				continue;
			}
			// x is reset to 240 for each bird and then offset. Example: entries 0 to 3 get x 290,
			// 190, 340 and 140. Parity follows the list index, so skipped null entries still
			// count.
			birdPos.x = 240f;
			if (i % 2 == 0)
			{
				birdPos.x += move_bird;
				move_bird += 50f;
			}
			else
			{
				birdPos.x += basis_bird;
				basis_bird -= 50f;
			}
			Projectile.InitData initData = new Projectile.InitData();
			initData.prefabName = effect2;
			initData.moveSpeed = arrow_speed;
			initData.owner = UnitControlManager.Instance.MainCharacter;
			initData.targetObj = skill_targets[i].gameObject;
			// Any other unit type, such as a regular enemy, keeps 0 here.
			float damage = 0f;
			if (skill_targets[i].unitType == eUnitType.BOSS)
			{
				Boss boss = skill_targets[i].gameObject.GetComponent<Boss>();
				if (boss != null)
				{
					if (boss.skillTargetObj != null)
					{
						initData.targetObj = boss.skillTargetObj;
					}
					// A boss uses skillTargetObj as the aim point when set, and takes attack_rate
					// of its level life per arrow.
					damage = (float)boss.BossInfo.Life[boss.GetGameInfo.level - 1] * attack_rate;
				}
			}
			else if (skill_targets[i].unitType == eUnitType.ENEMY_PART)
			{
				Enemy part = skill_targets[i].gameObject.GetComponent<Enemy>();
				if (part != null)
				{
					// Parts take their level life times effect_max per arrow, not split by
					// attack_rate.
					damage = (float)part.EnemyInfo.Life[part.GetGameInfo.level - 1] * effect_max;
				}
			}
			else if (skill_targets[i].unitType == eUnitType.BIG_ENEMY)
			{
				BigEnemy bigEnemy = skill_targets[i].gameObject.GetComponent<BigEnemy>();
				if (bigEnemy != null)
				{
					damage = (float)bigEnemy.EnemyInfo.Life[bigEnemy.GetGameInfo.level - 1] * attack_rate;
				}
			}
			Projectile projectile = UnitManager.Instance.CreateProjectile(initData, addToList: true);
			if (!(projectile == null))
			{
				projectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT_KILL;
				projectile.transform.position = birdPos;
				projectile.OwnDamage = damage;
				projectile.SetFire(act: true);
			}
		}
		fire_bird = true;
	}

	/// <summary>
	/// When wait_anim_end runs out, this reverses the BeginState setup once: scale down, skill
	/// animation off, units acting and tagging allowed. It also sets UnbeatableBySkill. Setting
	/// wait_transform_time to 3 pauses the per-frame cut-scene hide for 3 s.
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
				UnitControlManager.Instance.SetAllUnitAction(act: true);
				UnitControlManager.Instance.TagAble = true;
				UnitControlManager.Instance.MainCharacter.UnbeatableBySkill = true;
				wait_transform_time = 3f;
				skill_end_anim_call = true;
			}
		}
	}

	/// <summary>
	/// All timers advance before any is checked, so every threshold is measured from BeginState.
	/// The else-if skips position updates on the one frame the scale flips.
	/// </summary>
	public override void PostUpdateState()
	{
		time += GameTimer.smoothDeltaTime;
		wait_transform_time -= GameTimer.smoothDeltaTime;
		scale_up_time -= GameTimer.smoothDeltaTime;
		change_time -= GameTimer.smoothDeltaTime;
		wait_time -= GameTimer.smoothDeltaTime;
		blink_time -= GameTimer.smoothDeltaTime;
		if (scale_up_time <= 0f && isScaleUPTime)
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
		// Once expired, the cut scene is told to hide on every frame until SkillAnimEnd raises the
		// timer.
		if (wait_transform_time <= 0f)
		{
			UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, show: false);
		}
		if (blink_time <= 0f)
		{
			posUpdateMgr.ShowBlinkEffect();
		}
		// SetTargetUnit runs first, because ShowEffect does nothing while the list is empty.
		if (change_time <= 0f)
		{
			SetTargetUnit();
			ShowEffect();
		}
		// With an empty target list FireBird returns and is tried again next frame.
		if (wait_time <= 0f)
		{
			FireBird();
		}
		SkillAnimEnd();
		// time and wait_anim_end both count against CastingTime, so the restore in SkillAnimEnd
		// lands on or just before the frame that ends the state.
		if (time > cast_time)
		{
			EndState();
		}
	}

	/// <summary>
	/// Releases position tracking only if Init succeeded, then nulls the manager so the next
	/// BeginState builds a fresh one. Markers are hidden and targets cleared before the base class
	/// and caller drop the state.
	/// </summary>
	public override void EndState()
	{
		if (incPosition)
		{
			posUpdateMgr.End();
		}
		posUpdateMgr = null;
		if (effects != null)
		{
			foreach (Projectile effect in effects)
			{
				if (!(effect == null))
				{
					effect.gameObject.SetActive(value: false);
				}
			}
			effects.Clear();
		}
		skill_targets.Clear();
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
