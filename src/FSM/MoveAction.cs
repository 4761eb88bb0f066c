/*
 * Action that moves a MovableObject while its state runs. BeginState finds the mover, reads
 * optional overrides from the machine by hash key, precomputes start and end data for the chosen
 * moveType, and usually marks the action unfinished. DoLateUpdate then advances _curTime by
 * GameTimer.smoothDeltaTime each frame, places the mover, and calls SetFinish(true) when the time
 * is used up. Direction moves at a constant speed, Path steps through a stored path's points, and
 * Target_Position and Path_Position interpolate between two points. Target_Object has no branch in
 * either switch.
 */
using UnityEngine;

namespace FSM
{
    public class MoveAction : BaseAction
    {
        public enum MoveType
        {
            Direction,
            Path,
            Target_Position,
            Target_Object,
            Path_Position,
        }
 
        /// <summary>
        /// A key of 0 uses the MovableObject on the machine's GameObject; any other key is read
        /// from the store chosen by enemyType.
        /// </summary>
        public HashCodePair moverKey;
        public HashCodePair moveSpeedKey;
        public MoveType moveType;
        public EnemyType enemyType;

        /// <summary>
        /// Relative to the machine. BeginState normalizes it and rotates it by the machine's
        /// rotation into _worldDirection.
        /// </summary>
        public Vector3 moveDirection = Vector3.zero;
        public float moveSpeed;
        
        private MovableObject _mover;
        private Vector3 _worldDirection;

        /// <summary>
        /// time is a duration in seconds of smoothDeltaTime. A nonzero timeKey replaces it with a
        /// machine float in the Path, Target_Position and Path_Position modes.
        /// </summary>
        public HashCodePair timeKey;
        public float time;
        private float _curTime;
        /// <summary>
        /// In Path_Position, true starts from the mover's current transform. false sets both ends
        /// to the path point, so the mover holds that point until time runs out.
        /// </summary>
        public bool linear = true;

        public HashCodePair moveDirectionKey;
        public HashCodePair moveToPositionKey;
        public Vector3 moveToPosition;

        public HashCodePair pathKey;
        private Path _path;
        /// <summary>
        /// In Path mode this holds the path's points as offsets from the group; in the two-point
        /// modes, [0] is the start and [1] is the end.
        /// </summary>
        private Vector3[]  _vec3Position;
        private Vector3[] _vec3Scale;
        private Quaternion[] _quatRotation;
        public bool useScale;
        public bool useRotation;

        /// <summary>
        /// Index of the path point used as the destination in Path_Position mode.
        /// </summary>
        public int pathPositionIndex = 0;

        public MoveAction()
        {
            stateType = ActionType.Move;
        }

