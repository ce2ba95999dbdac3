// Stand-in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject): calls reach the phone's shell, AndroidShell.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        /// <summary>
        /// The args are ignored in this stub, unlike Unity, which passes them to the Java
        /// constructor it calls.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            return (T)AndroidShell.GetStatic(className, fieldName, typeof(T));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidShell.Call(className, methodName, args, typeof(void));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)AndroidShell.Call(className, methodName, args, typeof(ReturnType));
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
