// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject
        {
            get { return GameObjectRef; }
        }

        public Transform transform
        {
            get { return ReferenceEquals(GameObjectRef, null) ? null : GameObjectRef.TransformRef; }
        }

        internal override string GetName()
        {
            return ReferenceEquals(GameObjectRef, null) ? base.GetName() : GameObjectRef.name;
        }

        internal override void SetName(string value)
        {
            if (ReferenceEquals(GameObjectRef, null)) base.SetName(value);
            else GameObjectRef.name = value;
        }

        public T GetComponent<T>()
        {
            return ReferenceEquals(GameObjectRef, null) ? default(T) : GameObjectRef.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return ReferenceEquals(GameObjectRef, null) ? null : GameObjectRef.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return ReferenceEquals(GameObjectRef, null) ? new T[0] : GameObjectRef.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return ReferenceEquals(GameObjectRef, null) ? default(T) : GameObjectRef.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return ReferenceEquals(GameObjectRef, null) ? new T[0] : GameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        /// <summary>Enabling or disabling runs OnEnable/OnDisable on an active object; coroutines go on.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                var mb = this as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                    Engine.Refresh(mb);
            }
        }

        /// <summary>
        /// Unity's Behaviour has no such member: this sets the flag without the Engine.Refresh call
        /// that the enabled setter makes, so no OnEnable or OnDisable runs.
        /// </summary>
        internal void SetEnabledSilently(bool value)
        {
            _enabled = value;
        }
    }
}
