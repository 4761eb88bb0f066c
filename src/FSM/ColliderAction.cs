/*
 * Action that, on entering its state, sets a collider's enabled flag to use. The collider belongs
 * either to a MonoBehaviour stored in the machine under target.hashKey or, when the key is 0, to
 * this component.
 */
using UnityEngine;

namespace FSM
{
    public class ColliderAction : BaseAction
    {
        public HashCodePair target;
        public bool use;
        public ColliderAction()
        {
            stateType = ActionType.Collider;
        }

        public override void BeginState()
        {
            StateMachine machine = parentState.parentGroup.parentMachine;
            base.BeginState();

            if (target.hashKey != 0)
            {
                MonoBehaviour mono = machine.GetMonoValue(target.hashKey);
                mono.collider.enabled = use;
            }
            else
            {
                collider.enabled = use;
            }
        }
    }
}
