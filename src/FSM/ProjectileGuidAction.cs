/*
 * Steers a projectile toward an enemy and moves it on each unpaused late update. BeginState reads
 * the projectile, its mover, speed and direction from the owning state machine. In Normal mode it
 * picks a target by priority: a boss part, the boss, an on-screen enemy, then an on-screen big
 * enemy. In Targetting mode it resets the mover's rotation and takes the projectile's own target
 * object. Each frame the mover's local rotation turns toward the target at a capped rate and the
 * step follows the mover's up axis; without a usable target, the last direction is kept.
 */
using UnityEngine;

namespace FSM
{
	public class ProjectileGuidAction : CustomAction 
	{
		public enum GuidType
		{
			Normal,
			Targetting
		};

		public GuidType guidType;		
		
		public HashCodePair unitKey;
		public HashCodePair moveSpeedKey;
		public HashCodePair searchDelayKey;
		
		public float moveSpeed;
		private Projectile unit_;
		private MovableObject mover_;

		private Vector3 moveDir_;
		
		
		public HashCodePair moveDirectionKey;
		public Vector3 moveDirection = Vector3.zero;

		public HashCodePair targetKey;
		public GameObject targettingObj = null;
		private Vector3 guidPos_ = Vector3.zero;
		
		private StateMachine sMachine_;

		/// <summary>
		/// Countdown in seconds to the next target search; set to 0.5 at BeginState and after each
		/// search.
		/// </summary>
		private float searchDelay_ = 0.5f;
		private GameObject target_ = null;
		
