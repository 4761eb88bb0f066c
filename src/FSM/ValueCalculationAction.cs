/*
 * Action that, on entering its state, reads a number from the machine under key.hashKey, combines
 * it with a constant decoded from value, and writes the result back to the same key. Each
 * BeginState applies the step once, so it repeats on every entry: with a stored 3 and Sum by 2,
 * three entries give 5, 7 and 9.
 */
using UnityEngine;
using System;

namespace FSM
{
    public class ValueCalculationAction : BaseAction
    {
        public enum ValueType
        {
            Int,
            Float,
        }

        public enum CalculationType
        {
            Sum,
            Multiply,
        }

        public ValueCalculationAction()
        {
            stateType = ActionType.Calculation;
        }

        public HashCodePair key;

        public ValueType valueType;

        public CalculationType calType;

        /// <summary>
        /// Decoded with BitConverter from offset 0 as a float or an int, depending on valueType, so
        /// it needs at least 4 bytes.
        /// </summary>
        public byte[] value;

        public override void BeginState()
        {
            base.BeginState();
            StateMachine machine = parentState.parentGroup.parentMachine;
            switch (valueType)
            {
                case ValueType.Float:
                    {
                        float v = BitConverter.ToSingle(value, 0);
                        float n = machine.GetFloatValue(key.hashKey);
                        // Any calType other than Sum multiplies. With Multiply, a stored 1.5 and a
                        // constant of 2 give 3.
                        if(calType == CalculationType.Sum){
	                       		machine.SetFloatValue(key.hashKey, n + v);
	                    }else{
	                    		machine.SetFloatValue(key.hashKey, n * v);
	                    }
                       
                    }
                    break;
                case ValueType.Int:
                    {
                        int v = BitConverter.ToInt32(value, 0);
                        int n = machine.GetIntValue(key.hashKey);
                        if (calType == CalculationType.Sum)
						{
							// In the default unchecked context, an int sum or product beyond the
							// int range wraps around instead of throwing.
							machine.SetIntValue(key.hashKey, n + v);
						}
						else
						{
							machine.SetIntValue(key.hashKey, n * v);
						}
                    }
                    break;
            }
        }
    }
}
