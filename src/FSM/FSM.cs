/*
 * Lists the kinds of state machine actions and conditions, each member tagged with a ClassType
 * attribute naming its class, plus a serializable hash key holder and the kinds of path motion.
 */
using UnityEngine;
using System;


namespace FSM
{
	public enum ActionType
	{
		[ClassType(typeof(BaseAction))]
		Base = 0,

		[ClassType(typeof(MethodCallAction))]
		MethodCall,

		[ClassType(typeof(SetAnimatorValueAction))]
		SetAnimatorValue,

		/// <summary>
		/// This member's name differs from its class name, ValueAction.
		/// </summary>
		[ClassType(typeof(ValueAction))]
		SetMachineValueAction,

		[ClassType(typeof(ValueCalculationAction))]
		Calculation,

		[ClassType(typeof(ColliderAction))]
		Collider,

		[ClassType(typeof(StateGroupEnableAction))]
		StateGroupEnable,

		[ClassType(typeof(StateGroupEnableToLayerAction))]
		StateGroupEnableToLayer,

		[ClassType(typeof(MoveAction))]
		Move,

		/// <summary>
		/// Pinned at 99, apart from the implicit run from Base at 0 through Move at 8.
		/// </summary>
		[ClassType(typeof(CustomAction))]
		CustomAction = 99
	}

	public enum ConditionType
	{
		[ClassType(typeof(BaseCondition))]
		Base = 0,

		[ClassType(typeof(ValueCompareCondition))]
		ValueCompare,

		[ClassType(typeof(HitCountCondition))]
		HitCountCompare,

		[ClassType(typeof(MethodCallCondition))]
		MethodCall,

		[ClassType(typeof(DiceCondition))]
		Dice,

		[ClassType(typeof(CustomCondition))]
		CustomCondition = 99
	}

	[Serializable]
	public struct HashCodePair {
		[SerializeField]	public int hashKey;
	};

	public enum PathType
	{
		Position,		// 위치 이동
		Rotation,		// 회전
		Scale			// 크기 변화
	};
}
