/*
 * Moves a unit's mover in a straight line from where it stands to the first point of a path,
 * blending its scale and rotation toward the path's first scale and rotation over time seconds.
 * BeginState finds the unit through the parent machine by unitKey and the path by pathKey, then
 * stores start and end values. DoLateUpdate moves the unit a step each frame while the game isn't
 * paused. When time has passed, it snaps to the end values and marks the action finished.
 */
using UnityEngine;

namespace FSM
{
public class BossPathMoveLinear : CustomAction
{
    public float time ;
    public HashCodePair pathKey ;
    public HashCodePair unitKey ;
    private Path patternObj;
    private BaseUnit Unit ;
    private MovableObject bossObj ;
    /// <summary>
    /// Index 0 holds the start position and index 1 the target; scaleParameter and rotation use the
    /// same layout.
    /// </summary>
    private Vector3[] parameter ;
    private Vector3[] scaleParameter ;
    private Quaternion[] rotation ;
    private float elapsedTime ;

    public override void BeginState()
    {
        base.BeginState();

        StateMachine parentMachine = parentState.parentGroup.parentMachine;

        //입력된 유닛 키를 얻고
        if(unitKey.hashKey != 0)
        {
            Unit = parentMachine.GetMonoValue(unitKey.hashKey) as BaseUnit ;
        }
        if(Unit == null)
        {
            return ;
        }

        bossObj = Unit.mover ;

        if(bossObj == null)
        {
            return ;
        }

        patternObj = GetObjectValue(BaseAction.EnemyType.MACHINE , pathKey.hashKey) as Path ;

        // The arrays are made once and reused each time the state begins again.
        if(parameter == null)
        {
            parameter = new Vector3[2] ;
        }
        if(scaleParameter == null)
        {
            scaleParameter = new Vector3[2] ;
        }
        if(rotation == null)
        {
            rotation = new Quaternion[2] ;
        }

        parameter[0] = bossObj.transform.position ;
        parameter[1] = patternObj.transPos[0] ;
        // The target takes the unit's current z, so only x and y change and the unit keeps its
        // depth.
        parameter[1].z = parameter[0].z ;
        //스케일값 삽입
        scaleParameter[0] = bossObj.transform.localScale ;
        scaleParameter[1] = patternObj.transScale[0] ;
        //회전값 삽입
        rotation[0] = bossObj.transform.localRotation ;
        rotation[1] = patternObj.transRot[0] ;

        elapsedTime = 0 ;

        SetFinish(false);
    }

    public override void DoLateUpdate()
    {
        if( GameTimer.Pause ){
            return ;
        }

        base.DoLateUpdate();

        if(bossObj == null)
        {
            return ;
        }

        MovePathPosition();
    }

    private void MovePathPosition()
    {
        elapsedTime += GameTimer.smoothDeltaTime ;

        // Example: with time 2 and elapsedTime 0.5 the ratio is 0.25, a quarter of the way;
        // Vector3.Lerp clamps the ratio to 0..1, so overshooting on the last frame can't push past
        // the target.
        float timeRatio = elapsedTime/time ;

        Vector3 tempPosition = Vector3.Lerp(parameter[0],parameter[1],timeRatio) ;

        // On the last frame the exact end values are written, so rounding in the blend leaves no
        // gap, and then the action finishes.
        if(elapsedTime >= time)
        {
            if(bossObj.transform.position != parameter[1])
            {
                bossObj.transform.position = parameter[1] ;
            }
            //스케일값 삽입
            if(bossObj.transform.localScale != scaleParameter[1])
            {
                bossObj.transform.localScale = scaleParameter[1] ;
            }
            if(bossObj.transform.localRotation != rotation[1])
            {
                bossObj.transform.localRotation = rotation[1] ;
            }
            SetFinish(true) ;
        }
        else
        {
            // Scale and rotation are only written when start and end differ.
            if(scaleParameter[0] != scaleParameter[1] ){

                bossObj.transform.localScale = Vector3.Lerp(scaleParameter[0],scaleParameter[1],timeRatio) ;
            }

            if(rotation[0] != rotation[1])
            {
                bossObj.transform.localRotation = Quaternion.Lerp(rotation[0],rotation[1],timeRatio) ;
            }

            bossObj.transform.position = tempPosition ;
        }
    }

}
}
