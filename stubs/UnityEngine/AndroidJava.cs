// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly): AndroidJavaObject/AndroidJavaClass without a device.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Marks a class standing in for a Java class of a device plugin (the channel SDK). Calls that the game
    /// makes on that Java class through AndroidJavaClass reach the marked class's public static method of the
    /// same name and argument count. The engine finds the marked class itself, by reflection over the loaded
    /// assemblies and those they reference: the game's code does nothing to register it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AndroidJavaStandInAttribute : Attribute
    {
        private readonly string _className;

        public AndroidJavaStandInAttribute(string className)
        {
            _className = className;
        }

        /// <summary>The Java class's full name, e.g. "com.example.Sdk".</summary>
        public string ClassName
        {
            get { return _className; }
        }
    }

    /// <summary>
    /// A Java object. The device is not there: calls on a Java class that has a stand-in
    /// (see AndroidJavaStandInAttribute) reach it; every other call is answered plainly and does nothing:
    /// a string comes back empty, an object comes back as a plain object that answers its own calls the
    /// same way, any other value as its default.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className ?? string.Empty;
        }

        internal string ClassName
        {
            get { return _className; }
        }

        /// <summary>An object of a Java class that has a stand-in: the call reaches the stand-in's static method of that name.</summary>
        public void Call(string methodName, params object[] args)
        {
            AndroidJavaStandIns.CallStatic(_className, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result;
            if (AndroidJavaStandIns.CallStatic(_className, methodName, args, out result))
                return Convert<T>(result);
            return PlainAnswer<T>();
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidJavaStandIns.CallStatic(_className, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result;
            if (AndroidJavaStandIns.CallStatic(_className, methodName, args, out result))
                return Convert<T>(result);
            return PlainAnswer<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            return PlainAnswer<T>();
        }

        public void Dispose()
        {
        }

        private static T Convert<T>(object value)
        {
            if (value is T) return (T)value;
            if (value == null) return PlainAnswer<T>();
            try
            {
                return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return PlainAnswer<T>();
            }
        }

        internal static T PlainAnswer<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)(typeof(T) == typeof(AndroidJavaClass)
                    ? new AndroidJavaClass("java.lang.Object")
                    : new AndroidJavaObject("java.lang.Object"));
            return default(T);
        }
    }

    /// <summary>A Java class, for its static members.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>Finds the stand-in classes of Java classes and calls their static methods.</summary>
    internal static class AndroidJavaStandIns
    {
        private static readonly Dictionary<string, Type> ByClassName = new Dictionary<string, Type>(StringComparer.Ordinal);
        private static int _assembliesScanned = -1;

        internal static void CallStatic(string className, string methodName, object[] args)
        {
            object ignored;
            CallStatic(className, methodName, args, out ignored);
        }

        /// <summary>False when the Java class has no stand-in or the stand-in has no such method (a plain answer then).</summary>
        internal static bool CallStatic(string className, string methodName, object[] args, out object result)
        {
            result = null;
            var type = Find(className);
            if (type == null) return false;
            args = args ?? new object[0];
            var method = FindMethod(type, methodName, args);
            if (method == null)
            {
                Debug.LogWarning("The stand-in of " + className + " has no static method " + methodName + " taking " + args.Length + " arguments.");
                return false;
            }
            var parameters = method.GetParameters();
            var converted = new object[args.Length];
            for (var i = 0; i < args.Length; i++)
                converted[i] = ConvertArg(args[i], parameters[i].ParameterType);
            try
            {
                result = method.Invoke(null, converted);
            }
            catch (TargetInvocationException e)
            {
                Engine.LogException(e.InnerException ?? e);
                result = null;
            }
            return true;
        }

        private static Type Find(string className)
        {
            Type found;
            lock (ByClassName)
            {
                if (ByClassName.TryGetValue(className, out found)) return found;
                var assemblies = Placeholders.ContextAssemblies();
                if (assemblies.Length != _assembliesScanned)
                {
                    Scan(assemblies);
                    if (!ByClassName.ContainsKey(className) && Placeholders.LoadReferencedAssemblies())
                        Scan(Placeholders.ContextAssemblies());
                    _assembliesScanned = Placeholders.ContextAssemblies().Length;
                }
                ByClassName.TryGetValue(className, out found);
                return found;
            }
        }

        private static void Scan(Assembly[] assemblies)
        {
            foreach (var asm in assemblies)
            {
                foreach (var t in Placeholders.LoadableTypes(asm))
                {
                    foreach (AndroidJavaStandInAttribute attr in t.GetCustomAttributes(typeof(AndroidJavaStandInAttribute), false))
                        if (!ByClassName.ContainsKey(attr.ClassName))
                            ByClassName[attr.ClassName] = t;
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName, object[] args)
        {
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name != methodName) continue;
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                var fits = true;
                for (var i = 0; i < ps.Length && fits; i++)
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : CanConvert(args[i], ps[i].ParameterType);
                if (fits) return m;
            }
            return null;
        }

        private static bool CanConvert(object arg, Type to)
        {
            if (to.IsInstanceOfType(arg)) return true;
            return arg is IConvertible && (to.IsPrimitive || to == typeof(string) || to == typeof(decimal));
        }

        private static object ConvertArg(object arg, Type to)
        {
            if (arg == null || to.IsInstanceOfType(arg)) return arg;
            return System.Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static partial class Engine
    {
        private sealed class JavaMessage
        {
            public string GameObjectName;
            public string MethodName;
            public string Message;
        }

        private static readonly List<JavaMessage> JavaMessages = new List<JavaMessage>();

        /// <summary>
        /// What the device's UnityPlayer.UnitySendMessage does for a Java plugin: the message goes, at the start
        /// of the next frame, to the scripts of the active object of that name (SendMessage with the string).
        /// </summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            lock (JavaMessages)
                JavaMessages.Add(new JavaMessage { GameObjectName = gameObjectName, MethodName = methodName, Message = message ?? string.Empty });
        }

        private static void DeliverJavaMessages()
        {
            JavaMessage[] batch;
            lock (JavaMessages)
            {
                batch = JavaMessages.ToArray();
                JavaMessages.Clear();
            }
            foreach (var m in batch)
            {
                var go = GameObject.Find(m.GameObjectName);
                if (go == null)
                {
                    Debug.LogWarning("UnitySendMessage: object " + m.GameObjectName + " not found for " + m.MethodName + ".");
                    continue;
                }
                go.SendMessage(m.MethodName, m.Message);
            }
        }

        private static void ForgetJavaMessages()
        {
            lock (JavaMessages) JavaMessages.Clear();
        }
    }
}