		//기본 이동 방식
		public override void BeginState ()
		{
			base.BeginState ();
			
			sMachine_ = parentState.parentGroup.parentMachine;
			
			if(unitKey.hashKey != 0)
			{
				unit_ = sMachine_.GetMonoValue(unitKey.hashKey) as Projectile;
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
					
			if(moveSpeedKey.hashKey != 0)
			{
				moveSpeed = sMachine_.GetFloatValue(moveSpeedKey.hashKey);
			}
			
			if(moveDirectionKey.hashKey != 0)
			{
				moveDirection = (Vector3)sMachine_.GetObjectValue(moveDirectionKey.hashKey);
			}
			
			guidPos_ = Vector3.zero;
			searchDelay_ = 0.5f;
			
			switch(guidType)
			{
				case GuidType.Normal:
					
					GetGuidedEnemyTarget();
					
					break;
					
				case GuidType.Targetting:
					mover_.transform.localRotation = Quaternion.identity;
					targettingObj = unit_.TargetObject;
					break;
			}
			// Normalized after the mode setup. The start direction is rotated by the machine's
			// rotation and holds until steering replaces it with the mover's up axis.
			moveDirection.Normalize();	
			
			moveDir_ = sMachine_.transform.rotation * moveDirection;
		}
		
		/// <summary>
		/// True when x and y lie within the camera's native resolution, edges included, and z lies
		/// within 10 of this action's z.
		/// </summary>
		bool IsInArea(Vector3 pos)
		{
			if(pos.x < 0.0f || pos.x > UnitControlManager.Instance.gameCamera.nativeResolutionWidth ||
				pos.y < 0.0f || pos.y > UnitControlManager.Instance.gameCamera.nativeResolutionHeight ||
				pos.z < transform.position.z - 10.0f || pos.z > transform.position.z + 10.0f)
				return false;
			
			return true;
		}
		
		/// <summary>
		/// Priority: the first boss part that is active and has a 2D collider, else the boss itself
		/// while it is active. Only with no active boss does it take the first active enemy inside
		/// the area, then the first such big enemy. Leaves target_ null if nothing qualifies.
		/// </summary>
		private void GetGuidedEnemyTarget()
		{		
			target_ =  null;
			if(UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.gameObject.activeSelf)
			{
				if(UnitControlManager.Instance.CurrentBoss.enemyPart != null && UnitControlManager.Instance.CurrentBoss.enemyPart.Length > 0)
				{
					for(int i = 0; i < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; ++i)
					{
						if(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy == null)
							continue;
						
						if(!UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.activeSelf)
							continue;
						
						if(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.collider2D == null)
							continue;
						
						target_ = UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject;
						
						return;
					}
				}
				
				target_ = UnitControlManager.Instance.CurrentBoss.gameObject; 
				return;
			}
			
			if(UnitControlManager.Instance.EnemyList != null && UnitControlManager.Instance.EnemyList.Count > 0)
			{
				foreach(Enemy enemy in UnitControlManager.Instance.EnemyList)
				{
					if(enemy == null)
						continue;
					
					if(!enemy.gameObject.activeSelf)
						continue;
					
					if(!IsInArea(enemy.transform.position))
						continue;
					
					target_ = enemy.gameObject;
					
					return ;
				}						
			}
			
			if(UnitControlManager.Instance.BigEnemyList != null && UnitControlManager.Instance.BigEnemyList.Count > 0)
			{
				foreach(BigEnemy enemy in UnitControlManager.Instance.BigEnemyList)
				{
					if(enemy == null)
						continue;
					
					if(!enemy.gameObject.activeSelf)
						continue;
					
					if(!IsInArea(enemy.gameObject.transform.position))
						continue;
					
					target_ = enemy.gameObject;
					return ;
				}
			}
		}
		
		private bool IsTargetInArea()
		{
			if(target_ == null)
				return false;
			
			// Turning needs a 20-unit margin inside the screen, e.g. with a width of 720, x must
			// lie in 20..700; outside it the projectile keeps flying straight.
			if(target_.transform.position.x < 20.0f
				|| target_.transform.position.x > UnitControlManager.Instance.gameCamera.nativeResolutionWidth - 20.0f
				|| target_.transform.position.y < 20.0f
				|| target_.transform.position.y > UnitControlManager.Instance.gameCamera.nativeResolutionHeight - 20.0f)
				return false;
			
			return true;
		}
		
		private void UpdateGuided()
		{
			if(mover_ == null)
			{
				return;
			}
			
			// An inactive target is dropped so the search below can replace it.
			if(target_ != null && !target_.activeSelf)
				target_ = null;
			
			if(target_ == null)
			{
				// With no target, the search runs once per 0.5 s of game time rather than every
				// frame.
				searchDelay_ -= GameTimer.smoothDeltaTime;
				if(searchDelay_ <= 0.0f)
				{
					GetGuidedEnemyTarget();
					
					searchDelay_ = 0.5f;
				}
			}
			
			if(target_ == null)
				return;
			
			if(!IsTargetInArea())
				return ;

			guidPos_ = target_.transform.position - mover_.transform.position;
			
			// Flattened to the screen plane before normalizing, so only the x-y direction steers.
			guidPos_.z = 0.0f;
			
			guidPos_.Normalize();		
			
			// LookRotation with forward as the view and the target vector as up aims the mover's
			// up axis at the target. The turn is capped at 60 degrees a second, e.g. 1.2 degrees
			// in a 0.02 s frame.
			mover_.transform.localRotation = Quaternion.RotateTowards (mover_.transform.localRotation, Quaternion.LookRotation (Vector3.forward, guidPos_), 60.0f * GameTimer.smoothDeltaTime);
				
			// Movement follows the mover's world up axis, a unit vector, so moveSpeed stays the
			// distance per second.
			moveDir_ = mover_.transform.up;
		}
		
		bool IsTargettingInArea()
		{
			if(targettingObj == null)
				return false;
			
			if(targettingObj.transform.position.x < 20.0f
				|| targettingObj.transform.position.x > UnitControlManager.Instance.gameCamera.nativeResolutionWidth - 20.0f
				|| targettingObj.transform.position.y < 20.0f
				|| targettingObj.transform.position.y > UnitControlManager.Instance.gameCamera.nativeResolutionHeight - 20.0f)
				return false;
			
			return true;
		}
		
		private void UpdateTargettingGuided()
		{
			if(mover_ == null)
			{
				return;
			}
			
			// Targetting mode never searches again: a missing, inactive or off-margin target
			// leaves the direction unchanged.
			if(targettingObj == null)
				return ;
			
			if(!targettingObj.activeSelf)
				return ;
				
			if(!IsTargettingInArea())
				return ;
			
			guidPos_ = targettingObj.transform.position - mover_.transform.position;
			
			guidPos_.z = 0.0f;
			
			guidPos_.Normalize();		
			
			// Turns six times faster than Normal mode, at up to 360 degrees a second.
			mover_.transform.localRotation = Quaternion.RotateTowards (mover_.transform.localRotation, Quaternion.LookRotation (Vector3.forward, guidPos_), 360.0f * GameTimer.smoothDeltaTime);
				
			moveDir_ = mover_.transform.up;
		}
	
		public override void DoLateUpdate()
		{
			// While paused, neither steering nor the search countdown advance.
			if(GameTimer.Pause) return ;
			
			base.DoLateUpdate();
			
			if(mover_ == null)
			{
				return;
			}
			
			switch(guidType)
			{
				case GuidType.Normal:
					GuidMove();
					break;
					
				case GuidType.Targetting:
					TargettingGuidMove();
					break;
			}
		}
	
		//변경 없이 이동
		private void GuidMove()
		{
			UpdateGuided();
						
			Vector3 trans = moveDir_ * GameTimer.smoothDeltaTime * moveSpeed;			
			mover_.MovePosition(trans);
		}
		
		//타겟 이동
		private void TargettingGuidMove()
		{
			UpdateTargettingGuided();
			
			Vector3 trans = moveDir_ * GameTimer.smoothDeltaTime * moveSpeed;			
			mover_.MovePosition(trans);
		}
		
		public override void EndState ()
		{
			// The target object is not kept after the state ends; Targetting mode reads it again
			// at BeginState.
			targettingObj = null;
			base.EndState ();
		}

	}
}
