// Part of the game server stand-in: the default answer body of a command it has no handler for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    /// <summary>
    /// A response body as a fresh instance (new TResponse()), Result Success, with what it leaves null filled plainly:
    /// strings empty, collections and arrays empty, entities made by their own factory (CreateForNet, ...) or
    /// constructor, a few levels deep.
    /// </summary>
    public static class DefaultBodies
    {
        private const int MaxDepth = 4;

        public static ResponseBodyBase Create(Type responseType)
        {
            var body = (ResponseBodyBase)Activator.CreateInstance(responseType);
            Fill(body, 0);
            body.Result = GameErrorCode.Success;
            return body;
        }

        /// <summary>Fills the public settable properties of OBJ that are null.</summary>
        public static void Fill(object obj, int depth)
        {
            if (obj == null || depth > MaxDepth)
                return;
            foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                var setter = property.GetSetMethod(false);
                object value;
                try
                {
                    value = property.GetValue(obj);
                }
                catch (TargetInvocationException)
                {
                    continue;
                }
                if (value != null || setter == null)
                {
                    if (value != null && depth < MaxDepth && IsEntity(property.PropertyType))
                        Fill(value, depth + 1);
                    continue;
                }
                var made = Make(property.PropertyType, depth);
                if (made == null)
                    continue;
                try
                {
                    setter.Invoke(obj, new[] { made });
                }
                catch (TargetInvocationException)
                {
                }
            }
        }

        private static object Make(Type type, int depth)
        {
            if (type == typeof(string))
                return string.Empty;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType || type.IsAbstract || type.IsInterface || type == typeof(object) || typeof(Delegate).IsAssignableFrom(type))
                return null;
            object made = null;
            if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                var constructor = type.GetConstructor(Type.EmptyTypes);
                return constructor == null ? null : constructor.Invoke(null);
            }
            var factory = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.ReturnType == type && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition && m.Name.StartsWith("Create", StringComparison.Ordinal))
                .OrderBy(m => m.Name.Contains("ForNet") ? 0 : m.Name.Contains("Empty") ? 1 : 2)
                .FirstOrDefault();
            try
            {
                if (factory != null)
                    made = factory.Invoke(null, null);
                else
                {
                    var constructor = type.GetConstructor(Type.EmptyTypes);
                    if (constructor != null)
                        made = constructor.Invoke(null);
                }
            }
            catch (TargetInvocationException)
            {
                return null;
            }
            if (made != null && IsEntity(type))
                Fill(made, depth + 1);
            return made;
        }

        private static bool IsEntity(Type type)
        {
            return type.IsClass && type != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(type) &&
                   type.Namespace != null && type.Namespace.StartsWith("Dalnolio.", StringComparison.Ordinal);
        }
    }
}
