/*
 * Condition that passes at random, like a die roll made on each check.
 */
using UnityEngine;

namespace FSM {
	public class DiceCondition : BaseCondition{
		public int face;
		public int num;
		public DiceCondition(){
			conditionType = ConditionType.Dice;
		}
		
		public override bool CheckCondition(){
			// Random.Range with int bounds excludes the maximum, so face + 1 makes face reachable.
			// With face 6 and num 3, about one check in six passes.
			return num == Random.Range(1, face + 1);
		}
	}
}
