/*
 * When its owning state begins, this action walks up from that state through its group to the
 * machine, then switches the state group on the configured layer on or off.
 */
using FSM;

/// <summary>
/// 打开/关闭状态机当前状态的Group并行Group的Layer
/// </summary>
public class StateGroupEnableToLayerAction : BaseAction
{
    /// <summary>
    /// Only hashKey is read; it selects the layer passed to the machine.
    /// </summary>
    public HashCodePair groupLayer;
    public bool groupEnable;

    public StateGroupEnableToLayerAction()
    {
        stateType = ActionType.StateGroupEnableToLayer;
    }

    public override void BeginState()
    {
        base.BeginState();

        // parentState and its parentGroup must be set before the state begins.
        StateMachine fsm = parentState.parentGroup.parentMachine;

        fsm.EnableStateGroupToLayer(groupLayer.hashKey, groupEnable);
    }
}
