/*
 * Spawns enemies from one boss hatch part. Begin loads enemy ids from the skill's Arg1 and AI
 * names from its EffectName into two queues, then opens the hatch. Post-update waits out the cool
 * time, then every casting-time interval dequeues one id and one AI name, creates that enemy in
 * front of the hatch and starts it. The state ends when either queue runs out, the boss dies or
 * the hatch part disappears, and ending closes the hatch and calls UseSkillend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleShipSummonEnemy01State : TSkillState<eSKILL>
{
    Queue<int> _MonNum = new Queue<int>();
    Queue<string> _AI = new Queue<string>();

    float _ActTime;
    /// <summary>
    /// Counts down first, as a delay before the casting-time spawn timer starts running.
    /// </summary>
    float _CoolTime;

    float _Time;

    Vector3 position = Vector3.zero;
    /// <summary>
    /// Index into the boss's enemyPart array for the hatch used as spawn point; BeginState resets
    /// it to the same value.
    /// </summary>
    int index = 15;
    public BattleShipSummonEnemy01State()
    {
        m_eState = eSKILL.BATTLESHIP_SUMMONENEMY_01;
    }

    public override void BeginState()
    {
        base.BeginState();

        index = 15;
        DataTable.ST_SKILL m_skill = (DataTable.ST_SKILL)m_arg[0];

        if (m_skill == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0 || UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy == null)
        {
            EndState();
            return;
        }


        _CoolTime = m_skill.CoolTime;
        _ActTime = m_skill.CastingTime;

        for (int i = 0; i < m_skill.Arg1.Count; i++)
        {
            _MonNum.Enqueue((int)m_skill.Arg1[i]);
        }

        for (int i = 0; i < m_skill.EffectName.Count; i++)
        {
            _AI.Enqueue(m_skill.EffectName[i]);
        }

        _Time = 0;






        if (UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject != null)
        {
            UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject.SetBool("Open", true);

            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_DeckOpen");
        }
    }



    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0 || _MonNum.Count <= 0 || _AI.Count <= 0 || UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy == null)
        {
            EndState();
            return;
        }




        // Example: with cool time 1 and casting time 2, nothing spawns for the first second, then
        // one enemy spawns about every 2 seconds.
        if (_CoolTime <= 0)
        {
            _Time += GameTimer.smoothDeltaTime;

            if (_Time >= _ActTime)
            {
                DataTable.ST_ENEMY _info = DataManager.Instance.GetEnemyTable(_MonNum.Dequeue());

                if (_info == null)
                {
                    Debug.LogError("BattleShipSummonEnemy01State - if (info == null)");
                }

                Enemy unit = UnitManager.Instance.CreateEnemy(_info, eUnitType.ENEMY_SUMMON, 1);

                if (unit == null)
                {
                    Debug.LogError("BattleShipSummonEnemy01State - if (unit == null)");
                }

                unit.aiName = _AI.Dequeue();

                // Example: a hatch at z = 0 puts the unit at z = -10 and the tag effect at z =
                // -60.
                position = UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.transform.position;
                position.z -= 10;
                unit.transform.position = position;

                unit.SetStateMachineByPath();
                unit.Show(true);
                unit.SetFire(true);

                position.z -= 50;
                HFEffectManager.Instance.PlayEffect("TagEffect", true, unit.transform, position, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));

                // Resetting rather than subtracting drops the overshoot, so each interval starts
                // again from zero.
                _Time = 0;
            }
        }
        else
        {
            _CoolTime -= GameTimer.smoothDeltaTime;
        }
    }

    public override void EndState()
    {

        if (UnitControlManager.Instance.CurrentBoss != null)
        {
            if (UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy != null && UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject != null)
            {
                // Closing is skipped if the hatch part is gone, but UseSkillend still runs while
                // the boss exists.
                UnitControlManager.Instance.CurrentBoss.enemyPart[index].enemy.unitObject.SetBool("Open", false);
                GameSceneManager.Instance.gameSound.PlayAudio("Battleship_DeckClose");
            }
            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }


        base.EndState();
        m_caller.RemoveState(m_eState);
    }
}
