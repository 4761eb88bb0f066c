/*
 * Action that invokes a parameterless delegate stored in the machine's object values under
 * methodName.hashKey, at the single lifecycle point chosen by call. None of the overrides calls
 * its base version, so the state never switches this component's enabled flag.
 */
using UnityEngine;

namespace FSM
{
    public class MethodCallAction :BaseAction
    {
        public delegate void OnMethodHandler();

        public enum callTime
        {
            Begin,
            Update,
            LateUpdate,
            End,
        }

        public HashCodePair methodName;
        public callTime call;
        public MethodCallAction()
        {
            stateType = ActionType.MethodCall;
        }

        public override void BeginState()
        {
            if (call == callTime.Begin)
            {
                MethodCall();
            }
        }

        public override void DoUpdate()
        {
            if (call == callTime.Update)
            {
                MethodCall();
            }
        }

        public override void DoLateUpdate()
        {
            if (call == callTime.LateUpdate)
            {
                MethodCall();
            }
        }

        public override void EndState()
        {
            if (call == callTime.End)
            {
                MethodCall();
            }
        }

        private void MethodCall()
        {
            StateMachine machine = parentState.parentGroup.parentMachine;
            // The stored object must be an OnMethodHandler. A missing value, or one of any other
            // type, logs an error and nothing is invoked.
            OnMethodHandler handler = machine.GetObjectValue(methodName.hashKey) as OnMethodHandler;
            if (handler == null)
            {
                Debug.LogError("Value not found");
                return;
            }
            handler();
        }
    }
}
