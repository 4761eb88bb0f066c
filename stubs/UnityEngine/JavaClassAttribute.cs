// Stand-in only, not part of Unity's API: names the Java class that a class in stubs/Android stands in for.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        internal readonly string name;

        public JavaClassAttribute(string name) { this.name = name; }
    }
}
