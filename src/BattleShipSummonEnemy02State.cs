/*
 * Spawns enemies from two boss hatch parts, left and right, at the same time. Begin splits the
 * skill's Arg1 enemy ids and EffectName AI names into a left and a right queue pair, then opens
 * whichever hatches exist. Post-update waits out the cool time, then each casting-time interval
 * spawns one enemy per side. A side spawns only while its hatch part exists and both of its queues
 * hold items. The state ends when the boss dies or both sides are spent, and ending closes the
 * hatches and calls UseSkillend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleShipSummonEnemy02State : TSkillState<eSKILL>
{
    //몬스터 번호
    Queue<int> _MonNum_L = new Queue<int>();
    Queue<int> _MonNum_R = new Queue<int>();

    //AI
    Queue<string> _AI_L = new Queue<string>();
    Queue<string> _AI_R = new Queue<string>();

    float _ActTime;
    float _CoolTime;

    float _Time;

    /// <summary>
    /// Indices into the boss's enemyPart array for the two hatches; BeginState resets them and
    /// Scale to these values.
    /// </summary>
    int Left = 26;
    int Right = 27;

    Vector3 Scale = new Vector3(0.3f, 0.3f, 0.3f);

    public BattleShipSummonEnemy02State()
    {
        m_eState = eSKILL.BATTLESHIP_SUMMONENEMY_02; 
    }

    public override void BeginState()
    {
        base.BeginState();
        Left = 26;
        Right = 27;
        Scale = new Vector3(0.3f, 0.3f, 0.3f);
        DataTable.ST_SKILL m_skill = (DataTable.ST_SKILL)m_arg[0];

        // The state starts if at least one hatch part exists; the other side is then skipped by
        // its summon method.
        if (m_skill == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0 || (UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy == null && UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy == null))
        {
            EndState();
            return;
        }


        _CoolTime = m_skill.CoolTime;
        _ActTime = m_skill.CastingTime;


        // Integer halving puts the first half in the left queues and the rest in the right.
        // Example: 5 ids give indices 0-1 to the left and 2-4 to the right, so the right side gets
        // the odd extra.
        for (int i = 0; i < (m_skill.Arg1.Count / 2); i++)
        {
            _MonNum_L.Enqueue((int)m_skill.Arg1[i]);
        }

        for (int i = 0; i < (m_skill.EffectName.Count / 2); i++)
        {
            _AI_L.Enqueue(m_skill.EffectName[i]);
        }

        for (int i = (m_skill.Arg1.Count / 2); i < m_skill.Arg1.Count; i++)
        {
            _MonNum_R.Enqueue((int)m_skill.Arg1[i]);
        }

        for (int i = (m_skill.EffectName.Count / 2); i < (m_skill.EffectName.Count); i++)
        {
            _AI_R.Enqueue(m_skill.EffectName[i]);
        }

        _Time = 0;


        if (UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy != null && UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy.unitObject != null)
        {
            UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy.unitObject.SetBool("Open", true);
        }

        if (UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy != null && UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy.unitObject != null)
        {
            UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy.unitObject.SetBool("Open", true);
        }

        // The open sound plays once for both hatches, even when only one hatch is present.
        GameSceneManager.Instance.gameSound.PlayAudio("Battleship_DeckOpen");
    }

    /// <summary>
    /// Spawns the next left enemy 10 units lower in z than its hatch. It sets aiName before calling
    /// SetStateMachineByPath, then shows the enemy and enables firing.
    /// </summary>
    void SummonLeft()
    {
        // Returning early leaves both queues untouched, so a side with a missing hatch keeps its
        // items.
        if (UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy == null || _MonNum_L.Count <= 0 || _AI_L.Count <= 0)
        {
            return;
        }

        DataTable.ST_ENEMY _info = DataManager.Instance.GetEnemyTable(_MonNum_L.Dequeue());

        if (_info == null)
        {
            Debug.LogError("BattleShipSummonEnemy02State - if (info == null)");
        }

        Enemy unit = UnitManager.Instance.CreateEnemy(_info, eUnitType.ENEMY_SUMMON, 1);

        if (unit == null)
        {
            Debug.LogError("BattleShipSummonEnemy02State - if (unit == null)");
        }

        Vector3 position = UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy.transform.position;
        position.z -= 10;
        unit.transform.position = position;

        unit.aiName = _AI_L.Dequeue();

        unit.SetStateMachineByPath();

        unit.Show(true);
        unit.SetFire(true);

        // The tag effect sits a further 50 units down in z from the spawned unit, 60 from the
        // hatch.
        position.z -= 50;
        HFEffectManager.Instance.PlayEffect("TagEffect", true, unit.transform, position, Vector3.zero, Scale);
    }
    /// <summary>
    /// Mirror of SummonLeft, using the right hatch and the right queues.
    /// </summary>
    void SummonRight()
    {
        if (UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy == null || _MonNum_R.Count <= 0 || _AI_R.Count <= 0)
        {
            return;
        }
        DataTable.ST_ENEMY _info = DataManager.Instance.GetEnemyTable(_MonNum_R.Dequeue());

        if (_info == null)
        {
            Debug.LogError("BattleShipSummonEnemy02State - if (info == null)");
        }

        Enemy unit = UnitManager.Instance.CreateEnemy(_info, eUnitType.ENEMY_SUMMON, 1);

        if (unit == null)
        {
            Debug.LogError("BattleShipSummonEnemy02State - if (unit == null)");
        }

        Vector3 position = UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy.transform.position;
        position.z -= 10;
        unit.transform.position = position;


        unit.aiName = _AI_R.Dequeue();

        unit.SetStateMachineByPath();

        unit.Show(true);
        unit.SetFire(true);

        position.z -= 50;
        HFEffectManager.Instance.PlayEffect("TagEffect", true, unit.transform, position, Vector3.zero, Scale);
    }

    /// <summary>
    /// The check ends once each side has lost its hatch or emptied both its queues. A side whose
    /// enemy ids and AI names differ in count stops spawning while the state keeps running.
    /// </summary>
    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0 || ((UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy == null || (_MonNum_L.Count <= 0 && _AI_L.Count <= 0)) && (UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy == null || (_MonNum_R.Count <= 0 && _AI_R.Count <= 0))))
        {
            EndState();
            return;
        }




        // Example: with cool time 0.5 and casting time 1, the first pair spawns about 1.5 seconds
        // in, then a pair every second after that.
        if (_CoolTime <= 0)
        {
            _Time += GameTimer.smoothDeltaTime;

            if (_Time >= _ActTime)
            {
                // Left is served before right in each interval; a spent side returns at once
                // without touching the timer.
                SummonLeft();
                SummonRight();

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
            if (UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy != null && UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy.unitObject != null)
            {
                UnitControlManager.Instance.CurrentBoss.enemyPart[Left].enemy.unitObject.SetBool("Open", false);
            }
            if (UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy != null && UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy.unitObject != null)
            {
                UnitControlManager.Instance.CurrentBoss.enemyPart[Right].enemy.unitObject.SetBool("Open", false);
            }

            // The close sound plays whenever the boss exists, even if neither hatch is left to
            // close.
            GameSceneManager.Instance.gameSound.PlayAudio("Battleship_DeckClose");
            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }


        base.EndState();
        m_caller.RemoveState(m_eState);
    }
}
