/*
 * Compares two operands with the inherited Compare helper and the chosen compare type. Each
 * operand is either a value from the state machine's store looked up by the hash of its key, a
 * literal parsed from the key string, or an Animator parameter named by the key. InitCondition
 * builds both operands once and finds the Animator; each check refreshes them before comparing.
 */
using System;
using UnityEngine;

namespace FSM
{
    public class ValueCompareCondition : BaseCondition
    {
        public enum ValueType
        {
            StateValue_Int,
            StateValue_Float,
            StateValue_Bool,

            SystemType_Int,
            SystemType_Float,
            SystemType_Bool,

            AnimValue_Int,
            AnimValue_Float,
            AnimValue_Bool,
        }

        /// <summary>
        /// Compare returns a CompareTo-style sign, and the base returns -1; subclasses cast the
        /// other operand to their own type, so int against float throws InvalidCastException.
        /// </summary>
        public class BaseValue
        {
            public virtual int Compare(BaseValue value)
            {
                return -1;
            }
        }

        public class IntValue : BaseValue
        {
            public int value;
            public override int Compare(BaseValue v)
            {
                return value.CompareTo(((IntValue)v).value);
            }
        }

        public class FloatValue : BaseValue
        {
            public float value;
            public override int Compare(BaseValue v)
            {
                return value.CompareTo(((FloatValue)v).value);
            }
        }

        public class BoolValue : BaseValue
        {
            public bool value;
            public override int Compare(BaseValue v)
            {
                // bool.CompareTo orders false before true.
                return value.CompareTo(((BoolValue)v).value);
            }
        }

        public ValueType type_A = ValueType.StateValue_Int;       // 비교대상 A 타입
        BaseValue a = null;                                       // 비교대상 A
        public CompareType compareType = CompareType.Equals;      // 비교 타입 (=, !=, <, <=, >, >=)
        public ValueType type_B = ValueType.StateValue_Int;       // 비교대상 B 타입
        BaseValue b = null;                                       // 비교대상 B
        public string key_A = string.Empty;
        public string key_B = string.Empty;

        /// <summary>
        /// Set in InitCondition from the parent state's group.
        /// </summary>
        StateMachine machine;
        Animator animator;

        public ValueCompareCondition()
        {
            conditionType = ConditionType.ValueCompare;
        }

        /// <summary>
        /// CheckCondition needs the operands built here. They survive later calls, so a literal is
        /// parsed only once, while the machine is looked up again each time.
        /// </summary>
        public override void InitCondition()
        {
            base.InitCondition();
            machine = parentState.parentGroup.parentMachine;
            if (type_A == ValueType.AnimValue_Bool
                || type_A == ValueType.AnimValue_Float
                || type_A == ValueType.AnimValue_Int

                || type_B == ValueType.AnimValue_Bool
                || type_B == ValueType.AnimValue_Float
                || type_B == ValueType.AnimValue_Int)
            {
                // Only looked up when either side reads the Animator.
                animator = machine.GetComponent<Animator>();
            }

            if (a == null)
            {
                a = CreateValue(type_A, key_A);
            }
            if (b == null)
            {
                b = CreateValue(type_B, key_B);
            }
        }

        /// <summary>
        /// Picks the operand class by type; only the SystemType cases read the key here, the others
        /// are filled by UpdateValue.
        /// </summary>
        BaseValue CreateValue(ValueType t, string key)
        {
            switch(t)
            {
                case ValueType.StateValue_Int:
                case ValueType.AnimValue_Int:
                    {
                        return new IntValue();
                    }

                case ValueType.SystemType_Int:
                    {
                        // Example: key "12" gives 12; text that is not a number throws
                        // FormatException here, during InitCondition.
                        return new IntValue() { value = Convert.ToInt32(key) };
                    }

                case ValueType.StateValue_Float:
                case ValueType.AnimValue_Float:
                    {
                        return new FloatValue();
                    }

                case ValueType.SystemType_Float:
                    {
                        // Invariant culture makes "1.5" parse as 1.5 whatever the device locale.
                        return new FloatValue() { value = (float)Convert.ToDouble(key, System.Globalization.CultureInfo.InvariantCulture) };
                    }

                case ValueType.StateValue_Bool:
                case ValueType.AnimValue_Bool:
                    {
                        return new BoolValue();
                    }

                case ValueType.SystemType_Bool:
                    {
                        // Accepts "True" or "false" in any letter case.
                        return new BoolValue() { value = Convert.ToBoolean(key) };
                    }
            }

            return null;
        }

        void UpdateValue(ValueType type, string key, BaseValue value)
        {
            switch (type)
            {
                // Key hashes must match the hash used when the value was stored, such as
                // SetIntValue with the same name's GetHashCode.
                case ValueType.StateValue_Int:
                    {
                        (value as IntValue).value = machine.GetIntValue(key.GetHashCode());
                        break;
                    }

                // A missing float key logs an error and reads 0; a missing int key reads 0
                // silently.
                case ValueType.StateValue_Float:
                    {
                        (value as FloatValue).value = machine.GetFloatValue(key.GetHashCode());
                        break;
                    }

                case ValueType.StateValue_Bool:
                    {
                        (value as BoolValue).value = machine.GetBoolValue(key.GetHashCode());
                        break;
                    }

                case ValueType.AnimValue_Int:
                    {
                        // Without an Animator the operand keeps its last value, initially 0 or
                        // false.
                        if (animator == null)
                        {
                            break;
                        }
                        (value as IntValue).value = animator.GetInteger(key);
                        break;
                    }

                case ValueType.AnimValue_Float:
                    {
                        if (animator == null)
                        {
                            break;
                        }
                        (value as FloatValue).value = animator.GetFloat(key);
                        break;
                    }

                case ValueType.AnimValue_Bool:
                    {
                        if (animator == null)
                        {
                            break;
                        }
                        (value as BoolValue).value = animator.GetBool(key);
                        break;
                    }

                // Literals were set at creation and are left unchanged.
                case ValueType.SystemType_Int:
                    {
                        (value as IntValue).value = (value as IntValue).value;
                        break;
                    }

                case ValueType.SystemType_Float:
                    {
                        (value as FloatValue).value = (value as FloatValue).value;
                        break;
                    }

                case ValueType.SystemType_Bool:
                    {
                        (value as BoolValue).value = (value as BoolValue).value;
                        break;
                    }

            }
        }



        public override bool CheckCondition()
        {
            // Example: A from the machine's int store holding 3 and B the literal "5" make
            // a.Compare(b) negative, which Compare then judges by compareType.
            UpdateValue(type_A, key_A, a);
            UpdateValue(type_B, key_B, b);

            return Compare(compareType, a.Compare(b));
        }
    }

}
