/*
 * Creates a regular or big enemy from its table at the given level and parents it to the state
 * machine at local x -200. It then registers the enemy with the current stage node under the slot
 * key, stores its MovableObject in the chosen slot and counts it on the node.
 */
using UnityEngine;
using FSM;

public class CreateEnemyAction : CustomAction
{
  public int enemyIndex;
  
  public int level;

  public HashCodePair stateValueKey;
  
  public BaseAction.EnemyType enemyType;
  
  public bool isBigEnemy;

#region MonoBehaviour

  public override void BeginState()
  {
    base.BeginState();
    StageNode node = StageManager.Instance.CurrentGroup.CurrentNode;
    
    BaseUnit unit = null;
    
    // isBigEnemy picks both the table and the factory; a missing entry logs and returns with
    // nothing created or counted.
    if (!isBigEnemy)
    {
      DataTable.ST_ENEMY info = DataManager.Instance.GetEnemyTable(enemyIndex);
      if(info == null)
      {
        Debug.LogError("CreateEnemyAction - if (info == null)");
        return;
      }
      
      unit = UnitManager.Instance.CreateEnemy(info, eUnitType.ENEMY, level);
    }
    else
    {
      DataTable.ST_BIG_ENEMY info = DataManager.Instance.GetBigEnemyTable(enemyIndex);
      if(info == null)   
      {
        Debug.LogError("CreateEnemyAction - if (info == null)");
        return;
      }
      
      unit = UnitManager.Instance.CreateBigEnemy(info, level);
    }
    
    if(unit != null)  
    {
      unit.transform.parent = parentState.parentGroup.parentMachine.transform;
      unit.transform.localPosition = new Vector3(-200f, 0f, 0f);
      
      StageManager.Instance.CurrentGroup.CurrentNode.AddEnemy(parentState.parentGroup, unit, stateValueKey.hashKey);
    
      SetObjectValue(enemyType, stateValueKey.hashKey, unit.GetComponent<MovableObject>());
    
      node.CreatedEnemyCount ++;
    }
  }
#endregion /MonoBehaviour
}
