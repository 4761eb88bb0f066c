/*
 * Moves a unit read from a machine slot in one of four ways. The main character moves by a
 * per-frame offset held inside the screen, a boss moves in a straight line until it passes limitX,
 * and a boss or big enemy can follow a stored path sampled by distance or by elapsed time.
 * BeginState resolves the unit and its mover, prepares the chosen mode and takes a first step;
 * DoUpdate repeats that step every unpaused frame. In the main mode it also tells the add weapon
 * to follow when the character drifts 15 or more units away horizontally.
 */
using UnityEngine;
using System.Collections.Generic;
using FSM;

namespace FSM
{
public class CharacterMove : CustomAction
{
  public enum MoveType
  { 
    MainMove,
    BossMove,
    BossPathMove,
    BigEnemyPathMove,
  }
  
  public enum ePathSpeedType
  {
    SPEED,
    TIME,
  }
  
  public enum ePathType
  {
    REPEAT,
    ONCE,
  }
  
  public HashCodePair unitKey;
  
  public HashCodePair moveSpeedKey;
  
  public HashCodePair moveValueKey;
  

  public MoveType moveType;
  
  public Vector3 moveDirection = Vector3.zero;
  
  Vector3 directionValue = Vector3.zero;
  
  public float moveSpeed;
  
  public Vector3 moveValue;
  
  public float limitX;

  public float limitY;
  
  public float limitZ;
  
  /// <summary>
  /// Gap bounds between the main character and its add weapon; a horizontal gap at or beyond either
  /// makes the weapon move.
  /// </summary>
  float xMin = -15.0f;

  float xMax = 15.0f;

  /// <summary>
  /// Vertical range the main character is held to.
  /// </summary>
  float yMax = 650.0f; 
  
  float yMin = 80.0f;

  private BaseUnit baseUnit;
  
  private MovableObject mover;
  
  Vector3 end;
  
  
  public HashCodePair timeKey;
  
  public float time = 0f;
  
  
  public HashCodePair moveDirectionKey;
  
  StateMachine parent;
  
  
  // MainCharacterMove
  
  UnitControlManager unitControlManager;
  
  
  
  public ePathSpeedType pathSpeedType;
  
  public ePathType pathMoveType;
  
  public HashCodePair pathKey;
  
  public float pathSpeedTime;
    
  Path movePath;
  
  Vector3[] transPos;
  
  List<Vector3> transScale;
  
  List<Quaternion> transRot;
  
  Vector3 startPos;
  
  float allTime = 0f;
  
  float movePathLength = 0f;
  
  float currMoveLength = 0f;
  
  BigEnemy bigEnemy;
  
