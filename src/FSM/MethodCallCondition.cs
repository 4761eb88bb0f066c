/*
 * Passes when the delegate stored in the owning state machine's object store under the key's hash
 * returns true; the lookup is repeated on every check.
 */
namespace FSM
{
    public class MethodCallCondition : BaseCondition
    {
        public delegate bool OnMethodHandler();
        public HashCodePair key;

        public MethodCallCondition()
        {
            conditionType = ConditionType.MethodCall;
        }

        public override bool CheckCondition()
        {
            StateMachine machine = parentState.parentGroup.parentMachine;
            var method = machine.GetObjectValue(key.hashKey) as OnMethodHandler;
            // Missing entries and non-delegate objects both end up here.
            if (method == null)
            {
                UnityEngine.Debug.LogError("MethodCallCondition - Value not found");

                return false;
            }

            return method();
        }
    }

}
