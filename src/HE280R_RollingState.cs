/*
 * Runs a rolling charge for the current boss. After a 1 s wait it turns toward the main character,
 * or toward a fixed point when there is none. It then rolls until it leaves the screen area,
 * reappears 1000 units from its start on the far side and rolls back, and finally turns back to
 * its starting rotation. BeginState saves the start position and rotation, sets contact damage,
 * and makes the boss unhittable and raised by 260. PostUpdateState steps through the phases using
 * HaveMoveStart, HaveMoveReady, spin and state. EndState restores height, rotation, collider, hit
 * state and part 0, and stops the effect.
 */
using UnityEngine;

public class HE280R_RollingState : TSkillState<eSKILL>
{
	/// <summary>
	/// MOVE_START is the outbound run until IsInArea fails; MOVE_END is the run back to
	/// startPosition.
	/// </summary>
	private enum eRollingState
	{
		READY = 0,
		MOVE_START, // 일정 거리 이동
		MOVE_END, // HE280 이동
		END,
	}

	private string effectName;
	private float runTime;
	private float moveSpeed;
	/// <summary>
	/// Set once runTime passes 0.668 s in the second phase; from then on, the turning stops and the
	/// movement phases run.
	/// </summary>
	private bool HaveMoveReady;
	/// <summary>
	/// True once the boss is back at startPosition; it switches PostUpdateState to the spin-back
	/// from midRotation to startRotation.
	/// </summary>
	private bool spin;
	private bool HaveEffect;
	/// <summary>
	/// The boss position at BeginState. The roll returns here, and the reappearance point is 1000
	/// units from it, against moveDirection.
	/// </summary>
	private Vector3 startPosition = Vector3.zero;
	private Vector3 movePosition = Vector3.zero;
	private Vector3 unitObjectPosition = Vector3.zero;
	private Vector3 moveStartPos = Vector3.zero;
	private Vector3 moveDirection = Vector3.zero;

	private eRollingState state;
	private Effect effectHandle;
	private Quaternion startRotation;
	private Quaternion midRotation;
	private Quaternion targetRotation;

	/// <summary>
	/// The Lerp parameter, shared by RotateToTaget and the spin-back, so its value carries over
	/// from one to the other.
	/// </summary>
	private float t;
	private bool HaveMoveStart;
	private float spinTime;


	public HE280R_RollingState()
	{
		m_eState = eSKILL.HE280R_ROLLING;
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

		effectName = skillInfo.EffectName[0];
		runTime = 0;
		moveSpeed = UnitControlManager.Instance.CurrentBoss.moveSpeed;
		startPosition = UnitControlManager.Instance.CurrentBoss.transform.position;
		movePosition = startPosition;
		unitObjectPosition = UnitControlManager.Instance.CurrentBoss.unitObject.gameObject.transform.localPosition;
		moveStartPos = Vector3.zero;
		moveDirection = Vector3.zero;
		HaveMoveReady = false;
		spin = false;
		HaveEffect = false;
		state = eRollingState.READY;
		startRotation = UnitControlManager.Instance.CurrentBoss.transform.localRotation;

		HaveMoveStart = false;
		spinTime = 0.5f;

		// Damage comes from Arg1 at the boss level minus one, truncated to int; level 1 reads
		// Arg1[0], so Arg1 needs an entry for each level.
		UnitControlManager.Instance.CurrentBoss.SkillActDamage = (int)(skillInfo.Arg1[UnitControlManager.Instance.CurrentBoss.GetGameInfo.level - 1]);

		if (UnitControlManager.Instance.CurrentBoss.skillCollisionCollider != null)
			UnitControlManager.Instance.CurrentBoss.skillCollisionCollider.enabled = true;

		unitObjectPosition.y += 260f;

		UnitControlManager.Instance.CurrentBoss.UnHitable = true;
		UnitControlManager.Instance.CurrentBoss.unitObject.gameObject.transform.localPosition = unitObjectPosition;
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("HE280R_Attack_Rolling", eSoundType.FX);

		UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rolling", true);
	}

