// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal readonly Transform TransformRef;
        internal bool ActiveSelfFlag = true;
        /// <summary>In the scene (not a prefab asset loaded from Resources or a bundle).</summary>
        internal bool InScene;
        internal bool DontDestroy;
        /// <summary>Built from a placeholder prefab, or a child of one: Find makes missing children.</summary>
        internal bool IsPlaceholder;
        /// <summary>A blank child made by the placeholder rules: GetComponent adds a missing component.</summary>
        internal bool IsBlank;
        internal int PlaceholderDepth;
        private int _layer;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            InScene = inScene;
            TransformRef = new Transform();
            TransformRef.GameObjectRef = this;
            Components.Add(TransformRef);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return TransformRef; }
        }

        /// <summary>The object itself.</summary>
        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>The object's Renderer (Unity 4's shortcut for GetComponent&lt;Renderer&gt;()).</summary>
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        /// <summary>Unity 4's old name: reading is activeInHierarchy, setting is SetActive.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public int layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public bool activeSelf
        {
            get { return ActiveSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyed || !InScene) return false;
                for (var t = TransformRef; !ReferenceEquals(t, null); t = t.ParentRef)
                    if (!t.GameObjectRef.ActiveSelfFlag) return false;
                return true;
            }
        }

        /// <summary>Activates or deactivates the object; OnEnable/OnDisable run on the hierarchy whose state changes.</summary>
        public void SetActive(bool value)
        {
            if (IsDestroyed || ActiveSelfFlag == value) return;
            ActiveSelfFlag = value;
            Engine.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T), false);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        /// <summary>
        /// The first component of the type (interfaces too). On a blank child of a placeholder object
        /// a missing component is added blank (DESIGN rule 2); elsewhere a missing one is null.
        /// </summary>
        public Component GetComponent(Type type)
        {
            if (IsDestroyed) return null;
            foreach (var c in Components)
                if (!c.IsDestroyed && type.IsInstanceOfType(c))
                    return c;
            if (IsBlank)
                return Placeholders.AddBlankComponent(this, type);
            return null;
        }

        /// <summary>The first T on this object or, going up, on an active parent (components present only: nothing is added).</summary>
        public T GetComponentInParent<T>()
        {
            for (var t = TransformRef; !ReferenceEquals(t, null); t = t.ParentRef)
            {
                var go = t.GameObjectRef;
                if (go.IsDestroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.Components)
                    if (!c.IsDestroyed && c is T)
                        return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (var c in Components)
                if (!c.IsDestroyed && c is T)
                    result.Add((T)(object)c);
            return result.ToArray();
        }

        /// <summary>The first component of the type on this object or an active descendant, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            var all = new List<T>();
            Collect(this, false, all, true);
            return all.Count > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var all = new List<T>();
            Collect(this, includeInactive, all, false);
            return all.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> into, bool firstOnly)
        {
            if (go.IsDestroyed || (!includeInactive && !go.ActiveSelfFlag)) return;
            foreach (var c in go.Components)
            {
                if (!c.IsDestroyed && c is T)
                {
                    into.Add((T)(object)c);
                    if (firstOnly) return;
                }
            }
            foreach (var child in go.TransformRef.Children.ToArray())
            {
                Collect(child.GameObjectRef, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object (with the value if the method takes one).</summary>
        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        /// <summary>With DontRequireReceiver, no error is logged when no script has the method.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            var received = false;
            foreach (var c in Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.IsDestroyed) continue;
                if (Engine.CallMessage(mb, methodName, value))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on '" + name + "'!");
        }

        /// <summary>
        /// Finds an active object by name; a name with '/' is a path from an object named as its first part
        /// (a leading '/' means a root). The path's rest goes through Transform.Find.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var rootOnly = name.StartsWith("/", StringComparison.Ordinal);
            var path = name.Trim('/');
            var slash = path.IndexOf('/');
            var first = slash < 0 ? path : path.Substring(0, slash);
            var rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (var go in Engine.SceneObjectsSnapshot())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (rootOnly && !ReferenceEquals(go.TransformRef.ParentRef, null)) continue;
                if (rest == null) return go;
                var found = go.TransformRef.Find(rest);
                if (!ReferenceEquals(found, null) && found.GameObjectRef.activeInHierarchy)
                    return found.GameObjectRef;
            }
            return null;
        }
    }
}
