// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. A destroyed Object compares equal to null, as in Unity.</summary>
    public class Object
    {
        private string _name = string.Empty;

        internal bool IsDestroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value ?? string.Empty;
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.ScheduleDestroy(obj);
        }

        /// <summary>Destroys the object at the end of the frame in which t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            Engine.ScheduleDestroy(obj, t);
        }

        /// <summary>Destroys the object now (OnDisable/OnDestroy run before this returns).</summary>
        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyImmediate(obj);
        }

        /// <summary>Marks the object's root GameObject to survive scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject;
            var component = target as Component;
            if (!ReferenceEquals(component, null))
                go = component.gameObject;
            if (!ReferenceEquals(go, null))
                go.DontDestroy = true;
        }

        /// <summary>Clones a GameObject (its components with their fields, and its children), a component's GameObject, or an asset.</summary>
        public static Object Instantiate(Object original)
        {
            return Instantiation.Clone(original);
        }

        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.IsDestroyed = false;
            return copy;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.IsDestroyed;
        }

        private static bool CompareObjects(Object a, Object b)
        {
            var aNull = !IsAlive(a);
            var bNull = !IsAlive(b);
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (ReferenceEquals(o, null) && !ReferenceEquals(other, null))
                return false;
            return CompareObjects(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
