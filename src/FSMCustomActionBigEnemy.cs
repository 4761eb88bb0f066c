/*
 * Two state machine actions that drive a BigEnemy found through the parent machine by unitKey. One
 * hands a pause time to the enemy's path movement when it begins. The other turns the chosen main
 * weapons on when it begins and back off after time seconds.
 */
using UnityEngine;

public class BigEnemyPathMovePauseControl : FSM.CustomAction
{
    public FSM.HashCodePair unitKey ;
    public float time ;

    private FSM.StateMachine i_parentMachine ;
    private BigEnemy     i_bigEnemy ;

    public override void BeginState ()
    {
        base.BeginState();

        i_parentMachine = parentState.parentGroup.parentMachine ;

        if(unitKey.hashKey != 0)
        {
            i_bigEnemy = i_parentMachine.GetMonoValue(unitKey.hashKey) as BigEnemy;
        }

        if(i_bigEnemy == null) {
            return ;
        }
        i_bigEnemy.SetPathMovePause(time);
    }
}


public class BigEnemyWeaponControl : FSM.CustomAction
{
    public FSM.HashCodePair unitKey ;
    public int weaponSize ;
    public int[] weaponIndex ;
    public float time ;
    public bool allStop ;

    private BaseUnit  i_unitInstance ;
    private BigEnemy  i_bigEnemy ;

    float i_elapsedTime ;

    public override void BeginState ()
    {
        base.BeginState();

        FSM.StateMachine unitMachine = parentState.parentGroup.parentMachine ;

        if(unitKey.hashKey != 0)
        {
            i_unitInstance = unitMachine.GetMonoValue(unitKey.hashKey) as BaseUnit;
        }

        if(i_unitInstance == null) {
            return ;
        }

        i_bigEnemy = i_unitInstance as BigEnemy ;

        if(i_bigEnemy == null) {
            return ;
        }

        // An empty index list returns before any weapon is touched or the finish flag is reset.
        if(weaponIndex.Length <= 0){
            return ;
        }

        SetWeaponControl(true);

        i_elapsedTime = 0.0f ;

        SetFinish(false) ;
    }

    private void SetWeaponControl(bool fire){
        i_bigEnemy.ControlMainWeapon(weaponIndex,fire,allStop);
    }

    public override void DoLateUpdate ()
    {
        if( GameTimer.Pause ) {
            return ;
        }

        if(i_bigEnemy == null) {
            return ;
        }

        // With time zero or below, the weapons stay as BeginState left them and this method never
        // finishes the action.
        if (time <= 0) {
            return ;
        }

        base.DoLateUpdate ();

        i_elapsedTime += GameTimer.smoothDeltaTime ;

        if (i_elapsedTime >= time) {
            // The same indexes and allStop flag are passed with fire false to undo the start, and
            // disabling the component stops further DoLateUpdate calls.
            SetWeaponControl(false);

            SetFinish(true) ;
            enabled = false ;
            return ;
        }
    }
}
