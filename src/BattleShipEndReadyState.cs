/*
 * Drives one timed boss skill phase. Begin fires the "EndFire" and "CannonTransform" animator
 * triggers and plays a deck sound, each post-update advances a timer, and the state ends after the
 * skill's casting time or once the boss's life reaches zero.
 */
using UnityEngine;

public class BattleShipEndReadyState : TSkillState<eSKILL>
{
    float _ActTime;
    float _Time;

    /// <summary>
    /// Latches after the sound at one second has played, so that cue fires only once.
    /// </summary>
    bool _Stage;

    public BattleShipEndReadyState()
    {
        m_eState = eSKILL.BATTLESHIP_END_READY;
    }

    public override void BeginState()
    {
        base.BeginState();


        DataTable.ST_SKILL m_skill = (DataTable.ST_SKILL)m_arg[0];

        // A missing skill row or boss ends the state at once, before the timer fields are set.
        if (m_skill == null || UnitControlManager.Instance.CurrentBoss == null)
        {
            EndState();
            return;
        }


        _ActTime = m_skill.CastingTime;
        _Time = 0;

        _Stage = false;


        if (UnitControlManager.Instance.CurrentBoss.unitObject != null)
        {
            UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("EndFire");
            UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("CannonTransform");

            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_Deck1");
        }
    }



    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {
            EndState();
            return;
        }


         _Time += GameTimer.smoothDeltaTime;

        if (_Time >= 1f && !_Stage)
        {
            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_Deck1");
            _Stage = true;
        }

        // A casting time under one second ends the state before the second sound plays.
        if (_Time >= _ActTime)
        {
            EndState();
            return;
        }
    }

    public override void EndState()
    {
        if (UnitControlManager.Instance.CurrentBoss != null)
        {
            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }
        base.EndState();
        m_caller.RemoveState(m_eState);
    }
}
