using UnityEngine;
using FSM;

public class AtkUpState : TSkillState<eSKILL>
{
	private bool	__gameOver;
	private float	__doTime;
	private float	__curTime;
	
	// @brief 현재 레벨
	private int		__nowLevel;

	public AtkUpState()
	{
		m_eState = eSKILL.ATK_UP;			
	}
	
	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();
		
		// 선정된 스킬 슬롯 정보
		DataTable.ST_SKILL _selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];
		
		__doTime = _selectedSkillSlot.RunTime;
		__gameOver = false;
		__curTime = 0.0f;

		// 현재 레벨 기록
		__nowLevel = UnitControlManager.Instance.MainCharacter.GetGameInfo.level;

		// 최대 강화 레벨로 업그레이드
		UnitControlManager.Instance.UpgradeCharacter(DataManager.Instance.GetConstantValue().MaxLevel, true);


		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.ATK_UP);

		// 종료 호출 받을 이벤트 추가
		StageManager.Instance.onStageClear += OnStageClear;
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
			return;
		}
		
		// 종료 시간이 지나면
		if (__curTime > __doTime)
		{
			EndState();
			return;
		}

		// 지난 시간을 체크
		__curTime += GameTimer.smoothDeltaTime;
	}

	/**
	 * @brief 스테이지 클리어 이벤트
	 */
	private void OnStageClear()
	{
		// Freezes the timer; the boost then holds until EndState is called from outside.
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
		// 아이템 해제
		UnitControlManager.Instance.MainCharacter.RemoveBuff(eSKILL.ATK_UP);

		// 원래 레벨로 회복
		UnitControlManager.Instance.UpgradeCharacter(__nowLevel, true);


		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}

	public override void Release()
	{
		EndState();
	}

}
