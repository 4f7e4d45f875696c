// Part of the host stand-in (a stand-in for the Unity player): member access by name into the game's load context.
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityPlayer
{
    /// <summary>
    /// Reads, writes and calls members by name (public or not, base classes too) on objects of the game; a
    /// Type as target means its static members. Arguments convert where a caller outside the load context
    /// cannot name the type: a string or a number to an enum, a number to another number type.
    /// </summary>
    internal static class Reflect
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static object Get(object target, string member)
        {
            Type type;
            object instance;
            Split(target, out type, out instance);
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = FindProperty(t, member, instance == null);
                if (p != null && p.GetGetMethod(true) != null) return Unwrap(() => p.GetValue(instance));
                var f = t.GetField(member, Any | Scope(instance));
                if (f != null) return f.GetValue(instance);
            }
            throw new MissingMemberException(type.FullName, member);
        }

        public static void Set(object target, string member, object value)
        {
            Type type;
            object instance;
            Split(target, out type, out instance);
            for (var t = type; t != null; t = t.BaseType)
            {
                object converted;
                var p = FindProperty(t, member, instance == null);
                if (p != null && p.GetSetMethod(true) != null)
                {
                    if (!TryConvert(value, p.PropertyType, out converted))
                        throw new ArgumentException("Cannot give " + type.FullName + "." + member + " (" + p.PropertyType.FullName + ") the value " + Describe(value) + ".");
                    Unwrap(() =>
                    {
                        p.SetValue(instance, converted);
                        return null;
                    });
                    return;
                }
                var f = t.GetField(member, Any | Scope(instance));
                if (f != null)
                {
                    if (!TryConvert(value, f.FieldType, out converted))
                        throw new ArgumentException("Cannot give " + type.FullName + "." + member + " (" + f.FieldType.FullName + ") the value " + Describe(value) + ".");
                    f.SetValue(instance, converted);
                    return;
                }
            }
            throw new MissingMemberException(type.FullName, member);
        }

        public static object Call(object target, string method, object[] args)
        {
            Type type;
            object instance;
            Split(target, out type, out instance);
            MethodInfo best = null;
            object[] bestArgs = null;
            var bestScore = -1;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Any | Scope(instance)))
                {
                    if (m.Name != method || m.ContainsGenericParameters) continue;
                    var ps = m.GetParameters();
                    var converted = Bind(ps, args);
                    if (converted == null) continue;
                    // Prefer the overload taking the arguments as they are, then the most derived class's.
                    var score = 0;
                    for (var i = 0; i < args.Length; i++)
                        if (args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i])) score++;
                    if (ps.Length == args.Length) score++;
                    if (score > bestScore)
                    {
                        best = m;
                        bestArgs = converted;
                        bestScore = score;
                    }
                }
            }
            if (best != null) return Unwrap(() => best.Invoke(instance, bestArgs));
            throw new MissingMethodException(type.FullName + " has no method " + method + " taking (" + string.Join(", ", Array.ConvertAll(args, Describe)) + ").");
        }

        private static void Split(object target, out Type type, out object instance)
        {
            if (target == null) throw new ArgumentNullException("target");
            type = target as Type;
            instance = type == null ? target : null;
            if (type == null) type = target.GetType();
        }

        private static BindingFlags Scope(object instance)
        {
            return instance == null ? BindingFlags.Static : BindingFlags.Instance;
        }

        private static PropertyInfo FindProperty(Type t, string name, bool isStatic)
        {
            foreach (var p in t.GetProperties(Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance)))
                if (p.Name == name && p.GetIndexParameters().Length == 0)
                    return p;
            return null;
        }

        private static object[] Bind(ParameterInfo[] ps, object[] args)
        {
            if (args.Length > ps.Length) return null;
            var result = new object[ps.Length];
            for (var i = 0; i < ps.Length; i++)
            {
                if (i >= args.Length)
                {
                    if (!ps[i].HasDefaultValue) return null;
                    result[i] = Type.Missing;
                    continue;
                }
                object converted;
                if (!TryConvert(args[i], ps[i].ParameterType, out converted)) return null;
                result[i] = converted;
            }
            return result;
        }

        private static bool TryConvert(object value, Type to, out object converted)
        {
            converted = value;
            if (to.IsByRef) to = to.GetElementType();
            if (value == null) return !to.IsValueType || Nullable.GetUnderlyingType(to) != null;
            if (to.IsInstanceOfType(value)) return true;
            var target = Nullable.GetUnderlyingType(to) ?? to;
            try
            {
                if (target.IsEnum)
                {
                    var s = value as string;
                    if (s != null)
                    {
                        converted = Enum.Parse(target, s);
                        return true;
                    }
                    if (value is IConvertible && !(value is bool))
                    {
                        converted = Enum.ToObject(target, value);
                        return true;
                    }
                    return false;
                }
                if (target.IsPrimitive && value is IConvertible && !(value is string) && value.GetType().IsPrimitive)
                {
                    converted = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        private static object Unwrap(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        private static string Describe(object value)
        {
            return value == null ? "null" : value.GetType().Name;
        }
    }
}