  public override void BeginState()
  {
    base.BeginState ();
    
    SetFinish(false); 
    parent = parentState.parentGroup.parentMachine;
    
    if(unitControlManager == null)
    {
      unitControlManager = UnitControlManager.Instance;
    }
    
    if (unitKey.hashKey != 0)
    {
      baseUnit = parent.GetMonoValue(unitKey.hashKey) as BaseUnit;
    }
    
    if (baseUnit == null)
      return;
    
    if(moveType == MoveType.BigEnemyPathMove)
    {
      bigEnemy = baseUnit as BigEnemy;
    }
    
    mover = baseUnit.mover;
    
    if (mover == null)
      return;
    
    if(!mover.gameObject.activeInHierarchy)
    {
      mover.gameObject.SetActive(true);
    }
    
    switch(moveType)
    {
    case MoveType.MainMove:
      yMax = 650.0f;
      yMin = 80.0f;
      directionValue = Vector3.zero;
      
      if(unitControlManager.AddWeapon != null)
      {
        // Entering MainMove resets the add weapon's speed and acceleration and sets its follow
        // speed to twice the speed, 1200.
        unitControlManager.AddWeapon.Speed = 600f;
        unitControlManager.AddWeapon.SpeedAccel = 70f;
        unitControlManager.AddWeapon.FollowSpeed = unitControlManager.AddWeapon.Speed * 2f;
      
        if(directionValue.x <= xMin || directionValue.x >= xMax)
        {
          if(!unitControlManager.AddWeapon.skillInfo.actSkill)
            unitControlManager.AddWeapon.Move = true;
        }
        directionValue = mover.transform.position - unitControlManager.AddWeapon.transform.position;    
      }
      
      xMin = -15.0f;
      xMax = 15.0f;
      
      Move();
      break;
      
    case MoveType.BossMove:
      if (moveSpeedKey.hashKey != 0)
      {
        moveSpeed = parent.GetFloatValue (moveSpeedKey.hashKey);
      }
      
      if (moveDirectionKey.hashKey != 0)
      {
        moveDirection = (Vector3)parent.GetObjectValue (moveDirectionKey.hashKey);
      }
      
      // Normalised and rotated by the machine's rotation, so moveSpeed alone sets the speed along
      // the machine's facing.
      moveDirection.Normalize ();
      end = parent.transform.rotation * moveDirection;
      
      BossMove();
      break;
      
     case MoveType.BossPathMove:
      if (moveSpeedKey.hashKey != 0)
      {
        moveSpeed = parent.GetFloatValue (moveSpeedKey.hashKey);
      }
      
      
      movePath = GetObjectValue(BaseAction.EnemyType.MACHINE, pathKey.hashKey) as Path;
      
      
      // Without at least two points there is nothing to travel, so the action ends as finished.
      if(movePath == null || movePath.transPos == null || movePath.transPos.Length < 2)
      {
        SetFinish(true);
        EndState();
        return;
      }
      
      SetPathData();
      
      BossPathMove();
      break;
     
    case MoveType.BigEnemyPathMove:
      if (moveSpeedKey.hashKey != 0)
      {
        moveSpeed = parent.GetFloatValue (moveSpeedKey.hashKey);
      }
      
      
      movePath = GetObjectValue(BaseAction.EnemyType.MACHINE, pathKey.hashKey) as Path;
      
      
      if(movePath == null || movePath.transPos == null || movePath.transPos.Length < 2)
      {
        SetFinish(true);
        EndState();
        return;
      }
      
      SetPathData();
      
      BigEnemyPathMove();
      break;
      
    }
  }
  
  void SetPathData()
  {
    if(transScale != null)   
      transScale = null;
    
    if(transRot != null)   
      transRot = null;
    
    // Only the start position's z is used later, where it is added to every sampled point. Both
    // progress counters restart so movement begins at the path's start.
    startPos = mover.transform.position;
    transPos = movePath.transPos;
    transScale = movePath.transScale;
    transRot = movePath.transRot;
    movePathLength = movePath.pathLength;
    
    currMoveLength = 0f;
    allTime = 0f;
    
    SetFinish(false);
  }
  
  public override void DoUpdate()
  {
    if(GameTimer.Pause)
            return;
    
    if(mover == null)
      return;
    
    switch(moveType)
    {
      case MoveType.MainMove:  
        Move();
        break;

      case MoveType.BossMove:
        BossMove();
        break;
        
      case MoveType.BossPathMove:
        BossPathMove();
        break;
        
      case MoveType.BigEnemyPathMove:
        BigEnemyPathMove();
        break;
    }
  }
  
  void Move()
  {  
    // The main character holds still while input is held.
    if(InputManager.Instance.IsHold)
    {
      return;
    }
    
    Vector3 posV3 = mover.transform.position;
    
    if (moveValueKey.hashKey != 0)
    {
      moveValue = (Vector3)parent.GetObjectValue(moveValueKey.hashKey);
    }
    
    posV3 += moveValue;
    
    // Each clamp applies only on the side the offset moves toward: x stays 20 from each screen
    // edge and y stays between yMin and yMax. E.g. x 25 moved by -10 ends at 20.
    if(moveValue.x < 0f && posV3.x < 20f)
    {
      posV3.x = 20f;
    }
    
    if(moveValue.x > 0f && posV3.x > UnitControlManager.Instance.gameCamera.nativeResolutionWidth - 20f)
    {
      posV3.x = UnitControlManager.Instance.gameCamera.nativeResolutionWidth - 20f;
    }
    
    if(moveValue.y < 0f && posV3.y < yMin)
    {
      posV3.y = yMin;
    }
    
    if(moveValue.y > 0f && posV3.y > yMax)
    {
      posV3.y = yMax;
    }
    
    mover.transform.position = posV3;
        
    if(unitControlManager.AddWeapon != null)
    { 
      // The gap is measured after the move, so unless a skill is active the weapon starts
      // following on the same frame the gap reaches 15 or more units horizontally.
      directionValue = mover.transform.position - unitControlManager.AddWeapon.transform.position;
      if(directionValue.x <= xMin || directionValue.x >= xMax)
      {
        if(!unitControlManager.AddWeapon.skillInfo.actSkill)
          unitControlManager.AddWeapon.Move = true;
      }
    }
  }
  
