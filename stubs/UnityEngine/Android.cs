// Plain stand-in for Unity's AndroidJavaObject and AndroidJavaClass: there is no Java VM. Each call logs itself
// with Debug.Log ("AndroidJavaClass com.x.Class.method(arg1, arg2)") and answers what the host or a test set for
// that method name with AndroidJavaObject.SetAnswer(methodName, value) (not Unity API), else default(T); a call
// asking for an AndroidJavaObject with no answer set gets a new object of the same class, so chains such as
// CallStatic<AndroidJavaObject>("getInstance").Call(...) work. Engine.Reset clears the answers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, object> s_Answers = new Dictionary<string, object>();
        static AndroidJavaObject() { Engine.OnReset += () => s_Answers.Clear(); }

        /// <summary>Not Unity API: what every later call of that method name answers.</summary>
        public static void SetAnswer(string methodName, object value) { s_Answers[methodName] = value; }

        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public virtual void Dispose() { }

        T Answer<T>(string methodName, object[] args)
        {
            var shown = (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString());
            Debug.Log(GetType().Name + " " + m_ClassName + "." + methodName + "(" + string.Join(", ", shown) + ")");
            if (s_Answers.TryGetValue(methodName, out var v))
            {
                if (v is T t) return t;
                if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T))) return (T)Convert.ChangeType(v, typeof(T));
            }
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_ClassName);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