        public override void BeginState()
        {
            base.BeginState();
            StateMachine machine = parentState.parentGroup.parentMachine;

            if (moverKey.hashKey != 0)
            {
                _mover = GetObjectValue(enemyType, moverKey.hashKey) as MovableObject;
            }
            else
            {
                _mover = machine.GetComponent<MovableObject>();
            }

            // Without a mover, BeginState stops here and DoLateUpdate returns early every frame,
            // so this action never calls SetFinish.
            if (_mover == null)
            {
                return;
            }

            switch (moveType)
            {
                case MoveType.Direction:
                    {
                        if (moveSpeedKey.hashKey != 0)
                        {
                            moveSpeed = machine.GetFloatValue(moveSpeedKey.hashKey);
                        }

                        if (moveDirectionKey.hashKey != 0)
                        {
                            // The stored object is unboxed to Vector3, so a null or a value of
                            // another type throws.
                            moveDirection = (Vector3)machine.GetObjectValue(moveDirectionKey.hashKey);
                        }

                        // After normalizing, only moveSpeed sets the distance. A direction of
                        // (0,0,2) with speed 3 moves 3 units per second along the rotated z axis.
                        moveDirection.Normalize();
                        _worldDirection = machine.transform.rotation * moveDirection;
                        _curTime = 0.0f;
                        // Only a positive time marks the action unfinished, so a Direction move
                        // without a time never holds the state open.
                        if (time > 0.0f)
                        {
                            SetFinish(false);  
                        }
                    }
                    break;
                case MoveType.Path:
                    {
                        if (timeKey.hashKey != 0)
                        {
                            time = machine.GetFloatValue(timeKey.hashKey);
                        }

                        _curTime = 0.0f;
                  
                        // The path comes from the store chosen by enemyType, while time and the
                        // other keys are always read from the machine.
                        _path = GetObjectValue(enemyType, pathKey.hashKey) as Path;
                        _vec3Position = _path.transPos;
                        // Path points are offsets from the group's transform, so the mover snaps
                        // to the first point plus the group position. Its scale also snaps to the
                        // first stored scale, even when useScale is false.
                        _mover.SetTranslatePos(_vec3Position[0] + parentState.parentGroup.transform.position);
                        _mover.transform.localScale = _path.transScale[0];
                        SetFinish(false);
                    }
                    break;
                case MoveType.Target_Position:
                    {
                        _curTime = 0.0f;
                        if (moveToPositionKey.hashKey != 0)
                        {
                            // A missing stored position keeps the serialized moveToPosition.
                            object storedPosition = machine.GetObjectValue(moveToPositionKey.hashKey);
                            if (storedPosition != null)
                            {
                                moveToPosition = (Vector3)storedPosition;
                            }
                        }

                        if (timeKey.hashKey != 0)
                        {
                            time = machine.GetFloatValue(timeKey.hashKey);
                        }

                        _vec3Position = new Vector3[2];
                        _vec3Position[0] = _mover.transform.localPosition;
                        _vec3Position[1] = moveToPosition;
                        // A zero component in the target means "keep this axis". From (4,1,0)
                        // toward a target of (0,5,0), the end becomes (4,5,0), so this mode never
                        // moves an axis to exactly 0.
                        if (_vec3Position[1].x == 0)
                        {
                            _vec3Position[1].x = _vec3Position[0].x;
                        }

                        if (_vec3Position[1].y == 0)
                        {
                            _vec3Position[1].y = _vec3Position[0].y;
                        }

                        if (_vec3Position[1].z == 0)
                        { 
                            _vec3Position[1].z = _vec3Position[0].z;
                        }

                        SetFinish(false);
                    }
                    break;
                case MoveType.Path_Position:
                    {
                        if (timeKey.hashKey != 0) {
                            time = machine.GetFloatValue(timeKey.hashKey);
                        }

                        _curTime = 0.0f;

                        _path = GetObjectValue(enemyType, pathKey.hashKey) as Path;
                    
                        // These buffers are allocated once and reused each time the state is
                        // entered.
                        if (_vec3Position == null) {
                            _vec3Position = new Vector3[2];
                        }

                        if (_vec3Scale == null) {
                            _vec3Scale = new Vector3[2];
                        }

                        if (_quatRotation == null) {
                            _quatRotation = new Quaternion[2];
                        }

                        if (linear) {
                            _vec3Position[0] = _mover.transform.localPosition;
                        }
                        else {
                            _vec3Position[0] = _path.transPos[pathPositionIndex] + parentState.parentGroup.transform.position;
                        }

                        // The destination is the path point plus the group position, the same
                        // offset Path mode uses.
                        _vec3Position[1] = _path.transPos[pathPositionIndex] + parentState.parentGroup.transform.position;
                        if (useScale) {
                            if (linear) {
                                _vec3Scale[0] = _mover.transform.localScale;
                            }
                            else {
                                _vec3Scale[0] = _path.transScale[pathPositionIndex];
                            }

                            _vec3Scale[1] = _path.transScale[pathPositionIndex];
                        }

                        if (useRotation) {
                            if (linear) {
                                _quatRotation[0] = _mover.transform.localRotation;
                            }
                            else {
                                _quatRotation[0] = _path.transRot[pathPositionIndex];
                            }

                            _quatRotation[1] = _path.transRot[pathPositionIndex];
                        }

                        SetFinish(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// While GameTimer.Pause is set, nothing moves and _curTime does not advance, so the motion
        /// resumes where it stopped.
        /// </summary>
        public override void DoLateUpdate()
        {
            if (GameTimer.Pause)
            {
                return;
            }
            
            base.DoLateUpdate();
            if (_mover == null)
            {
                return;
            }

           
            switch (moveType)
            {
                case MoveType.Direction:
                    MoveDirection();
                    break;
                case MoveType.Path:
                    MovePath();
                    break;
              case MoveType.Path_Position:
                    MovePathPosition();
                    break;
                case MoveType.Target_Position:
                    MoveTargetPosition();
                    break;
            }
        }

        private void MoveDirection()
        {
            _curTime += GameTimer.smoothDeltaTime;
            // Once _curTime passes time, this reports finished on every later frame, yet the
            // movement continues for as long as the state keeps calling it.
            if (time > 0.0f)
            {
                if (_curTime > time)
                {
                    SetFinish(true);
                }
            }
            Vector3 position = _worldDirection * GameTimer.smoothDeltaTime * moveSpeed;
            _mover.MovePosition(position);
        }

        private void MoveTargetPosition()
        {
            _curTime += GameTimer.smoothDeltaTime;
            // With time 2 and 0.5 s elapsed, interp is 0.25, a quarter of the way. Vector3.Lerp
            // clamps interp at 1. A time of 0 still ends on the first frame, because _curTime >=
            // time is then true.
            float interp = _curTime / time;

           
            Vector3 pos = Vector3.Lerp(_vec3Position[0], _vec3Position[1], interp);
          
            if (_curTime >= time)
            {
                _mover.SetTranslatePos(_vec3Position[1]);
                SetFinish(true);
            }
            else
            {
                _mover.SetTranslatePos(pos);
            }
           
        }

        private void MovePath()
        {
            _curTime += GameTimer.smoothDeltaTime;
            // A time of 0 jumps straight to the last point plus the group position.
            if (time == 0.0f || _curTime > time)
            {
                _mover.SetTranslatePos(_vec3Position[_vec3Position.Length - 1] + parentState.parentGroup.transform.position);
               
                SetFinish(true);
                if (useScale)
                {
                    // The final scale and rotation come from the last entries of the path's
                    // transScale and transRot lists.
                    _mover.transform.localScale = _path.transScale[_path.transScale.Count -1];
                }
                if (useRotation)
                {
                    _mover.transform.localRotation = _path.transRot[_path.transRot.Count - 1];
                }
            }
            else
            {
                // The elapsed fraction picks one discrete point through Util.GetPathIndex, so the
                // mover jumps from point to point without blending between them.
                float interp = _curTime / time;
                int pathIndex = Util.GetPathIndex(_vec3Position.Length, interp);

                Vector3 pos = _vec3Position[pathIndex];

                if (interp > 1.0f)
                {
                    interp = 0.9999f;
                }
                if (useScale)
                {
                    _mover.transform.localScale = _path.transScale[pathIndex];
                }
                if (useRotation)
                {
                    _mover.transform.localRotation = _path.transRot[pathIndex];
                }

                pos +=  parentState.parentGroup.transform.position;
                _mover.SetTranslatePos(pos);
            }
        }

        private void MovePathPosition()
        {
            _curTime += GameTimer.smoothDeltaTime;
            // Works like MoveTargetPosition, but also blends scale and rotation. Quaternion.Lerp
            // clamps interp as well, and on the final frame all three snap exactly to their end
            // values.
            float interp = _curTime / time;

            Vector3 pos = Vector3.Lerp(_vec3Position[0], _vec3Position[1], interp);

            if (_curTime >= time)
            {
                _mover.SetTranslatePos(_vec3Position[1]);
                SetFinish(true);
                if (useScale)
                {
                    _mover.transform.localScale = _vec3Scale[1];
                }
                if (useRotation)
                {
                    _mover.transform.localRotation = _quatRotation[1];
                }
            }
            else
            {
                _mover.SetTranslatePos(pos);
                if (useScale)
                {
                    _mover.transform.localScale = Vector3.Lerp(_vec3Scale[0], _vec3Scale[1], interp);
                }
                if (useRotation)
                {
                    _mover.transform.localRotation = Quaternion.Lerp(_quatRotation[0], _quatRotation[1], interp); 
                }
            }
          
        }

        public override void EndState()
        {
            base.EndState();
        }
    }
}
