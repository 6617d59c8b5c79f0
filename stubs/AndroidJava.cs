// Stands in for UnityEngine.AndroidJavaObject and AndroidJavaClass, the bridge to Java. There is no
// Java here: an object only records the name it was reached by. A static field answers from Constants
// (the Android constants that the game reads); anything else, and every call, answers the type's
// default, or a new record for an object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static readonly Dictionary<string, object> Constants = new Dictionary<string, object>
        {
            { "android.content.res.Configuration.UI_MODE_TYPE_TELEVISION", 4 },
        };

        internal readonly string Name;

        internal AndroidJavaObject(string name)
        {
            Name = name;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(Name + "." + methodName + "()", false);
        }

        internal static T Answer<T>(string name, bool constant)
        {
            if (constant && Constants.TryGetValue(name, out object value))
            {
                return (T)value;
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(name);
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(Name + "." + fieldName, true);
        }
    }
}
