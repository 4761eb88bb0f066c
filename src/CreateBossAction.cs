/*
 * Places a boss for the state machine. It reuses the current boss or creates one from the boss
 * table at the given level, parks it at local x -1000 under the machine and stores its
 * MovableObject in the chosen slot.
 */
using UnityEngine;
using FSM;

public class CreateBossAction : CustomAction
{
  public int bossIndex;
  
  public int level;

  public HashCodePair stateValueKey;
  
  public BaseAction.EnemyType enemyType;

#region MonoBehaviour

  public override void BeginState()
  {
    base.BeginState();
    StageNode node = StageManager.Instance.CurrentGroup.CurrentNode;

    DataTable.ST_BOSS info = DataManager.Instance.GetBossTable(bossIndex);
    // A missing table entry returns early, even when a boss already exists.
    if(info == null)
    {
      Debug.LogError("CreateEnemyAction - if (info == null)");
      return;
    }
    
    BaseUnit unit;
    if(UnitControlManager.Instance.CurrentBoss != null)
    {
      unit = UnitControlManager.Instance.CurrentBoss;
    }
    else
    {
      unit = UnitManager.Instance.CreateBoss(info, level);
    }
    
    unit.transform.parent = parentState.parentGroup.parentMachine.transform;
    unit.transform.localPosition = new Vector3(-1000f, 0f, 0f);

    SetObjectValue(enemyType, stateValueKey.hashKey, unit.GetComponent<MovableObject>());
  }
#endregion /MonoBehaviour
}
