/*
 * Action that, on entering its state, decodes a serialized byte array into a bool, float or int
 * and stores it in the machine under key.hashKey.
 */
using UnityEngine;
using System;

namespace FSM
{
    public class ValueAction : BaseAction
    {
		public enum ValueType{
			Int,
			Bool,
			Float,
		}

		public ValueAction(){
			stateType = ActionType.SetMachineValueAction;
		}

        public HashCodePair key;

		public ValueType valueType;

		/// <summary>
		/// Decoded with BitConverter from offset 0 in the platform's byte order. Int and Float need
		/// at least 4 bytes and Bool needs 1, where any nonzero byte is true; shorter arrays throw.
		/// </summary>
		public byte[] value;

		public override void BeginState(){
			base.BeginState();
			StateMachine machine = parentState.parentGroup.parentMachine;
			switch(valueType){
				case ValueType.Bool:{
						bool b = BitConverter.ToBoolean(value,0);
						machine.SetBoolValue(key.hashKey,b);
					}
					break;
				case ValueType.Float:{
						float f = BitConverter.ToSingle(value,0);
						machine.SetFloatValue(key.hashKey,f);
					}
					break;
				case ValueType.Int:{
						int n = BitConverter.ToInt32(value,0);
						machine.SetIntValue(key.hashKey, n);
					}
					break;
			}
		}

    }
}
