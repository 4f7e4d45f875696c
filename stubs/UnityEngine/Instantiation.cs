// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Object.Instantiate: a copy of a GameObject with its children and components. Each component's
    /// serialized fields (public or [SerializeField]) are copied shallowly; references to objects inside the
    /// copied hierarchy are pointed at their copies, as Unity does. Awake/OnEnable run on the active copies.
    /// </summary>
    internal static class Instantiation
    {
        internal static Object Clone(Object original)
        {
            if (!Object.IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var component = original as Component;
            var source = original as GameObject;
            if (!ReferenceEquals(component, null))
                source = component.GameObjectRef;
            if (ReferenceEquals(source, null))
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                Engine.RegisterAsset(copy);
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneObject(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var pair in pairs)
                CopyFields(pair.Key, pair.Value, map);
            Engine.RefreshHierarchy(root);
            if (ReferenceEquals(component, null)) return root;
            object mapped;
            return map.TryGetValue(component, out mapped) ? (Object)mapped : null;
        }

        private static GameObject CloneObject(GameObject src, GameObject parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, true)
            {
                ActiveSelfFlag = src.ActiveSelfFlag,
                IsPlaceholder = src.IsPlaceholder,
                IsBlank = src.IsBlank,
                PlaceholderDepth = src.PlaceholderDepth,
                layer = src.layer
            };
            var from = src.TransformRef;
            var to = dst.TransformRef;
            to.LocalPositionValue = from.LocalPositionValue;
            to.LocalScaleValue = from.LocalScaleValue;
            to.LocalEulerValue = from.LocalEulerValue;
            if (!ReferenceEquals(parent, null))
                to.AttachTo(parent.TransformRef);
            map[src] = dst;
            map[from] = to;

            foreach (var c in src.Components.ToArray())
            {
                if (c is Transform || c.IsDestroyed) continue;
                Component copy;
                try
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                catch (TargetInvocationException e)
                {
                    Engine.LogException(e.InnerException ?? e);
                    continue;
                }
                copy.GameObjectRef = dst;
                dst.Components.Add(copy);
                var behaviour = c as Behaviour;
                if (!ReferenceEquals(behaviour, null))
                    ((Behaviour)copy).SetEnabledSilently(behaviour.enabled);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }

            foreach (var child in from.Children.ToArray())
                if (!child.IsDestroyed)
                    CloneObject(child.GameObjectRef, dst, map, pairs);
            return dst;
        }

        /// <summary>Unity's serialization depth limit for nested [Serializable] classes.</summary>
        private const int MaxDepth = 10;

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            CopyFields((object)from, to, map, 0);
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var field in Placeholders.SerializedFields(from.GetType()))
            {
                if (!IsCopied(field.FieldType)) continue;
                field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
            }
        }

        /// <summary>What Unity serializes: values, strings, engine objects, arrays and lists of them, [Serializable] classes.</summary>
        private static bool IsCopied(Type type)
        {
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            // Through this recursion an array or list whose elements are arrays or lists also
            // counts as copied, unlike Unity, which does not serialize nested collections or
            // jagged arrays, so its clone keeps the value the field's initializer gives.
            if (type.IsArray) return type.GetArrayRank() == 1 && IsCopied(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsCopied(type.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
            return type.IsClass && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// Engine objects are shared (or pointed at their copies inside the hierarchy); arrays, lists and
        /// [Serializable] class instances are copied, as Unity's serialization makes each copy its own.
        /// </summary>
        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy here, unlike Unity, whose serializer writes a
            // null array, list or [Serializable] class field as an empty or default-constructed
            // one, so its clone gets that instead.
            if (value == null) return null;
            var o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++)
                    copy.SetValue(CopyValue(copy.GetValue(i), map, depth), i);
                return copy;
            }
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            var type = value.GetType();
            if (type.IsClass && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) &&
                type.IsDefined(typeof(SerializableAttribute), false) && depth < MaxDepth)
            {
                object instance;
                try
                {
                    instance = Activator.CreateInstance(type, true);
                }
                catch (Exception)
                {
                    instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                }
                CopyFields(value, instance, map, depth + 1);
                return instance;
            }
            return value;
        }
    }
}
