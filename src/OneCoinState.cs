using UnityEngine;
using FSM;

public class OneCoinState : TSkillState<eSKILL>
{
	private int	__coinValue;

	public OneCoinState()
	{
		m_eState = eSKILL.COIN_1;			
	}

	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();

		// 선정된 스킬 슬롯 정보
		DataTable.ST_SKILL _selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];
		
		// The first Arg1 entry is the coin amount, truncated toward zero.
		__coinValue = (int)_selectedSkillSlot.Arg1[0];
		
		UnitControlManager.Instance.SetCoin(__coinValue);

		// Ends in the same frame; the state lives only to apply the reward once.
		EndState();
	}

	/**
	 * @brief TState<T> override, 탈퇴시 호출
	 */
	public override void EndState()
	{
		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}
}