	/// <summary>
	/// The area is the native camera resolution widened by 500 units on every side, bounds
	/// included. Example: for 1280 by 720, x must lie in [-500, 1780] and y in [-500, 1220].
	/// </summary>
	private bool IsInArea()
	{
		if (UnitControlManager.Instance.CurrentBoss.transform.position.x >= -500f && UnitControlManager.Instance.CurrentBoss.transform.position.x <= UnitControlManager.Instance.gameCamera.nativeResolutionWidth + 500
			&& UnitControlManager.Instance.CurrentBoss.transform.position.y >= -500f && UnitControlManager.Instance.CurrentBoss.transform.position.y <= UnitControlManager.Instance.gameCamera.nativeResolutionHeight + 500)
			return true;

		return false;
	}

	/// <summary>
	/// This turns the boss toward targetRotation by adding 0.4 to t each frame, so it takes about 3
	/// frames. Lerp clamps t at 1.
	/// </summary>
	public void RotateToTaget()
	{
		if (HaveMoveStart == false || HaveMoveReady == true)
		{
			return;
		}

		if (HaveMoveReady == false)
		{
			if (targetRotation.eulerAngles.z != UnitControlManager.Instance.CurrentBoss.transform.localRotation.eulerAngles.z)
			{
				t += 0.4f;
				UnitControlManager.Instance.CurrentBoss.transform.localRotation = Quaternion.Lerp(startRotation, targetRotation, t);
			}
			else
			{
				t = 0.1f;
			}
		}
	}
	public override void PostUpdateState()
	{
		base.PostUpdateState();

		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			// A boss that dies mid-roll ends the skill at once, and EndState still puts back
			// height, rotation and hit state.
			if (UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
			{
				UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rolling", false);

				spin = true;

				EndState();
				return;
			}
		}


		// First phase: wait 1 s, then hide parts 0 to 3 and aim. runTime is reset so the second
		// phase counts from zero.
		if (HaveMoveStart == false)
		{
			runTime += GameTimer.smoothDeltaTime;

			if (runTime >= 1f)
			{
				for (int i = 0; i < 4; ++i)
				{
					UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.SetActive(false);
				}
				runTime = 0;
				HaveMoveStart = true;
				// temp points from the target to the boss, so LookRotation with +z as forward
				// turns the boss's local up axis away from the target.
				Vector3 temp = UnitControlManager.Instance.CurrentBoss.transform.position - new Vector3(240, -100, UnitControlManager.Instance.CurrentBoss.transform.position.z);

				if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null) temp = UnitControlManager.Instance.CurrentBoss.transform.position - UnitControlManager.Instance.MainCharacter.transform.position;

				temp.z = 0;
				temp.Normalize();
				targetRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), temp);

