/*
 * Starts the guided body-rush skill on the enemy held in a group slot. It passes the enemy, the
 * start delay, the move time, the dash speed for its level and the rotation speed.
 */
using UnityEngine;
using FSM;

public class GuidBodyRushAction : CustomAction
{
  private readonly eSKILL eGUID_BODY_RUSH = eSKILL.GUID_BODY_RUSH;
  
  public float moveTime = 4f;
  
  public float rotationSpeed = 3f;
  
  public HashCodePair enemySlot;
  
  public float startDelay = 0f;
  

  public override void BeginState()
  {
    MovableObject mover = GetObjectValue(BaseAction.EnemyType.GROUP, enemySlot.hashKey) as MovableObject;

    if (mover == null)
    {
      return;
    }
    
    Enemy enemy = mover.GetComponent<Enemy>();
    
    // Levels count from 1, so level 1 reads DashSpeed[0].
    int level = enemy.GetGameInfo.level - 1;
    
    if(enemy.EnemyInfo.DashSpeed.Count <= level)
    {
      Debug.LogError("  if( enemy.EnemyInfo.DashSpeed.Count <= level )");
    }
    
    enemy.UseSkill(eGUID_BODY_RUSH,  
                   new object[] {enemy, startDelay, moveTime, enemy.EnemyInfo.DashSpeed[level], rotationSpeed});
  }  
}
