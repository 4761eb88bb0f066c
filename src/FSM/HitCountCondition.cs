/*
 * Holds a layer, a count and a comparison mode for hit counts, but its check ignores them and
 * always returns false.
 */
namespace FSM
{
    public class HitCountCondition : BaseCondition
    {
        public int layerType;
        public int count;
        public BaseCondition.CompareType compareType = CompareType.Equals;

        public HitCountCondition()
        {
            conditionType = ConditionType.HitCountCompare;
        }

        public override bool CheckCondition()
        {
            return false;
        }
    }

}
