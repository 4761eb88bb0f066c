using UnityEngine;
using System.Collections.Generic;
using FSM;

/// <summary>
/// One phase of a stage, on each prefab under Prefabs/StagePhase. PlayStage starts the phase's
/// state groups on its state machine; the groups create the enemies (CreateEnemyAction), which
/// register here through AddEnemy. The phase is cleared once every group has ended and every
/// enemy it created, and any boss, has left: the phase result is shown and onStageNodeClear fires
/// once.
/// </summary>
[RequireComponent(typeof(StateMachine))]
public class StageNode : MonoBehaviour
{
    public delegate void OnStageNodeClearDelegate();

    public OnStageNodeClearDelegate onStageNodeClear;

    /// <summary>
    /// Row of st_dropitem used by MakeDropItem. StageGroup sets it from its dropItemTableIndex
    /// array; otherwise the prefab's own value stays.
    /// </summary>
    private int                 dropItemTableIndex;
    public int DropItemTableIndex
    {
        get{
            return dropItemTableIndex;
        }
        set{
            dropItemTableIndex = value;
        }
    }

    #region Counters
    private int                 phaseScore;
    public int PhaseScore
    {
        get{
            return phaseScore;
        }
        set{
            phaseScore = value;
        }
    }

    private int                 killedEnemyCount;
    public int KilledEnemyCount
    {
        get{
            return killedEnemyCount;
        }
        set{
            killedEnemyCount = value;
        }
    }

    private int                 createdEnemyCount;
    public int CreatedEnemyCount
    {
        get{
            return createdEnemyCount;
        }
        set{
            createdEnemyCount = value;
        }
    }

    private int                 totalMainDamage;
    public int TotalMainDamage
    {
        get{
            return totalMainDamage;
        }
        set{
            totalMainDamage = value;
        }
    }

    private int                 totalAddWeaponDamage;
    public int TotalAddWeaponDamage
    {
        get{
            return totalAddWeaponDamage;
        }
        set{
            totalAddWeaponDamage = value;
        }
    }
    #endregion

    /// <summary>
    /// A unit created by this phase, with the group and the value key it was created under.
    /// </summary>
    private class EnemyEntry
    {
        public BaseUnit         unit;
        public MovableObject    mover;
        public StateGroup       group;
        public int              hashKey;
    }

    private List<EnemyEntry>    enemyList       = new List<EnemyEntry>();

    /// <summary>
    /// How many of each item of the drop row were dropped in this phase, by position in the row.
    /// </summary>
    private List<int>           dropCountList   = new List<int>();

    private bool                isPlaying       = false;
    private bool                isClear         = false;
    private bool                hasBoss         = false;
    private UnitManager         subscribedUnitManager;

    // Kill ratios of the phase grade: every created enemy killed is EXCELLENT.
    private const float         NICE_KILL_RATIO     = 0.8f;
    private const float         CLEAR_KILL_RATIO    = 0.5f;

    /// <summary>
    /// Resets the counters for a new play of the phase. The drop row index is kept.
    /// </summary>
    public void Init()
    {
        phaseScore              = 0;
        killedEnemyCount        = 0;
        createdEnemyCount       = 0;
        totalMainDamage         = 0;
        totalAddWeaponDamage    = 0;

        enemyList.Clear();
        dropCountList.Clear();

        isClear                 = false;
        hasBoss                 = false;
    }

    /// <summary>
    /// Activates the phase and starts its groups on the machine. The groups belong to the phase
    /// prefab, so they are kept out of the StateManager pool and can be played again.
    /// </summary>
    public void PlayStage()
    {
        gameObject.SetActive(true);

        isPlaying   = true;
        isClear     = false;

        Subscribe();

        StateMachine machine = GetComponent<StateMachine>();
        StateGroup[] groups = GetComponentsInChildren<StateGroup>(true);
        for (int x = 0; x < groups.Length; ++x)
        {
            if (null == groups[ x ]) continue;

            groups[ x ].saveToManager = false;
            machine.AddGroup(groups[ x ], false);
        }
    }

