/*
 * Drives a boss skill phase that fires the "FrontFire" animator trigger and plays a deck sound at
 * the start. It then plays timed sounds at 0.45, 1.5 and 3 seconds, and ends after the skill's
 * casting time or once the boss's life reaches zero.
 */
using UnityEngine;

public class BattleShipFrontReadyState : TSkillState<eSKILL>
{
    float _ActTime;
    float _Time;

    /// <summary>
    /// Each stage flag latches when its timed sound plays, so every cue plays once even though the
    /// timer stays above its threshold on later frames.
    /// </summary>
    bool _Stage1;
    bool _Stage2;
    bool _Stage3;


    public BattleShipFrontReadyState()
    {
        m_eState = eSKILL.BATTLESHIP_FRONT_READY;
    }

    public override void BeginState()
    {
        base.BeginState();


        DataTable.ST_SKILL skill = (DataTable.ST_SKILL)m_arg[0];

        if (skill == null || UnitControlManager.Instance.CurrentBoss == null)
        {
            EndState();
            return;
        }


        _ActTime = skill.CastingTime;
        _Time = 0;

        _Stage1 = false;
        _Stage2 = false;
        _Stage3 = false;


        if (UnitControlManager.Instance.CurrentBoss.unitObject != null)
        {
            UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("FrontFire");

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

        // The checks are independent, so one long frame can pass several marks together; with a
        // casting time of 2 seconds the 3-second cue never plays.
        if (_Time >= 0.45f && !_Stage1)
        {
            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_Deck1");
            _Stage1 = true;
        }
        if (_Time >= 1.5f && !_Stage2)
        {
            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_DeckSmall");
            _Stage2 = true;
        }
        if (_Time >= 3f && !_Stage3)
        {
            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_Deck1");
            _Stage3 = true;
        }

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
