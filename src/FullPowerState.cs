/*
 * Raises the main character, the sub character and the add weapon to the maximum level for a set
 * duration. If the original level is already at maximum, it doubles the score rate instead.
 * PostUpdateState advances the elapsed time and pushes the remaining time to the skill timer, then
 * calls EndState, which restores the levels and the score rate and removes the state from its
 * caller. A stage-clear event freezes the timer. Release undoes the buffs, the effect, the handler
 * and the score rate, but leaves character levels as they are.
 */
using UnityEngine;
using FSM;

public class FullPowerState : TSkillState<eSKILL>
{
	private DataTable.ST_SKILL __selectedSkillSlot;

	private bool				__gameOver;
	private float				__doTime;
	private float				__curTime;
	
	// @brief 현재 레벨
	private int					__nowLevel;

	// 무기 레벨업
	private bool				__isActiveColor = true;

	// 기존 점수 배율
	private float				__curScoreRate;

	// Animator
	private Animator			__upgradeAnim;

	private Effect				__upgradeItemEffect;


	public FullPowerState()
	{
		m_eState = eSKILL.FULL_POWER;
	}
	
	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();
		
		// 선정된 스킬 슬롯 정보
		__selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];
		// Recorded before any early return so every EndState path writes back the rate that held
		// at entry, which undoes the doubling below.
		__curScoreRate = UnitControlManager.Instance.ScoreRate;
		// 현재 레벨 기록
		__nowLevel = DataManager.Instance.GetInGameData.mainOrignLevel;
		
		// 없으면
		if (__selectedSkillSlot == null)
		{
			// A missing slot still runs the full EndState, which recomputes the level from
			// mainOrignLevel and any active upgrade buffs.
			EndState();
			return;
		}
		
		// These are the defaults; the optional arguments below may override them.
		__doTime = __selectedSkillSlot.RunTime;
		__gameOver = false;
		__curTime = 0.0f;
		__isActiveColor = true;
		__upgradeAnim = null;
		__upgradeItemEffect = null;

		// 타입 변경
		if (m_arg.Length >= 3)
		{
			// 변경 타입
			if (m_arg[1] != null)
			{
				// Argument layout: [1] is a bool choosing the sound-and-burst effect (true) or the
				// wing effect (false), and [2] is a float overriding the duration. They are read
				// only when at least three arguments exist, and a null entry keeps the default.
				__isActiveColor = (bool)m_arg[1];
			}

			// Duration 변경
			if (m_arg[2] != null)
			{
				__doTime = (float)m_arg[2];
			}
		}



		// 스킬 없으면
		if (__doTime <= 0 || UnitControlManager.Instance.MainCharacter == null)
		{
			// A zero or negative duration, or no main character, ends the state before anything is
			// upgraded.
			EndState();
			return;
		}

		int _maxLevel = DataManager.Instance.GetConstantValue().MaxLevel;		// 만렙

		// 이미 최대 레벨이면
		if(__nowLevel >= _maxLevel)
		{
			// In this branch no buff is added and no stage-clear handler is subscribed, so only
			// the score rate changes; e.g. 1.5 becomes 3.0 and EndState restores 1.5.
			UnitControlManager.Instance.ScoreRate *= 2.0f;
		}
		else
		{
			// 최대 업글
			UnitControlManager.Instance.MainCharacter.GetGameInfo.level = _maxLevel;
			// Sets the game-info level, then the weapon level, then the parts level and transform,
			// matching the order EndState uses to restore them.
			UnitControlManager.Instance.MainCharacter.ChangeWeaponLevel(_maxLevel);
			if (UnitControlManager.Instance.MainCharacter.UpgradeParts != null)
			{
				UnitControlManager.Instance.MainCharacter.UpgradeParts.Level = _maxLevel;
				UnitControlManager.Instance.MainCharacter.UpgradeParts.SetTransform();
			}
			
			// D 보스 : 무기알파 setting
			if(UnitControlManager.Instance.AddWeapon != null)
			{
				UnitControlManager.Instance.AddWeapon.GetGameInfo.level = _maxLevel;
				UnitControlManager.Instance.AddWeapon.Upgrade(_maxLevel);
			}
			
			// The FULL_POWER buff is what UpgradeLv2State checks to skip its weapon and transform
			// changes while this state is active.
			UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.FULL_POWER);
			if(UnitControlManager.Instance.SubCharacter != null)
			{
				UnitControlManager.Instance.SubCharacter.GetGameInfo.level = _maxLevel;
				UnitControlManager.Instance.SubCharacter.ChangeWeaponLevel(_maxLevel);
				if (UnitControlManager.Instance.SubCharacter.UpgradeParts != null)
				{
					UnitControlManager.Instance.SubCharacter.UpgradeParts.Level = _maxLevel;
				}
				UnitControlManager.Instance.SubCharacter.AddBuff(eSKILL.FULL_POWER);
			}


			// 아이템 먹었을때의 위치에서 Z값을 400을 줄인다
			// 아이템 이미지가 캐릭터에 가리는 현상 방지
			Vector3 _pos = UnitControlManager.Instance.MainCharacter.transform.position;
			_pos.z -= 400;

			if (__isActiveColor)
			{
				GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Upgrade", eSoundType.FX);

				HFEffectManager.Instance.PlayEffect("FX_MaxPowerEffect",
				                                    true,
				                                    UnitControlManager.Instance.MainCharacter.transform,
				                                    _pos,
				                                    Vector3.zero,
				                                    new Vector3(1.5f, 1.5f, 1.5f));
			}
			else
			{
				// The wing effect is kept in a field so EndState or Release can stop it.
				__upgradeItemEffect = HFEffectManager.Instance.PlayEffect("FX_MaxPower_Wing",
				                                                          false,
				                                                          UnitControlManager.Instance.MainCharacter.transform,
				                                                          _pos,
				                                                          Vector3.zero,
				                                                          new Vector3(1.5f, 1.5f, 1.5f));
				if (__upgradeItemEffect != null)
				{
					// The Animator on the effect's last sprite receives the DisAppear trigger near
					// the end of the duration.
					__upgradeAnim = __upgradeItemEffect.sprites[__upgradeItemEffect.sprites.Count - 1].gameObject.GetComponent<Animator>();
				}
			}

			// 종료 호출 받을 이벤트 추가
			StageManager.Instance.onStageClear += OnStageClear;
		}
	}
	
	/**
	 * @brief TState<T> override, 갱신시 호출
	 */
	public override void PostUpdateState ()
	{
		base.PostUpdateState();
		
		// 게임 종료가 되면 갱신하지 않는다
		if (__gameOver)
		{
			// While the stage-clear flag is set, time stops advancing, so the state stays active
			// until EndState or Release is called from elsewhere.
			return;
		}

		// 인게임 이펙트 스킬이라면 
		if (!__isActiveColor)
		{
			if(__upgradeAnim != null)
			{
				// 0.5초 남기고 이펙트 사라짐 체크
				if(__curTime >= __doTime - 0.5f)
				{
					// With a duration of 10, the trigger is set on every frame from an elapsed
					// time of 9.5 until the state ends.
					__upgradeAnim.SetTrigger("DisAppear");
				}
			}
		}

		// 종료 시간이 지나면
		if (__curTime >= __doTime)
		{
			if (__selectedSkillSlot != null)
			{
				// On expiry the skill timer is reset to the slot's RunTime, not to an overriding
				// duration. Otherwise the remaining time after the increment can dip slightly
				// below zero for one frame, e.g. 10 − 10.01.
				SetSkillTimer(UnitControlManager.Instance.skillinfo.maxPowerIndex, __selectedSkillSlot.RunTime);
			}
			EndState();
			return;
		}
		
		// 지난 시간을 체크
		__curTime += GameTimer.smoothDeltaTime;


		// 남은 시간 설정
		SetSkillTimer(UnitControlManager.Instance.skillinfo.maxPowerIndex, __doTime - __curTime);
	}
	
	/**
	 * @brief 스테이지 클리어 이벤트
	 */
	private void OnStageClear()
	{
		// Subscribed only in the upgrade branch of BeginState and removed in EndState and Release.
		__gameOver = true;
	}
	
	/**
	 * @brief TState<T> override, 탈퇴시 호출
	 */
	public override void EndState()
	{
		// 원래 레벨로 회복
		if (DataManager.Instance.GetInGameData.mainOrignLevel >= DataManager.Instance.GetConstantValue().MaxLevel)
		{
			// When the original level is below maximum, the recorded level is raised to the
			// highest active upgrade buff. The checks run in ascending order, so an original level
			// of 1 with LV2 and LV3 buffs yields 3.
			__nowLevel = DataManager.Instance.GetConstantValue().MaxLevel;
		}
		else if (UnitControlManager.Instance.MainCharacter != null)
		{
			// 포메이션 새로 갱신할 필요 없게 인게임 레벨은 냅둠
			if (UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV2))
			{
				__nowLevel = 2;
			}
			
			if (UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV3))
			{
				__nowLevel = 3;
			}
			
			if (UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.UPGRADE_LV4))
			{
				__nowLevel = 4;
			}
		}
		
		// The restored level is applied to the main character, the add weapon and the sub
		// character in the same steps BeginState used to raise them.
		if (UnitControlManager.Instance.MainCharacter != null)
		{
			UnitControlManager.Instance.MainCharacter.GetGameInfo.level = __nowLevel;
			UnitControlManager.Instance.MainCharacter.ChangeWeaponLevel(__nowLevel);
			if (UnitControlManager.Instance.MainCharacter.UpgradeParts != null)
			{
				UnitControlManager.Instance.MainCharacter.UpgradeParts.Level = __nowLevel;
				UnitControlManager.Instance.MainCharacter.UpgradeParts.SetTransform();
			}
		}
		
		// D 보스 : 무기알파 setting
		if(UnitControlManager.Instance.AddWeapon != null)
		{
			UnitControlManager.Instance.AddWeapon.GetGameInfo.level = __nowLevel;
			UnitControlManager.Instance.AddWeapon.Upgrade(__nowLevel);
		}
		
		// 아이템 해제
		if (UnitControlManager.Instance.MainCharacter != null)
		{
			UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.FULL_POWER);
		}
		
		// D 보스 : 서브 추가
		if(UnitControlManager.Instance.SubCharacter != null)
		{
			UnitControlManager.Instance.SubCharacter.GetGameInfo.level = __nowLevel;
			UnitControlManager.Instance.SubCharacter.ChangeWeaponLevel(__nowLevel);
			if (UnitControlManager.Instance.SubCharacter.UpgradeParts != null)
			{
				UnitControlManager.Instance.SubCharacter.UpgradeParts.Level = __nowLevel;
			}
			UnitControlManager.Instance.SubCharacter.RemoveBuff(eSKILL.FULL_POWER);
		}

		
		// 이펙트 없애기
		if (!__isActiveColor && __upgradeItemEffect != null)
		{
			// The effect is stored only on the wing path, so the burst effect is never stopped
			// here.
			HFEffectManager.Instance.StopEffect(__upgradeItemEffect);
		}





		// 종료 호출 받을 이벤트 삭제
		StageManager.Instance.onStageClear -= OnStageClear;
		
		__curTime = 0.0f;
		// Writing the saved rate back undoes the doubling applied when the original level was
		// already at maximum.
		UnitControlManager.Instance.ScoreRate = __curScoreRate;
		
		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}

	public override void Release()
	{
		// Unlike EndState, this path does not restore character or weapon levels.
		UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.FULL_POWER);
		if(UnitControlManager.Instance.SubCharacter != null)
		{
			UnitControlManager.Instance.SubCharacter.RemoveBuff(eSKILL.FULL_POWER);
		}
		
		// 이펙트 없애기
		if (!__isActiveColor && __upgradeItemEffect != null)
		{
			HFEffectManager.Instance.StopEffect(__upgradeItemEffect);
		}
		// 종료 호출 받을 이벤트 삭제
		StageManager.Instance.onStageClear -= OnStageClear;
		
		__curTime = 0.0f;
		UnitControlManager.Instance.ScoreRate = __curScoreRate;
		
		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}
}
