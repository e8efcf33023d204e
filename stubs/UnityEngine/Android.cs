// Stand-in for the engine's Java bridge: calls to Android classes and objects are recorded for the host.
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;

        internal AndroidJavaObject(string className, bool record) => this.className = className;

        public void Call(string methodName, params object[] args) => Android.Record(className, methodName, args);

        // A Java object read from a static field is a handle named after the field; other values are Java's zero values.
        public T GetStatic<T>(string fieldName) => Android.Result<T>(className + "." + fieldName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false) { }
    }
}

namespace StandIn
{
    public struct AndroidCall
    {
        public string ClassName;
        public string Method;
        public object[] Args;
    }

    public static class Android
    {
        public static readonly List<AndroidCall> Calls = new List<AndroidCall>();

        internal static void Record(string className, string method, object[] args) =>
            Calls.Add(new AndroidCall { ClassName = className, Method = method, Args = args });

        internal static T Result<T>(string name) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name, false) : default;
    }
}
