/*
 * One-shot skill state that heals the main character by a fraction of the in-game maximum life,
 * read from the selected skill slot, and plays the slot's first effect attached to the main
 * character.
 */
using UnityEngine;
using FSM;

public class FuelRecoverState : TSkillState<eSKILL>
{
	private string	__effName = string.Empty;
	private float	__recoverPercent;
	private int		__recoverValue;

	public FuelRecoverState()
	{
		m_eState = eSKILL.FUEL_RECOVER;			
	}
	
	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();

		// 선정된 스킬 슬롯 정보
		DataTable.ST_SKILL _selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];

		__effName = _selectedSkillSlot.EffectName[0];
		__recoverPercent = _selectedSkillSlot.Arg1[0];
		// Heal amount is maxLife times the fraction, truncated toward zero; e.g. maxLife 200 and
		// Arg1[0] 0.25 gives 50.
		__recoverValue = (int)((float)DataManager.Instance.GetInGameData.maxLife * __recoverPercent);

		UnitControlManager.Instance.RecoverLife(__recoverValue);

		HFEffectManager.Instance.PlayEffect(__effName, true, UnitControlManager.Instance.MainCharacter.transform, UnitControlManager.Instance.MainCharacter.transform.position, Vector3.zero, Vector3.one);
	}
	
	/**
	 * @brief TState<T> override, 탈퇴시 호출
	 */
	public override void EndState()
	{
		__effName = string.Empty;
		__recoverValue = 0;

		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}
}
