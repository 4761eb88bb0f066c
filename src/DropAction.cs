/*
 * Animates a dropped item stored in a machine slot, either along a randomly chosen curve path
 * offset from where the item sits, or straight along a rotated direction until it passes limitX.
 * BeginState resolves the item, speed and start position and prepares the chosen mode.
 * DoLateUpdate then steps the item each unpaused frame, and EndState drops the path reference.
 */
using UnityEngine;
using FSM;

public class DropAction : CustomAction
{
  public enum DropType
  { 
    CURVE,
    SWIMMING,
  }
  
  public HashCodePair unitKey;
  
  StateMachine parent;
  
  Item item;
  
  MovableObject mover;
  
  float durationTime = 0f;
  
  public DropType dropType;
  
  
  public HashCodePair startPosKey;
  
  public Vector3 startPosition = Vector3.zero;
  
  Vector3 dropPos = Vector3.zero;
  
  Vector3 endPos = Vector3.zero;
  
  
  public HashCodePair moveSpeedKey;
  
  public Vector3 moveDirection = Vector3.zero;
  
  // CURVE
  public float moveSpeed;
  
  private Path path;
  
  Vector3[] pointInTime;
  
  float pathLength;
  
  float currTime;
  
  float speed;
  
  float time;
  
  public float limitX;
  
  public float limitY;
  
  public float limitZ;
  
  //SWIMMING
  
  Vector3 end;
  
  float maxY = -1.5f;
  
  float speedMax = -0.2f;
  
  int pathIndex;
  
  int pathSubIndex;
  
  private string[] leftPath = new string[]{"DropL1", "DropL2", "DropL3"};
  
  private string[] rightPath = new string[]{"DropR1", "DropR2", "DropR3"};
  
  public override void BeginState()
  {
    base.BeginState ();
    
    parent = parentState.parentGroup.parentMachine;
    
    if (unitKey.hashKey != 0)
    {
      item = parent.GetMonoValue(unitKey.hashKey) as Item;
    }
    
    if (item == null)
      return;
    
    mover = item.mover;
    
    if (mover == null)
      return;
    
    if (UnitControlManager.Instance.MainCharacter == null)
      return;
    
    if(!mover.gameObject.activeInHierarchy)
    {
      mover.gameObject.SetActive(true);
    }
    
    if (moveSpeedKey.hashKey != 0)
    {
      moveSpeed = parent.GetFloatValue(moveSpeedKey.hashKey);
    }
    
    // A missing or non-positive speed falls back to 1.5.
    if (moveSpeed <= 0f)
    {
      moveSpeed = 1.5f;
    }
    
    // The main character's position is the default start, overridden by a slot value when a key is
    // set; only the swimming mode reads it.
    startPosition = UnitControlManager.Instance.MainCharacter.transform.position;
    

    if (startPosKey.hashKey != 0)
    {
      startPosition = (Vector3)parent.GetObjectValue(startPosKey.hashKey);
    }
    
    durationTime = 0f;
    
    
    switch(dropType)
    {
    case DropType.CURVE:
      
      endPos = mover.transform.position;
      
      string pathName = "";
    
      pathIndex = UnityEngine.Random.Range(0, 3);
  
      // Items left of x 100 take a right path and items right of 380 a left path. Between them
      // either side can be chosen, since Random.Range(1, 3) yields 1 or 2. pathIndex chooses one
      // of three variants.
      if(endPos.x < 100f)
      { 
        pathName = rightPath[pathIndex];
      }
      else if(endPos.x > 380f)
      {
        pathName = leftPath[pathIndex];
      }
      else
      {
        pathSubIndex = UnityEngine.Random.Range(1, 3);
        if(pathSubIndex == 1)
        {
          pathName = rightPath[pathIndex];
        }
        else
        {
          pathName = leftPath[pathIndex];
        }
      }
      
      // The chosen path is fetched from the machine's slots by the hash of its name.
      path = GetObjectValue(BaseAction.EnemyType.MACHINE, pathName.GetHashCode()) as Path;
      
      pointInTime = path.transPos;
      pathLength = path.pathLength;
      
      currTime = 0f;
      
      SetFinish(false); 
      break;
    case DropType.SWIMMING:
      end = parent.transform.rotation * moveDirection;
      
      maxY = -1.5f;
      speedMax = -0.2f;
      
      SetDropSpeed();
      break;
    }
    
    SetFinish(false); 
  }
  
  void CurveDrop()
  {
    speed = moveSpeed * GameTimer.smoothDeltaTime;
    currTime += speed;
    // currTime is distance travelled, so time is the fraction of the path covered. E.g. moveSpeed
    // 1.5 on length 3 reaches 1 after 2 s, then stays at 0.9999, so the item rests at the path's
    // end and this mode never finishes itself.
    time = currTime / pathLength ;  
    
    if (time > 1)
    {
      time = 0.9999f;
    }
    
    dropPos = Vector3.zero;
    
    dropPos = Util.GetPathPosition(pointInTime, time);
    
    // Path points are offsets from the item's position at the start of the drop.
    dropPos += endPos;
    
    mover.SetTranslatePos(dropPos);
  }
  
  void SetDropSpeed()
  {
      // Fall rate scales with start height: y / 800 × -1.5, rounded to hundredths and held between
      // -1.5 and -0.2. E.g. y 400 gives -0.75, while y 50 gives -0.09 and is clamped to -0.2.
      end.y = Mathf.Round((startPosition.y / 800f * maxY) * 100f) / 100f ;
    
      if(end.y < maxY)
      {
        end.y = maxY;
      }
    
      if(end.y > speedMax)
      {
        end.y = speedMax;
      }
  }
  
  void SwimmingDrop()
  {
    Vector3 position = mover.transform.position;
    Vector3 step = end * GameTimer.smoothDeltaTime * moveSpeed;

    // Finishes once the item has passed limitX in the direction it is moving; a zero x direction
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
    
    mover.MovePosition(step);
  }
  
  public override void DoLateUpdate()
  {
    if(GameTimer.Pause)
            return;
    
    base.DoLateUpdate ();
    
    switch(dropType)
    {
    case DropType.CURVE:
      CurveDrop();
      break;
    case DropType.SWIMMING:
      SwimmingDrop();
      break;
    } 
  }
  
  public override void EndState()
  {
    base.EndState();
    
    durationTime = 0f;
    
    path = null;
  }
}
