/*
 * Drives a boss skill phase that fires the "MiddleFire" animator trigger with a deck sound. It
 * ends after the skill's casting time or when the boss's life reaches zero, handing control back
 * through UseSkillend.
 */
using UnityEngine;

public class BattleShipMiddleReadyState : TSkillState<eSKILL>
{
    float _ActTime;
    float _Time;

    public BattleShipMiddleReadyState()
    {
        m_eState = eSKILL.BATTLESHIP_MIDDLE_READY;
    }

    public override void BeginState()
    {
        base.BeginState();


        DataTable.ST_SKILL skillData = (DataTable.ST_SKILL)m_arg[0];

        if (skillData == null || UnitControlManager.Instance.CurrentBoss == null)
        {
            EndState();
            return;
        }


        _ActTime = skillData.CastingTime;
        _Time = 0;


        if (UnitControlManager.Instance.CurrentBoss.unitObject != null)
        {
            UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("MiddleFire");
            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_Deck1");
        }
    }



    public override void PostUpdateState()
    {
        base.PostUpdateState();

        // A missing boss does not end the state here; the timer keeps running until the casting
        // time passes.
        if (UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {
            EndState();
            return;
        }


        _Time += GameTimer.smoothDeltaTime;

        if (_Time >= _ActTime)
        {
            EndState();
            return;
        }
    }

    public override void EndState()
    {
        // EndState also runs from BeginState when the skill row or boss is missing, so the boss is
        // null-checked before UseSkillend.
        if (UnitControlManager.Instance.CurrentBoss != null)
        {
            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }
        base.EndState();
        m_caller.RemoveState(m_eState);
    }
}
