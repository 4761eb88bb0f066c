/*
 * Drives a projectile's mover on each unpaused late update in one of several modes chosen by
 * changeType: a straight step along a fixed or blackboard-refreshed direction and speed, or
 * playback along a named path. BeginState reads the projectile, its mover, and its speed and
 * direction or path from the owning state machine. It also records the mover's start position and
 * local rotation, then takes a first step, and DoLateUpdate repeats that step. Outside path mode,
 * a positive time marks the action finished once elapsed time exceeds it. Path modes place the
 * mover at the start position plus the start rotation applied to each sampled path offset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FSM
{
	public class ProjectileChangeMove : CustomAction 
	{
		/// <summary>
		/// Selects the per-frame step: NORMAL, SPEED and DIR step along moveDir_, which BeginState
		/// rotates by the machine's rotation; STICK_ROT and STICK_CHANGESPEED use moveDirection
		/// without that rotation; DIR_PATH follows a path.
		/// </summary>
		public enum ChangeType
		{
			NORMAL,
			SPEED,
			DIR,
			DIR_PATH,
			STICK_ROT,
			STICK_CHANGESPEED,
		};

		public ChangeType changeType = ChangeType.SPEED;
		
		public HashCodePair unitKey;
		public HashCodePair moveSpeedKey;
		
		public float moveSpeed;
		private Projectile unit_;
		private MovableObject mover_;

		/// <summary>
		/// World-space step direction: the normalized moveDirection rotated by the state machine's
		/// rotation, replaced each frame in DIR mode.
		/// </summary>
		private Vector3 moveDir_;

		public HashCodePair timeKey;
		public float time ;
		private float currentTime_;

		
		public HashCodePair moveDirectionKey;
		public Vector3 moveDirection = Vector3.zero;

		private StateMachine sMachine_;
		
		/// <summary>
		/// Mover's local rotation at BeginState; path modes rotate each path offset and each sample
		/// rotation by it.
		/// </summary>
		private Quaternion xQuaternion_;
		
		/// <summary>
		/// Mover's world position at BeginState; path positions are offsets from it.
		/// </summary>
		private Vector3 currentPos_ = Vector3.zero;
		private Vector3 unitPositon_ = Vector3.zero;
		private Vector3 guidPos_ = Vector3.zero;
		
		public ePathMoveType pathMoveType;
		public enum ePathMoveType
		{
			CURV,
			STRAIGHT,
		};
		
		public HashCodePair pathKey;
		private string pathString_;
		private Path path_;
		private Vector3[] posArray_;
		private List<Quaternion> rotationArray_;
		private List<Vector3> scaleArray_;

		/// <summary>
		/// Path progress: pathLength_ is the total length, currentPathLength_ the distance covered
		/// so far, percentLength_ their ratio clamped to 1, and curIndex_ the sample index for that
		/// ratio.
		/// </summary>
		private float pathLength_;
		private float currentPathLength_;
		private float percentLength_;
		private float unitDis_;
		private float healthDis_;
		private float curIndex_;
		
		//기본 이동 방식
		public override void BeginState ()
		{
			base.BeginState ();
			
			unitPositon_ = Vector3.zero;
			
			// All blackboard values below come from the machine that owns this action's state
			// group.
			sMachine_ = parentState.parentGroup.parentMachine;
			
			if(unitKey.hashKey != 0)
			{
				unit_ = sMachine_.GetMonoValue(unitKey.hashKey) as Projectile;
			}
			// Without a projectile or mover, setup stops here; DoLateUpdate skips the step while
			// mover_ is null.
			if(unit_ == null)
			{
				return;
			}
			
			mover_ = unit_.mover;
			
			if (mover_ == null)
			{
				return;
			}
			
			// An inactive mover is switched on before anything moves it.
			if (!mover_.gameObject.activeInHierarchy)
			{
				mover_.gameObject.SetActive(true);
			}
					
			if(moveSpeedKey.hashKey != 0)
			{
				moveSpeed = sMachine_.GetFloatValue(moveSpeedKey.hashKey);
			}
			
			if(changeType == ChangeType.DIR_PATH)
			{
				// The path is looked up by the hash of its name; a null or empty name finishes and
				// ends the action at once.
				pathString_ = (string)sMachine_.GetObjectValue(pathKey.hashKey);

				if(pathString_ == null || pathString_ == string.Empty)
				{
					SetFinish(true);
					EndState();
					return;
				}
				
				path_ = GetObjectValue(EnemyType.MACHINE, pathString_.GetHashCode()) as Path;
				posArray_ = path_.transPos;
				rotationArray_ = path_.transRot;
				scaleArray_ = path_.transScale;
				pathLength_ = path_.pathLength;
				currentPathLength_ = 0.0f;
				
				// Starts at the first sample's scale; later frames apply the current sample's
				// scale.
				mover_.transform.localScale = path_.transScale[0];
				
				SetFinish(false);
			}
			else
			{
				if(moveDirectionKey.hashKey != 0)
				{
					moveDirection = (Vector3)sMachine_.GetObjectValue(moveDirectionKey.hashKey);
				}
				
				// Normalizing makes moveSpeed the distance per second, e.g. (3,4,0) becomes
				// (0.6,0.8,0). A zero vector stays zero, so there is no movement.
				moveDirection.Normalize();	
				moveDir_ = sMachine_.transform.rotation * moveDirection;							
			}
			
			currentTime_ = 0.0f;
			currentPos_ = mover_.transform.position;
			xQuaternion_ = mover_.transform.localRotation;
			
			// A positive time keeps the action unfinished until the timer runs out; with time at
			// or below zero, no timer finishes it.
			if(time > 0.0f)
			{
				SetFinish(false);
			}
			
			// Takes the first step at once; STICK_CHANGESPEED has no case here, so its first step
			// comes in DoLateUpdate.
			switch(changeType)
			{
			case ChangeType.NORMAL:
				MoveNormal();
				break;
			case ChangeType.SPEED:
				ChangeSpeedMove();
				break;
			case ChangeType.DIR:
				ChangeDirMove();
				break;
			case ChangeType.DIR_PATH:
				ChangeDirPathMove();
				break;
			case ChangeType.STICK_ROT:
				StickRot();
				break;	
			default:
				break;
			}
		}
	
		public override void DoLateUpdate()
		{
			// While paused nothing runs, so elapsed time and path progress stop as well.
			if(GameTimer.Pause) return ;
			
			base.DoLateUpdate();
			
			if(mover_ == null)
			{
				return;
			}
			
			switch(changeType)
			{
			case ChangeType.NORMAL:
				MoveNormal();
				break;
			case ChangeType.SPEED:
				ChangeSpeedMove();
				break;
			case ChangeType.DIR:
				ChangeDirMove();
				break;
			case ChangeType.DIR_PATH:
				ChangeDirPathMove();
				break;
			case ChangeType.STICK_ROT:
				StickRot();
				break;	
			case ChangeType.STICK_CHANGESPEED:
				StickChangeSpeedMove();
				break;			
			default:
				break;
			}
		}
	
		//변경 없이 이동
		private void MoveNormal()
		{	
			currentTime_ += GameTimer.smoothDeltaTime;
			
			if(time > 0.0f && currentTime_ > time)				
				SetFinish(true);
							
			// Offset for this frame: e.g. direction (0,1,0), speed 300 and a 0.02 s frame give
			// (0,6,0), which is passed to MovePosition.
			Vector3 trans = moveDir_ * GameTimer.smoothDeltaTime * moveSpeed;			
			mover_.MovePosition(trans);
		}
		
		//방향은 고정, 속도만 변경
		private void ChangeSpeedMove()
		{
			currentTime_ += GameTimer.smoothDeltaTime;
			if(time > 0.0f && currentTime_ > time)				
				SetFinish(true);
			
			// Speed is re-read each frame, so another action writing the same key changes it
			// mid-flight.
			if(sMachine_ != null && moveSpeedKey.hashKey != 0)
			{
				moveSpeed = sMachine_.GetFloatValue(moveSpeedKey.hashKey);
			}
						
			Vector3 trans = moveDir_ * GameTimer.smoothDeltaTime * moveSpeed;			
			mover_.MovePosition(trans);
		}
		
		//방향이 변경됨
		private void ChangeDirMove()
		{
			currentTime_ += GameTimer.smoothDeltaTime;
			
			if(time > 0.0f && currentTime_ > time)				
				SetFinish(true);
			
			// The value read here replaces moveDir_ as is, without BeginState's normalizing or
			// rotation, so its length scales the step.
			if(sMachine_ != null && moveDirectionKey.hashKey != 0)
			{
				moveDir_ = (Vector3)sMachine_.GetObjectValue(moveDirectionKey.hashKey);
			}
					
			Vector3 trans = moveDir_ * GameTimer.smoothDeltaTime * moveSpeed;
			mover_.MovePosition(trans);
		}
		
		//패스로 이동 - 휘기
		private void ChangeDirPathMove_Curv()
		{
			// Progress is by distance: e.g. path length 500 and speed 250 reach 0.5 after one
			// second. The ratio is clamped to 1, so the last sample holds.
			unitDis_ = moveSpeed * GameTimer.smoothDeltaTime;
			currentPathLength_ += unitDis_;
			percentLength_ = currentPathLength_/pathLength_;
			
			if(percentLength_ > 1.0f)
				percentLength_ = 1.0f;
				
			curIndex_ = Util.GetPathIndex(posArray_.Length, percentLength_);
			
			if(unitPositon_ != posArray_[(int)curIndex_])
				unitPositon_ = posArray_[(int)curIndex_];			
					
			if(mover_.transform.localScale != scaleArray_[(int)curIndex_])
				mover_.transform.localScale = scaleArray_[(int)curIndex_];
			
			// Sample rotation is composed after the start rotation, so the path turns relative to
			// how the mover faced at BeginState.
			if(mover_.transform.localRotation != rotationArray_[(int)curIndex_])
				mover_.transform.localRotation = xQuaternion_ * rotationArray_[(int)curIndex_];
							
			// Path offsets are rotated by the start rotation and added to the start position, so
			// the path is laid out from where the projectile was.
			Vector3 trans = xQuaternion_ * unitPositon_ ;
			trans += currentPos_;

			mover_.SetTranslatePos(trans);			
		}
		
		//패스로 이동 - 직선으로 이동 /로컬포지션 도 바뀐다.
		private void ChangeDirPathMove_Straight()
		{	
			unitDis_ = moveSpeed * GameTimer.smoothDeltaTime;
			currentPathLength_ += unitDis_;
			percentLength_ = currentPathLength_/pathLength_;
			
			if(percentLength_ > 1.0f)
				percentLength_ = 1.0f;
				
			curIndex_ = Util.GetPathIndex(posArray_.Length, percentLength_);
							
			if(unitPositon_ != posArray_[(int)curIndex_])
				unitPositon_ = posArray_[(int)curIndex_];			
							
			// Same placement as the curve mode; the only difference is that position is set here
			// before scale and rotation.
			Vector3 trans = xQuaternion_ * unitPositon_;			
			trans += currentPos_;
			mover_.SetTranslatePos(trans);
			
			if(mover_.transform.localScale != scaleArray_[(int)curIndex_])
				mover_.transform.localScale = scaleArray_[(int)curIndex_];
			
			if(mover_.transform.localRotation != rotationArray_[(int)curIndex_])
				mover_.transform.localRotation = xQuaternion_ * rotationArray_[(int)curIndex_];
		}
		
		private void ChangeDirPathMove()
		{
			switch(pathMoveType)
			{
			case ePathMoveType.CURV:
				ChangeDirPathMove_Curv();
				break;
			case ePathMoveType.STRAIGHT:
				ChangeDirPathMove_Straight();
				break;
			}
		}
		
		//축 고정 방향 고정
		private void StickRot()
		{
			currentTime_ += GameTimer.smoothDeltaTime;
			
			if(time > 0.0f && currentTime_ > time)				
				SetFinish(true);
			
			// Uses moveDirection rather than moveDir_, so the state machine's rotation is not
			// applied to the step.
			Vector3 trans = moveDirection * GameTimer.smoothDeltaTime * moveSpeed;			
			mover_.MovePosition(trans);
			
		}
		
		
		//축 고정 방향 고정, 스피드변경
		private void StickChangeSpeedMove()
		{
			currentTime_ += GameTimer.smoothDeltaTime;
			
			if(time > 0.0f && currentTime_ > time)				
				SetFinish(true);
			
			// Same speed re-read as SPEED mode, but the step uses the unrotated moveDirection.
			if(sMachine_ != null && moveSpeedKey.hashKey != 0)
			{
				moveSpeed = sMachine_.GetFloatValue(moveSpeedKey.hashKey);
			}
						
			Vector3 trans = moveDirection * GameTimer.smoothDeltaTime * moveSpeed;			
			mover_.MovePosition(trans);
			
		}
		
		public override void EndState ()
		{
			base.EndState ();
		}

	}
}
