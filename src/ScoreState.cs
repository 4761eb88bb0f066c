using UnityEngine;
using FSM;

public class ScoreState : TSkillState<eSKILL>
{
	private int	__scoreValue;

	public ScoreState()
	{
		m_eState = eSKILL.SCORE;			
	}

	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();

		// Ends without touching the score when the manager or main character is missing.
		if(UnitControlManager.Instance == null)
		{
			EndState();
			return;
		}

		if(UnitControlManager.Instance.MainCharacter == null)
		{
			EndState();
			return;
		}

		// 선정된 스킬 슬롯 정보
		DataTable.ST_SKILL _selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];

		__scoreValue = (int)_selectedSkillSlot.Arg1[0];

		UnitControlManager.Instance.SetScore(__scoreValue);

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
