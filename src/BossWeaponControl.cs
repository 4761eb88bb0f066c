/*
 * Turns the current boss's main or part weapons on for the listed indices when the state begins,
 * then turns them off and finishes once the configured time has passed. BeginState ends the action
 * as finished at once when there is no manager, no boss or no indices. DoLateUpdate does the
 * counting and skips frames while the game is paused or the boss is gone.
 */
using UnityEngine;

public class BossWeaponControl : FSM.CustomAction
{
  public enum eControlType
  { 
    MAIN,
    PARTS,  
  }
  
  public eControlType controlType;
  
  public int weaponSize;
  
  public int[] weaponIndex;
  
  public float time;
  
  public bool allStop;
  
  private float checkTime;
  
  private bool isSetTime = false;
  
  public override void BeginState()
  {
    base.BeginState ();
    
    if(UnitControlManager.Instance == null)
    {
      SetFinish(true);
      EndState();
      return;
    }
    
    if(UnitControlManager.Instance.CurrentBoss == null)
    {
      SetFinish(true);
      EndState();
      return;
    }
    
    if(weaponIndex.Length <= 0)
    {
      SetFinish(true);
      EndState();
      return;
    }
        
    SetWeaponControl(true);
    
    
    // Resetting here lets a re-entered state count from zero and issue its stop call again.
    checkTime = 0f;
    isSetTime = false;
    
    SetFinish(false);
  }
  
  void SetWeaponControl(bool fire)
  {
    if(controlType == eControlType.MAIN)
    {
      UnitControlManager.Instance.CurrentBoss.ControlMainWeapon(weaponIndex, fire, allStop);
    }
    else if(controlType == eControlType.PARTS)
    {
      UnitControlManager.Instance.CurrentBoss.ControlPartsWeapon(weaponIndex , fire, allStop);
    }
  }
  
   public override void DoLateUpdate()
   {
     if(GameTimer.Pause)
            return;
    
    if(UnitControlManager.Instance == null)
      return;
    
    if(UnitControlManager.Instance.CurrentBoss == null)
      return;

    if(time <= 0f)
    {
      SetFinish(true);
      return;
    }
    
     base.DoLateUpdate(); 
     
      // E.g. time 1 with 0.25 s frames: four frames bring checkTime to 1, and the fifth sends the
      // stop call once, guarded by isSetTime.
      if(checkTime < time)
      {
        checkTime += GameTimer.smoothDeltaTime;
      }
      else
      {
        if (!isSetTime)
        {
          SetWeaponControl(false);
          isSetTime = true;
          SetFinish(true);
          return;
        }
      }
    }
}
