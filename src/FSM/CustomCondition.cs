/*
 * Defines an FSM condition whose constructor tags it as ConditionType.CustomCondition, adding no
 * overrides of BaseCondition.
 */
using UnityEngine;


namespace FSM
{
    /// <summary>
    /// 状态机自定义Condition
    /// </summary>
    public class CustomCondition : BaseCondition
    {
        private BaseCondition baseCondition;

        public CustomCondition()
        {
            conditionType = ConditionType.CustomCondition;
        }


    }
}
