/*
 * On entry, reads a coin amount from the first skill argument, passes it to the unit control
 * manager, then ends at once.
 */
using UnityEngine;

public class TenCoinState : TSkillState<eSKILL>
{
    int value;

    public TenCoinState()
    {
        m_eState = eSKILL.COIN_10;
    }

    public override void BeginState()
    {
        base.BeginState();

        DataTable.ST_SKILL st = (DataTable.ST_SKILL)m_arg[0];

        value = (int)st.Arg1[0];

        UnitControlManager.Instance.SetCoin(value);

        EndState();
    }

    public override void EndState()
    {
        base.EndState();

        // Removing the state from its caller means the effect is applied once and the state does
        // not remain active.
        m_caller.RemoveState(m_eState);
    }
}
