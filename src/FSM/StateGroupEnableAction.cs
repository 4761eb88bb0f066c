/*
 * Action that, on entering its state, looks up one of the machine's state groups by
 * groupID.hashKey and sets that group's enabled flag to groupEnable. A key that matches no group
 * is ignored.
 */
using UnityEngine;

namespace FSM {
	public class StateGroupEnableAction : BaseAction{
		public HashCodePair groupID;
		public bool groupEnable;
	
		public StateGroupEnableAction(){
			stateType = ActionType.StateGroupEnable;
		}
		
		public override void BeginState(){
			base.BeginState();
			StateMachine machine = parentState.parentGroup.parentMachine;
			StateGroup group = machine.FindStateGroup(groupID.hashKey);
			if(group != null){
				group.enabled = groupEnable;
			}
		}
	}
}