    /// <summary>
    /// Registers a unit created by one of the phase's groups and shows it. The phase is not
    /// cleared while a registered unit is still in play.
    /// </summary>
    public void AddEnemy(StateGroup group, BaseUnit unit, int hashKey)
    {
        if (null == unit) return;

        // A pooled unit created again replaces its old entry.
        EnemyEntry entry = FindEnemy(unit);
        if (null == entry)
        {
            entry = new EnemyEntry();
            enemyList.Add(entry);
        }
        entry.unit      = unit;
        entry.mover     = unit.GetComponent<MovableObject>();
        entry.group     = group;
        entry.hashKey   = hashKey;

        ShowUnit(unit);
    }

    /// <summary>
    /// Drops the items of the st_dropitem row at position: each item of the row drops with its
    /// DropRate in percent, until TotalDropCount of it have dropped in this phase.
    /// </summary>
    public void MakeDropItem(Vector3 position)
    {
        if (null == DataManager.Instance || null == UnitManager.Instance) return;

        DataTable.ST_DROPITEM dropTable = DataManager.Instance.GetDropItemTable(dropItemTableIndex);
        if (null == dropTable || null == dropTable.ItemIndex) return;

        // Items dropped together come out 0.03 s apart, as an enemy's own drops do.
        float waitTime = 0.01f;
        for (int x = 0; x < dropTable.ItemIndex.Count; ++x)
        {
            // Entries without a matching count or rate are skipped.
            if (null == dropTable.TotalDropCount || x >= dropTable.TotalDropCount.Count) continue;
            if (null == dropTable.DropRate || x >= dropTable.DropRate.Count) continue;

            while (dropCountList.Count <= x)
            {
                dropCountList.Add(0);
            }

            if (dropCountList[ x ] >= dropTable.TotalDropCount[ x ]) continue;
            if (Random.Range(0, 100) >= dropTable.DropRate[ x ]) continue;

            DataTable.ST_ITEM itemTable = DataManager.Instance.GetItemTable(dropTable.ItemIndex[ x ]);
            if (null == itemTable) continue;

            Item item = UnitManager.Instance.CreateItem(itemTable);
            if (null == item) continue;

            dropCountList[ x ] += 1;
            waitTime += 0.03f;
            item.ReUse(waitTime, position);
        }
    }

    /// <summary>
    /// Stops the phase: its groups go back to rest and it stops listening for units. Safe to call
    /// more than once and on a phase that never played.
    /// </summary>
    public void Release()
    {
        Unsubscribe();

        isPlaying = false;
        enemyList.Clear();

        StateMachine machine = GetComponent<StateMachine>();
        if (null != machine)
        {
            machine.Release();
        }
    }

    void OnDestroy()
    {
        Unsubscribe();
    }

    /// <summary>
    /// Runs the clear check once a frame while the phase plays.
    /// </summary>
    void LateUpdate()
    {
        if (!isPlaying || isClear) return;

        if (null != UnitControlManager.Instance && null != UnitControlManager.Instance.CurrentBoss)
        {
            hasBoss = true;
            return;
        }

        StateMachine machine = GetComponent<StateMachine>();
        if (null != machine && machine.GetStateCount() > 0) return;

        RemoveGoneEnemies();
        if (enemyList.Count > 0) return;

        Clear();
    }

    void Clear()
    {
        isClear = true;

        // A boss phase shows no kill count.
        if (null != GameSceneManager.Instance)
        {
            GameSceneManager.Instance.ShowPhaseResultUI(GetClearGrade(), killedEnemyCount, createdEnemyCount, !hasBoss);
        }

        if (null != onStageNodeClear)
        {
            onStageNodeClear();
        }
    }

