using UnityEngine;
using FSM;

public class MagneticState : TSkillState<eSKILL>
{
	private Character	__character;

	public MagneticState()
	{
		m_eState = eSKILL.MAGNETIC;			
	}
	
	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();

		// 선정된 스킬 슬롯 정보
		DataTable.ST_SKILL _selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];

		// The second argument must be a Character; a cast of any other type throws.
		__character = (Character)m_arg[1];

		if (_selectedSkillSlot == null || __character == null)
		{
			EndState();
			return;
		}

		// 레벨 가져옴
		int _index = __character.magneticLevel - 1;
		
		// 인덱스 보정
		if (_index < 0)
			_index = 0;

		// 기존 스킬을 업글해준다
		__character.ActMagnetic = true;
		__character.MagneticRadius = _selectedSkillSlot.Arg1[_index];

		// Applied once and ended at once; the magnet flag and radius stay set after the state is
		// removed.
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
