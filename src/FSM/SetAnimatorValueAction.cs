/*
 * Action that, on entering its state, fetches an Animator stored in the machine's object values
 * under target.hashKey. It then writes the parameter named animationKey from the field that
 * matches valueType. The override does not call base.BeginState, so the component's enabled flag
 * is left alone. A missing value, or one that is not an Animator, makes it do nothing.
 */
using UnityEngine;

namespace FSM
{
    public class SetAnimatorValueAction : BaseAction
    {
        public enum ValueType
        {
            Int,
            Float,
            Bool,
            Trigger,
        }
        public HashCodePair target;
        /// <summary>
        /// The parameter is looked up by this name on each write. Trigger ignores intValue,
        /// floatValue and boolValue.
        /// </summary>
        public string animationKey;
        public ValueType valueType;
        public int intValue;
        public float floatValue;
        public bool boolValue;

        public SetAnimatorValueAction()
        {
            stateType = ActionType.SetAnimatorValue;
        }
        public override void BeginState()
        {
            StateMachine machine = parentState.parentGroup.parentMachine;
            Animator ani = machine.GetObjectValue(target.hashKey) as Animator;
            if (ani == null)
            {
                return;
            }
            switch (valueType)
            {
                case ValueType.Bool:
                    {
                        ani.SetBool(animationKey, boolValue);
                    }
                    break;
                case ValueType.Int:
                    {
                        ani.SetInteger(animationKey, intValue);
                    }
                    break;
                case ValueType.Float:
                    {
                        ani.SetFloat(animationKey, floatValue);
                    }
                    break;
                case ValueType.Trigger:
                    {
                        ani.SetTrigger(animationKey);
                    }
                    break;
            }
        }
    }
}
