// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Parent, children and local position/scale/angles (no rotation maths: world values add up the parents').</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform ParentRef;
        internal readonly List<Transform> Children = new List<Transform>();
        internal Vector3 LocalPositionValue;
        internal Vector3 LocalScaleValue = Vector3.one;
        internal Vector3 LocalEulerValue;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return ParentRef; }
            set { SetParent(value); }
        }

        public Vector3 localPosition
        {
            get { return LocalPositionValue; }
            set { LocalPositionValue = value; }
        }

        public Vector3 localScale
        {
            get { return LocalScaleValue; }
            set { LocalScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return LocalEulerValue; }
            set { LocalEulerValue = value; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(ParentRef, null) ? LocalPositionValue : Vector3.Add(ParentRef.position, LocalPositionValue); }
            set { LocalPositionValue = ReferenceEquals(ParentRef, null) ? value : Vector3.Subtract(value, ParentRef.position); }
        }

        public int childCount
        {
            get
            {
                var n = 0;
                foreach (var child in Children)
                    if (!child.IsDestroyed) n++;
                return n;
            }
        }

        /// <summary>The rotation as set (kept beside the Euler angles, which it does not change: no rotation maths here).</summary>
        public Quaternion rotation { get; set; }

        /// <summary>Turns by the Euler angles (added to the local ones).</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            LocalEulerValue = Vector3.Add(LocalEulerValue, new Vector3(xAngle, yAngle, zAngle));
        }

        /// <summary>Turns by the angle about the axis (added to the local Euler angles along the axis).</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            LocalEulerValue = Vector3.Add(LocalEulerValue, axis * angle);
        }

        public Vector3 eulerAngles
        {
            get { return ReferenceEquals(ParentRef, null) ? LocalEulerValue : Vector3.Add(ParentRef.eulerAngles, LocalEulerValue); }
            set { LocalEulerValue = ReferenceEquals(ParentRef, null) ? value : Vector3.Subtract(value, ParentRef.eulerAngles); }
        }

        /// <summary>
        /// Finds a child by name or by path ("a/b/c"), inactive ones too. On a placeholder object a missing
        /// child is made blank (DESIGN rule 2); elsewhere it is null.
        /// </summary>
        public Transform Find(string name)
        {
            if (name == null) return null;
            var current = this;
            foreach (var part in name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var next = current.FindDirectChild(part);
                if (ReferenceEquals(next, null))
                {
                    if (!current.GameObjectRef.IsPlaceholder) return null;
                    next = Placeholders.CreateBlankChild(current.GameObjectRef, part).TransformRef;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Transform GetChild(int index)
        {
            return Children.Where(child => !child.IsDestroyed).ElementAt(index);
        }

        internal Transform FindDirectChild(string childName)
        {
            foreach (var child in Children)
                if (!child.IsDestroyed && child.GameObjectRef.name == childName)
                    return child;
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToArray().GetEnumerator();
        }

        internal void SetParent(Transform newParent)
        {
            if (IsDestroyed) return;
            if (!IsAlive(newParent)) newParent = null;
            if (ReferenceEquals(newParent, ParentRef)) return;
            for (var t = newParent; !ReferenceEquals(t, null); t = t.ParentRef)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make '" + name + "' a child of its own descendant.");
                    return;
                }
            }
            AttachTo(newParent);
            if (!ReferenceEquals(newParent, null) && newParent.GameObjectRef.InScene != GameObjectRef.InScene)
                Engine.MoveToScene(GameObjectRef, newParent.GameObjectRef.InScene);
            Engine.RefreshHierarchy(GameObjectRef);
        }

        /// <summary>Re-links parent and children without any callback.</summary>
        internal void AttachTo(Transform newParent)
        {
            if (!ReferenceEquals(ParentRef, null))
                ParentRef.Children.Remove(this);
            ParentRef = newParent;
            if (!ReferenceEquals(newParent, null))
                newParent.Children.Add(this);
        }
    }
}
