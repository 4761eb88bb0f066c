/*
 * Moves an enemy along a stored path over a fixed duration. BeginState reads the enemy, its mover,
 * the duration and the path, keeps the mover's local position as the base and places the mover at
 * the first sample. Each late update picks the sample for elapsed time over duration and sets the
 * position to base plus that sample with z zeroed, and optionally its scale and rotation. Once the
 * duration passes, the mover snaps to the last sample and the action finishes.
 */
using UnityEngine;

/// <summary>
/// 보기좋은 소환 무브로 제작되었습니다.
/// </summary>

namespace FSM
{
	public class SummonEnemyMove : CustomAction 
	{
		public HashCodePair unitKey;
		public HashCodePair moveSpeedKey;
		

		public EnemyType enemyType;
		public float moveSpeed;
		private StateMachine sMachine_;
		private Enemy unit_;
		private MovableObject mover_;
		private Vector3 moveDir_;
		
		public HashCodePair timeKey;
		public float time ;
		private float currentTime_;
		
		public bool linear = true;
		
		public HashCodePair pathKey;
		private Path path_;
		private Vector3[] posArray_;
		private Vector3[] scaleArray_;
		private Quaternion[] rotationArray_;

		private Vector3 unitPositon_ = Vector3.zero;
		
		//기본 원근 조정옵션
		public bool useScale;
		public bool useRotation;

		//1~5까지 중 몇번쨰 패스 인덱스 위치부터 위치 하는지 확인하는 옵션
		public int pathPositionIndex;
		
		public override void BeginState ()
		{
			base.BeginState ();
			
			sMachine_ = parentState.parentGroup.parentMachine;
		
			if(unitKey.hashKey != 0)
			{
				unit_ = sMachine_.GetMonoValue(unitKey.hashKey) as Enemy;
			}
			if(unit_ == null)
			{
				return;
			}
			
			mover_ = unit_.mover;
			if (mover_ == null)
			{
				return;
			}
			
			if (!mover_.gameObject.activeInHierarchy)
			{
				mover_.gameObject.SetActive(true);
			}
					
			if(timeKey.hashKey != 0)
			{
				time = sMachine_.GetFloatValue(timeKey.hashKey);
			}
			
			currentTime_ = 0.0f; 
			
			// The path is looked up by enemyType and the raw pathKey hash.
			path_ = GetObjectValue(enemyType, pathKey.hashKey) as Path;
						
			// Base for the whole path, taken before the mover jumps to its first sample; that
			// first placement keeps the sample's z, unlike later frames.
			unitPositon_ = mover_.transform.localPosition;
		
			posArray_ = path_.transPos;		
			
			//pathPositionIndex를 이용한 위치 조정은 사용할 수 없습니다.			
			mover_.SetTranslatePos(unitPositon_ + posArray_[0]);			
			mover_.transform.localScale = path_.transScale[0];
			
			SetFinish(false);	
		}
	
		public override void DoLateUpdate()
		{
			base.DoLateUpdate();
			
			if(mover_ == null)
			{
				return;
			}
			
			MovePath();
		}
		

		//패스로 이동
		private void MovePath()
		{	
			currentTime_ += GameTimer.smoothDeltaTime;
		
			// A time of 0 finishes on the first update. Position snaps to the last sample, and scale
			// and rotation too when enabled.
			if(time == 0.0f || currentTime_ > time)				
			{
				Vector3 last = posArray_[posArray_.Length - 1];
				last.z = 0.0f;
				mover_.SetTranslatePos(unitPositon_ + last);
				SetFinish(true);		
				
				if(useScale)
					mover_.transform.localScale = path_.transScale[path_.transScale.Count - 1];
				
				if(useRotation)
					mover_.transform.localRotation = path_.transRot[path_.transRot.Count - 1];
			}
			else 
			{
				// Progress is by time: e.g. time 2 with 0.5 s elapsed gives 0.25, which
				// Util.GetPathIndex maps to a sample index.
				float percent = currentTime_ / time;			
				int index = Util.GetPathIndex(posArray_.Length, percent);				
				Vector3 trans = posArray_[index];
				
				
				if(percent > 1.0f)
					percent = 0.9999f;
					
				if(useScale)
					mover_.transform.localScale = path_.transScale[index];
				
				if(useRotation)
					mover_.transform.localRotation = path_.transRot[index];
				

				// Zeroing z keeps the enemy at the base position's depth.
				trans.z = 0.0f;
				trans += unitPositon_;
				
				mover_.SetTranslatePos(trans);
			}	
		}
	
		public override void EndState ()
		{
			base.EndState ();
		}

	}
}
