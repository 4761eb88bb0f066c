// Stand-in for the Unity engine's AndroidJavaObject: each call goes to the stand-in of that Java
// class in stubs/Android (the class of the Java class's simple name in the namespace Android); an
// unknown method is logged and returns the default.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>
        /// One instance per class name serves every object; Unity constructs a new Java object each
        /// time.
        /// </summary>
        static readonly Dictionary<string, object> sides = new Dictionary<string, object>();
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal static void ResetSides() { sides.Clear(); }

        object Side()
        {
            object side;
            if (sides.TryGetValue(className, out side)) return side;
            Type type = typeof(AndroidJavaObject).Assembly.GetType("Android." + className.Substring(className.LastIndexOf('.') + 1));
            side = type == null ? null : Activator.CreateInstance(type);
            sides[className] = side;
            return side;
        }

        object Dispatch(string method, object[] args)
        {
            Host.AndroidCalls.Add(className + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
            object side = Side();
            MethodInfo m = side == null ? null : side.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            // A missing method gives null here; Unity throws an AndroidJavaException.
            if (m == null)
            {
                Debug.Log("AndroidJavaObject: " + className + "." + method + " not found");
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            var call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                call[i] = args != null && i < args.Length ? args[i] : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
            return m.Invoke(side, call);
        }

        static T As<T>(object value) { return value is T t ? t : default(T); }

        public void CallStatic(string methodName, params object[] args) { Dispatch(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Dispatch(methodName, args)); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(Dispatch(methodName, args)); }
    }
}
