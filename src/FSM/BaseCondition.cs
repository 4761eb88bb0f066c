/*
 * Base component for state transition conditions. BaseState sets parentState, calls InitCondition
 * once during Init, and then polls CheckCondition, which returns false by default.
 */
using UnityEngine;

namespace FSM {
	public class BaseCondition : MonoBehaviour{
		public enum CompareType{
			Greater,
			Less,
			Equals,
            NotEqual,
		};

        public BaseState parentState;

        public ConditionType conditionType;

		public BaseCondition(){
		}

        public virtual bool CheckCondition() {
            return false;
        }

        public virtual void InitCondition() { 
        }

		/// <summary>
		/// result is a sign-style comparison value, as from CompareTo. Compare(Greater, 1) is true,
		/// Compare(Less, 1) is false, and Compare(NotEqual, -3) is true.
		/// </summary>
		public static bool Compare(CompareType compareType, int result){
			switch (compareType){
				case (CompareType.Equals):
					return result == 0;
				case (CompareType.NotEqual):
					return !(result == 0);
				case (CompareType.Greater):
					return result > 0;
				case (CompareType.Less):
					return result < 0;
				default:
					return false;
			}
		}
    }
}
