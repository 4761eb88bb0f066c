/*
 * Runs trigger buffs on a unit. CheckBuff looks for the suicide, split and shield markers in the
 * unit's BuffType list and calls the matching handler. Each handler reads thresholds and follow-up
 * skill indices from the enemy's skill row and removes its marker when it fires. Only enemies get
 * a skill here, so no handler acts on other unit types.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffState
{
    /// <summary>
    /// The three markers are tested independently, so one call can run several handlers on the same
    /// unit.
    /// </summary>
    public void CheckBuff(BaseUnit unit)
    {
        if (unit.BuffType == null)
        {
            return;
        }

        if (unit.BuffType.Count == 0)
        {
            return;
        }

        if (unit.BuffType.Contains(eSKILL.TRIGGER_SUICIDE))
        {
            Seucide(unit);
        }

        if (unit.BuffType.Contains(eSKILL.TRIGGER_SPLIT))
        {
            Split(unit);
        }

        if (unit.BuffType.Contains(eSKILL.TRIGGER_SHIELD))
        {
            Shield(unit);
        }
    }

    #region Skill_AlwaysTriggerByBuff
    /// <summary>
    /// Suicide progress is kept on this BuffState rather than on the unit. Stages 0 and 1 each fire
    /// a warning skill, and stage 2 fires the blast and resets to 0.
    /// </summary>
    int suicideStage = 0;

    /// <summary>
    /// A missing skill row is skipped. Otherwise the skill is initialised on the unit and used with
    /// the row and the unit as arguments.
    /// </summary>
    private void UseSkillByBuff(BaseUnit unit, int index)
    {
        DataTable.ST_SKILL skill = DataManager.Instance.GetSkillTable(index);
        if (skill != null)
        {
            unit.InitSkill(skill);
            unit.UseSkill((eSKILL)skill.SkillState, new object[] { skill, unit });
        }
    }

    private void Seucide(BaseUnit unit)
    {
        if (unit == null)
        {
            return;
        }

        Enemy enemy = null;
        int life = 0;
        DataTable.ST_SKILL skill = null;

        if (unit.unitType == eUnitType.ENEMY)
        {
            enemy = unit as Enemy;
            life = enemy.EnemyInfo.Life[enemy.GetGameInfo.level - 1];
            skill = enemy.Skill;
        }

        if (skill == null)
        {
            return;
        }


        // Each threshold is a fraction of the enemy's full life at its level. With full life 1000
        // and Arg1 = {0.7, 0.4, 0.1}, the first skill fires at 700 or below, the second at 400 and
        // the blast at 100. Because of else-if, at most one stage advances per call, even when
        // life has already passed several thresholds.
        if (unit.GetGameInfo.life <= life * skill.Arg1[0] && suicideStage == 0)
        {
            UseSkillByBuff(unit, (int)skill.Arg2[0]);
            suicideStage = 1;
        }
        else if (unit.GetGameInfo.life <= life * skill.Arg1[1] && suicideStage == 1)
        {
            UseSkillByBuff(unit, (int)skill.Arg2[0]);
            suicideStage = 2;
        }
        else if (unit.GetGameInfo.life <= life * skill.Arg1[2] && suicideStage == 2)
        {
            DataTable.ST_SKILL act = DataManager.Instance.GetSkillTable((int)skill.Arg3[0]);
            if (act != null)
            {
                unit.RemoveBuff(eSKILL.TRIGGER_SUICIDE);

                float rate = act.Arg1[0];
                float radius = act.Arg2[0];

                // Blast damage is a truncated fraction of the exploding enemy's full life. Full
                // life 1000 with rate 0.35 deals 350 to each enemy hit.
                int harmDamage = (int)(life * rate);

                if (UnitControlManager.Instance.EnemyList != null)
                {
                    if (UnitControlManager.Instance.EnemyList.Count > 0)
                    {
                        // Targets are collected first and damaged in a second pass, so HarmDamage
                        // is never called while the enemy list is being enumerated.
                        LinkedList<Enemy> harmList = new LinkedList<Enemy>();

                        foreach (Enemy target in UnitControlManager.Instance.EnemyList)
                        {
                            if (target == null)
                            {
                                continue;
                            }

                            if (enemy == target)
                            {
                                continue;
                            }

                            Vector3 targetPosition = target.transform.position;
                            Vector3 myPosition = enemy.gameObject.transform.position;

                            targetPosition.z = 0.0f;
                            myPosition.z = 0.0f;

                            // Distance is measured in the x-y plane only. An enemy exactly at the
                            // radius is still hit, since only strictly farther ones are skipped.
                            if (radius < Vector3.Distance(myPosition, targetPosition))
                            {
                                continue;
                            }

                            harmList.AddFirst(target);
                            targetPosition.z = 1000.0f;
                        }

                        if (harmList.Count > 0)
                        {
                            foreach (Enemy target in harmList)
                            {
                                if (target == null)
                                {
                                    continue;
                                }

                                target.HarmDamage(harmDamage);
                            }
                        }
                    }
                }
            }

            suicideStage = 0;
        }
    }

    private void Split(BaseUnit unit)
    {
        if (unit == null)
        {
            return;
        }

        // Split acts only once the unit's life has reached 0 or below. The marker is removed
        // before the split skill is looked up, so the split is attempted only once.
        if (unit.GetGameInfo.life > 0)
        {
            return;
        }

        if (unit.unitType == eUnitType.ENEMY)
        {
            Enemy enemy = (Enemy)unit;

            DataTable.ST_SKILL skill = enemy.Skill;
            if (skill == null)
            {
                return;
            }

            unit.RemoveBuff(eSKILL.TRIGGER_SPLIT);

            DataTable.ST_SKILL act = DataManager.Instance.GetSkillTable((int)skill.Arg1[0]);
            if (act != null)
            {
                unit.InitSkill(act);
                // The split skill receives its own row, the enemy's table index, its current
                // position and its collider width.
                unit.UseSkillImmediate((eSKILL)act.SkillState, new object[] { act, enemy.EnemyInfo.Index, enemy.transform.position, enemy.collider.bounds.size.x });
            }
        }
    }

    private void Shield(BaseUnit unit)
    {
        if (unit == null)
        {
            return;
        }

        if (unit.gameObject.activeSelf == false)
        {
            return;
        }

        int life = 0;
        DataTable.ST_SKILL skill = null;

        if (unit.unitType == eUnitType.ENEMY)
        {
            Enemy enemy = unit as Enemy;
            life = enemy.EnemyInfo.Life[enemy.GetGameInfo.level - 1];
            skill = enemy.Skill;
        }

        if (skill == null)
        {
            return;
        }

        // The shield fires once life falls to the Arg1[0] fraction of full life, e.g. 1000 * 0.5 =
        // 500. The trigger marker is swapped for MAKE_SHIELD before the shield skill at Arg2[0]
        // runs.
        if (unit.GetGameInfo.life <= life * skill.Arg1[0])
        {
            unit.RemoveBuff(eSKILL.TRIGGER_SHIELD);
            unit.AddBuff(eSKILL.MAKE_SHIELD);

            UseSkillByBuff(unit, (int)skill.Arg2[0]);
        }
    }
    #endregion
}
