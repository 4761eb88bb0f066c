using UnityEngine;
using FSM;
/**
 * @brief 주어진 시간동안 주 무기를 와이드 레이저로 바꾼다
 */
 public class WideLaserState : TSkillState<eSKILL>
{
	// DB에서 지정한 데이터
	private DataTable.ST_SKILL	__selectedSkillSlot = null;
	private string				__fileName;
	private string				__fileNameB;
	// 게임 종료 여부
	private bool				__gameOver = false;
	// 지속 시간
	private float				__doTime;
	// 지난 시간
	private float				__curTime;

	public WideLaserState()
	{
		m_eState = eSKILL.WIDE_LASER;			
	}




	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();

		// 선정된 스킬 슬롯 정보
		__selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];

		// 슬롯이 없어요
		if (__selectedSkillSlot == null)
		{
			EndState();
			return;
		}

		__fileName = __selectedSkillSlot.EffectName[0];
		__fileNameB = __selectedSkillSlot.EffectName[1];

		__doTime = __selectedSkillSlot.RunTime;
		__gameOver = false;
		__curTime = 0.0f;

		// An optional second argument overrides the table's run time.
		if (m_arg.Length >= 2)
		{
			if (m_arg[1] != null)
			{
				__doTime = (float)m_arg[1];
			}
		}

		// A zero or negative duration, or no main character, ends the state at once without
		// changing the weapon.
		if (__doTime <= 0 || UnitControlManager.Instance.MainCharacter == null)
		{
			EndState();
			return;
		}

		eUnitProperty _property = UnitControlManager.Instance.MainCharacter.property;

		string _selectWeaponStr = __fileName;
		// Blue units take the second effect name; every other property takes the first.
		if (_property == eUnitProperty.BLUE)
			_selectWeaponStr = __fileNameB;
		
		// 주 무기 변경
		UnitControlManager.Instance.MainCharacter.ChangeMainWeapon(_selectWeaponStr, UnitControlManager.Instance.MainCharacter.GetGameInfo.attackSpeed);
		
		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.WIDE_LASER);

		// 종료 호출 받을 이벤트 추가
		StageManager.Instance.onStageClear += OnStageClear;
		GameSceneManager.Instance.gameSound.PlayAudio("Item_Laser", false, eSoundType.FX);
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
			// After stage clear the timer stops, and the laser stays until something else ends the
			// state.
			return;
		}
		
		// 종료 시간이 지나면
		if (__curTime >= __doTime)
		{
			if (__selectedSkillSlot != null)
			{
				// Resets the displayed timer to the full table run time once the laser ends.
				SetSkillTimer(UnitControlManager.Instance.skillinfo.wideLaserIndex, __selectedSkillSlot.RunTime);
			}
			
			EndState();
			return;
		}
		
		// 지난 시간을 체크
		__curTime += GameTimer.smoothDeltaTime;
		
		// 남은 시간 설정
		SetSkillTimer(UnitControlManager.Instance.skillinfo.wideLaserIndex, __doTime - __curTime);
	}
	
	
	/**
	 * @brief 스테이지 클리어 이벤트
	 */
	private void OnStageClear()
	{
		__gameOver = true;
	}


	/**
	 * @brief TState<T> override, 탈퇴시 호출
	 */
	public override void EndState()
	{
		// 종료 호출 받을 이벤트 삭제
		StageManager.Instance.onStageClear -= OnStageClear;

		__curTime = 0.0f;

		if (UnitControlManager.Instance.MainCharacter != null)
		{
			// 무기 이펙트 회복
			UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.WIDE_LASER);
			// Restores the weapon named in CharacterInfo, not whatever weapon was held before the
			// laser.
			UnitControlManager.Instance.MainCharacter.ChangeMainWeapon(UnitControlManager.Instance.MainCharacter.CharacterInfo.WeaponName, UnitControlManager.Instance.MainCharacter.GetGameInfo.attackSpeed);
		}


		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}

	public override void Release()
	{
		// Release takes the full exit path, so the handler is unsubscribed and the weapon
		// restored.
		EndState();
	}

}
