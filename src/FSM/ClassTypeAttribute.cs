/*
 * Field attribute that stores a Type given in its constructor and hands it back unchanged from
 * GetClassType.
 */
using System;

namespace FSM
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ClassTypeAttribute : Attribute          //객체 타입 얻어오기 위해 사용.
    {
        private readonly Type classType;

        public ClassTypeAttribute(Type type)
        {
            this.classType = type;
        }

        public Type GetClassType()
        {
            return this.classType;
        }
    }
}