				Vector3 targetPos = new Vector3(240, -100, UnitControlManager.Instance.CurrentBoss.transform.position.z);;
				if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null) targetPos = UnitControlManager.Instance.MainCharacter.transform.position;

				Vector3 bossPos = UnitControlManager.Instance.CurrentBoss.transform.position;


				// The unit XY vector from the boss to the target; it stays fixed for the whole
				// outbound run.
				moveDirection = targetPos - bossPos;
				moveDirection.z = 0;
				moveDirection.Normalize();

				moveStartPos = startPosition + (moveDirection * 1000f);
			}
		}

		if (HaveMoveStart == true)
		{
			// 이펙트 시작 시간 조절.
				runTime += GameTimer.smoothDeltaTime;

			if (spin == false)
			{
				// Until 0.668 s the boss only turns; the first frame past that sets MOVE_START,
				// and movement starts on the next frame.
				if (runTime >= 0.668f)
				{
					if (HaveMoveReady == false)
					{
						HaveMoveReady = true;
						state = eRollingState.MOVE_START;
					}
					else
					{
						if (HaveEffect == false)
						{
							if (effectHandle == null)
							{
								effectHandle = HFEffectManager.Instance.PlayEffect(effectName, false, UnitControlManager.Instance.CurrentBoss.effectSlot, Vector3.zero, Vector3.zero, Vector3.one);
							}
							UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localPosition = Vector3.zero;
							UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localRotation = Quaternion.identity;
							UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localScale = Vector3.one;

							HaveEffect = true;
						}

						if (spin == false)
						{
							if (state == eRollingState.MOVE_START)
							{
								// Speed grows by 80 per frame, not per second. Example: a base
								// speed of 300 becomes 380, 460 and 540 over the first three
								// frames.
								moveSpeed += 80f;
								movePosition += moveDirection * GameTimer.smoothDeltaTime * moveSpeed;
								UnitControlManager.Instance.CurrentBoss.transform.position = movePosition;

								if (IsInArea() == false)
								{
									// Leaving the area teleports the boss so it comes back from
									// the opposite side. Example: start (640, 360) with
									// moveDirection (1, 0) gives (-360, 360).
									UnitControlManager.Instance.CurrentBoss.transform.position = startPosition - moveDirection * 1000f;
									moveSpeed = UnitControlManager.Instance.CurrentBoss.moveSpeed;
									state = eRollingState.MOVE_END;
									movePosition = UnitControlManager.Instance.CurrentBoss.transform.position;
								}
							}
							else if (state == eRollingState.MOVE_END)
							{
								// Within 30 units the return counts as done; MoveTowards never
								// overshoots, and the boss is then snapped onto startPosition.
								if (Vector3.Distance(UnitControlManager.Instance.CurrentBoss.transform.position, startPosition) > 30)
								{
									moveDirection = startPosition - UnitControlManager.Instance.CurrentBoss.transform.position;
									moveDirection.z = 0;
									moveDirection.Normalize();
									moveSpeed += 80f;
									movePosition = Vector3.MoveTowards(movePosition, startPosition, GameTimer.smoothDeltaTime * moveSpeed);
									UnitControlManager.Instance.CurrentBoss.transform.position = movePosition;
								}
								else
								{
									if (HaveEffect == true && effectHandle != null)
									{
										HFEffectManager.Instance.StopEffect(effectHandle);
										effectHandle = null;
									}

									UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rolling", false);
									spin = true;

									midRotation = UnitControlManager.Instance.CurrentBoss.transform.localRotation;

									UnitControlManager.Instance.CurrentBoss.transform.position = startPosition;

								}
							}
						}
					}
				}
				else
				{
					RotateToTaget();
				}

			}
			else
			{
				if (UnitControlManager.Instance == null || UnitControlManager.Instance.MainCharacter == null )
				{
					EndState();
					return;
				}

				spinTime -= GameTimer.smoothDeltaTime;

				// The spin-back lasts 0.5 s. t keeps rising by 0.3 per frame from whatever
				// RotateToTaget left, and Lerp clamps it at 1, so the boss holds startRotation
				// once t reaches 1.
				if (spinTime > 0)
				{
					t += 0.3f;
					UnitControlManager.Instance.CurrentBoss.transform.localRotation = Quaternion.Lerp(midRotation, startRotation, t);
					return;
				}

				EndState();
			}

		}
	}

	public override void EndState()
	{
		if (UnitControlManager.Instance.CurrentBoss != null)
		{
			UnitControlManager.Instance.CurrentBoss.transform.localRotation = startRotation;

			if (UnitControlManager.Instance.CurrentBoss.skillCollisionCollider != null)
				UnitControlManager.Instance.CurrentBoss.skillCollisionCollider.enabled = false;

			// Only y is put back to the start height; x stays where the boss is, which is
			// startPosition after a finished roll.
			movePosition = UnitControlManager.Instance.CurrentBoss.transform.position;
			movePosition.y = startPosition.y;
			UnitControlManager.Instance.CurrentBoss.transform.position = movePosition;

			state = eRollingState.END;
			unitObjectPosition.y -= 260f;
			UnitControlManager.Instance.CurrentBoss.unitObject.gameObject.transform.localPosition = unitObjectPosition;
			UnitControlManager.Instance.CurrentBoss.UnHitable = false;
			// Part 0 is reactivated whether or not the first phase hid parts 0 to 3.
			UnitControlManager.Instance.CurrentBoss.enemyPart[0].enemy.gameObject.SetActive(true);
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}

		if (effectHandle != null)
		{
			HFEffectManager.Instance.StopEffect(effectHandle);
		}

		effectHandle = null;
		base.EndState();
		m_caller.RemoveState(m_eState);
	}
}
