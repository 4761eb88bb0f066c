/*
 * Defines an FSM action whose constructor tags it as ActionType.CustomAction, adding no behaviour
 * beyond BaseAction.
 */
using UnityEngine;


namespace FSM
{
    /// <summary>
    /// 状态机自定义Action
    /// </summary>
    public class CustomAction : BaseAction
    {
        private BaseAction baseAction;

        public CustomAction()
        {
            stateType = ActionType.CustomAction;
        }


    }
}
