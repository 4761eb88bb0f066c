/*
 * Base component for state-machine actions. A BaseState sets parentState, then drives the action
 * through BeginState, DoUpdate, DoLateUpdate and EndState; the base versions only switch the
 * component's enabled flag. The typed Get and Set helpers send a hash key either to the owning
 * group's value store or to that group's parent machine, chosen by EnemyType. SetFinish reports
 * completion to the parent state under this action's ID.
 */
using UnityEngine;

namespace FSM
{
	public class BaseAction : MonoBehaviour
	{
	    /// <summary>
	    /// Chooses which store the value helpers use: MACHINE is the machine above the group, and
	    /// any other value is the state's own group.
	    /// </summary>
	    public enum EnemyType
	    {
	        MACHINE = 0,
	        GROUP = 1,
	    }
	    /// <summary>
	    /// Used by the parent state both as an index into its actionList and to pick this action's
	    /// bit in its finish mask, so it has to match the action's position in that list.
	    /// </summary>
	    public int ID;
		/// <summary>
		/// BaseState.Init assigns this. Every helper below dereferences it, so calling them before
		/// Init throws.
		/// </summary>
		[HideInInspector]
		public BaseState parentState;
		[SerializeField]
		public ActionType stateType;
		/// <summary>
		/// Subclass constructors run after this one and overwrite stateType with their own kind.
		/// </summary>
		public BaseAction()
		{
			stateType = ActionType.Base;
		}

		public virtual void BeginState()
		{
			enabled = true;
		}

		public virtual void DoUpdate()
		{
		}

        public virtual void DoLateUpdate() { 
        
        }

		public virtual void EndState()
		{
			enabled = false;
		}

        /// <summary>
        /// Like every Get and Set pair here, this only picks a store and forwards the key and value
        /// unchanged.
        /// </summary>
        public void SetIntValue(EnemyType type, int hashKey, int n)
        {
            if (type == EnemyType.MACHINE)
            {
                parentState.parentGroup.parentMachine.SetIntValue(hashKey, n);
            }
            else
            {
                parentState.parentGroup.SetIntValue(hashKey, n);
            }
        }

        public int GetIntValue(EnemyType type, int hashKey)
        {
            if (type == EnemyType.MACHINE)
            {
                return parentState.parentGroup.parentMachine.GetIntValue(hashKey);
            }
            return parentState.parentGroup.GetIntValue(hashKey);
        }

        public void SetFloatValue(EnemyType type, int hashKey, float f)
        {
            if (type == EnemyType.MACHINE)
            {
                parentState.parentGroup.parentMachine.SetFloatValue(hashKey, f);
            }
            else
            {
                parentState.parentGroup.SetFloatValue(hashKey, f);
            }
        }

        public float GetFloatValue(EnemyType type, int hashKey)
        {
            if (type == EnemyType.MACHINE)
            {
                return parentState.parentGroup.parentMachine.GetFloatValue(hashKey);
            }
            return parentState.parentGroup.GetFloatValue(hashKey);
        }

        public void SetBoolValue(EnemyType type, int hashKey, bool b)
        {
            if (type == EnemyType.MACHINE)
            {
                parentState.parentGroup.parentMachine.SetBoolValue(hashKey, b);
            }
            else
            {
                parentState.parentGroup.SetBoolValue(hashKey, b);
            }
        }

        public bool GetBoolValue(EnemyType type, int hashKey)
        {
            if (type == EnemyType.MACHINE)
            {
                return parentState.parentGroup.parentMachine.GetBoolValue(hashKey);
            }
            return parentState.parentGroup.GetBoolValue(hashKey);
        }

        public void SetMonoValue(EnemyType type, int hashKey, MonoBehaviour mono)
        {
            if (type == EnemyType.MACHINE)
            {
                parentState.parentGroup.parentMachine.SetMonoValue(hashKey, mono);
            }
            else
            {
                parentState.parentGroup.SetMonoValue(hashKey, mono);
            }
        }

        public MonoBehaviour GetMonoValue(EnemyType type, int hashKey)
        {
            if (type == EnemyType.MACHINE)
            {
                return parentState.parentGroup.parentMachine.GetMonoValue(hashKey);
            }
            return parentState.parentGroup.GetMonoValue(hashKey);
        }

        public void SetObjectValue(EnemyType type, int hashKey, object o)
        {
            if (type == EnemyType.MACHINE)
            {
                parentState.parentGroup.parentMachine.SetObjectValue(hashKey, o);
            }
            else
            {
                parentState.parentGroup.SetObjectValue(hashKey, o);
            }
        }

        public object GetObjectValue(EnemyType type, int hashKey)
        {
            if (type == EnemyType.MACHINE)
            {
                return parentState.parentGroup.parentMachine.GetObjectValue(hashKey);
            }
            return parentState.parentGroup.GetObjectValue(hashKey);
        }

        /// <summary>
        /// false marks this action as still running. true clears its bit and disables the
        /// component, and the state reports finished once no bits are left.
        /// </summary>
        public void SetFinish(bool isFinish)
        {
            parentState.SetFinish(ID, isFinish);
        }
	}
}