    GlobalData.eStageClearGrade GetClearGrade()
    {
        if (createdEnemyCount <= 0 || killedEnemyCount >= createdEnemyCount)
        {
            return GlobalData.eStageClearGrade.EXCELLENT;
        }

        float killRatio = (float)killedEnemyCount / (float)createdEnemyCount;
        if (killRatio >= NICE_KILL_RATIO)
        {
            return GlobalData.eStageClearGrade.NICE;
        }
        if (killRatio >= CLEAR_KILL_RATIO)
        {
            return GlobalData.eStageClearGrade.CLEAR;
        }
        return GlobalData.eStageClearGrade.MISS;
    }

    #region Units
    void Subscribe()
    {
        Unsubscribe();

        subscribedUnitManager = UnitManager.Instance;
        if (null == subscribedUnitManager) return;

        subscribedUnitManager.onEnemyRemove += OnEnemyRemove;
        subscribedUnitManager.onBossRemove  += OnBossRemove;
    }

    void Unsubscribe()
    {
        // ReferenceEquals, so a manager already destroyed still gets its handlers taken off.
        if (ReferenceEquals(null, subscribedUnitManager)) return;

        subscribedUnitManager.onEnemyRemove -= OnEnemyRemove;
        subscribedUnitManager.onBossRemove  -= OnBossRemove;
        subscribedUnitManager = null;
    }

    void OnEnemyRemove(BaseUnit removedEnemy, bool useKillCount)
    {
        if (!isPlaying) return;

        EnemyEntry entry = FindEnemy(removedEnemy);
        if (null == entry) return;

        RemoveEnemy(entry);
    }

    /// <summary>
    /// CurrentBoss is still set while this runs; the clear check waits for it to be cleared.
    /// </summary>
    void OnBossRemove()
    {
        if (!isPlaying) return;

        hasBoss = true;
    }

    EnemyEntry FindEnemy(BaseUnit unit)
    {
        for (int x = 0; x < enemyList.Count; ++x)
        {
            if (ReferenceEquals(enemyList[ x ].unit, unit))
            {
                return enemyList[ x ];
            }
        }
        return null;
    }

    /// <summary>
    /// Forgets a unit that left. The mover it was stored under in its group or machine is cleared
    /// too, so later actions of the phase do not move the unit once the pool hands it out again.
    /// </summary>
    void RemoveEnemy(EnemyEntry entry)
    {
        enemyList.Remove(entry);

        if (0 == entry.hashKey || null == entry.group || ReferenceEquals(null, entry.mover)) return;

        if (ReferenceEquals(entry.group.GetObjectValue(entry.hashKey), entry.mover))
        {
            entry.group.SetObjectValue(entry.hashKey, null);
        }

        StateMachine machine = entry.group.parentMachine;
        if (null != machine && ReferenceEquals(machine.GetObjectValue(entry.hashKey), entry.mover))
        {
            machine.SetObjectValue(entry.hashKey, null);
        }
    }

    /// <summary>
    /// Units whose removal was not reported (destroyed, or released and hidden with no life left)
    /// also count as gone.
    /// </summary>
    void RemoveGoneEnemies()
    {
        for (int x = enemyList.Count - 1; x >= 0; --x)
        {
            BaseUnit unit = enemyList[ x ].unit;
            if (null == unit
                || (!unit.gameObject.activeSelf && (null == unit.GetGameInfo || unit.GetGameInfo.life <= 0)))
            {
                RemoveEnemy(enemyList[ x ]);
            }
        }
    }

    void ShowUnit(BaseUnit unit)
    {
        Enemy enemy = unit as Enemy;
        if (null != enemy)
        {
            enemy.Show(true);
            return;
        }

        BigEnemy bigEnemy = unit as BigEnemy;
        if (null != bigEnemy)
        {
            bigEnemy.Show(true);
            return;
        }

        unit.gameObject.SetActive(true);
    }
    #endregion
}