  void BossMove()
  {
    Vector3 position = mover.transform.position;
    Vector3 step = end * GameTimer.smoothDeltaTime * moveSpeed;
    
    // Finishes once the unit has passed limitX in its direction of travel; a zero x direction
    // never finishes here.
    if (end.x < 0f && position.x < limitX)
    {
      SetFinish(true);
      return;
    }

    if (end.x > 0f && position.x > limitX)
    {
      SetFinish(true);
      return;
    }
    
    mover.MovePosition (step);  
  }
  
  void BossPathMove()
  {
    // This checks the current boss, not the unit being moved; while that boss pauses path motion
    // or cannot move, the step is skipped.
    if(unitControlManager.CurrentBoss != null)
    {
      if(unitControlManager.CurrentBoss.PathMovePause || !unitControlManager.CurrentBoss.Move)
        return;
    }
    
    switch(pathSpeedType)
    {
      case ePathSpeedType.SPEED:
        BossPathMoveBySpeed ();
        break;

      case ePathSpeedType.TIME:
        BossPathMoveByTime ();      
        break;
    }
  }
  
  void BigEnemyPathMove()
  {
    if(bigEnemy != null)
    {
      if(bigEnemy.PathMovePause)
        return;
    }
    
    switch(pathSpeedType)
    {
      case ePathSpeedType.SPEED:
        BossPathMoveBySpeed ();
        break;

      case ePathSpeedType.TIME:
        BossPathMoveByTime ();      
        break;
    }
  }
  
  void BossPathMoveBySpeed()
  {
    float moveLength = moveSpeed * GameTimer.smoothDeltaTime;
    currMoveLength += moveLength;
    
    // Capping at the path length makes time reach exactly 1 at the end. E.g. speed 100 on length
    // 500 gets there after 5 s.
    if(currMoveLength > movePathLength)
      currMoveLength = movePathLength;
    
    float time = currMoveLength / movePathLength;
    
    int index = Util.GetPathIndex(transPos.Length, time);
    Vector3 pos = transPos[index];
    
    // Per-point scale and rotation are written only when they differ.
    if(mover.transform.localScale != transScale[index])
      mover.transform.localScale = transScale[index];
    
    if(mover.transform.localRotation != transRot[index])
      mover.transform.localRotation = transRot[index];
      
    // Only z is offset by the start; x and y come straight from the path.
    pos.z = pos.z + startPos.z;
    
    mover.transform.position = pos;
    
    // REPEAT restarts from the path's start next frame; ONCE finishes with the unit left at the
    // end point.
    if(time >= 1f)
    {
      if(pathMoveType == ePathType.REPEAT)
      {
        currMoveLength = 0f;
        allTime = 0f;
      }
      else if(pathMoveType == ePathType.ONCE)
      {
        SetFinish(true);
        return;
      }
    }
  }
  
  void BossPathMoveByTime()
  {
    allTime += GameTimer.smoothDeltaTime;
    
    // E.g. 0.75 s elapsed on a pathSpeedTime of 1.5 gives time 0.5.
    float time = allTime / pathSpeedTime;
    
    int index = Util.GetPathIndex(transPos.Length, time);
    Vector3 pos = transPos[index];
    
    if(mover.transform.localScale != transScale[index])
      mover.transform.localScale = transScale[index];
    
    if(mover.transform.localRotation != transRot[index])
      mover.transform.localRotation = transRot[index];
  
    
    // A zero pathSpeedTime, or elapsed time past it, marks the end. ONCE places the unit and
    // finishes, while REPEAT resets the clock but still places the unit at this frame's point.
    if(pathSpeedTime == 0f || allTime > pathSpeedTime)
    {
      if(pathMoveType == ePathType.REPEAT)
      {
        allTime = 0f;
        currMoveLength = 0f;
      }
      else if(pathMoveType == ePathType.ONCE)
      {
        pos.z = pos.z + startPos.z;
        mover.transform.position = pos;
        SetFinish(true);
        return;
      }
    }
    
    pos.z = pos.z + startPos.z;
    
    mover.transform.position = pos;
  }
}
}
