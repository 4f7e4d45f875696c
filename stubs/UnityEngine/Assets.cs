// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;

namespace UnityEngine
{
    /// <summary>Art is not shipped: a texture is a blank, named placeholder.</summary>
    public class Texture2D : Object
    {
        internal Texture2D()
        {
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>There are no tags here: the main camera is the first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjectsSnapshot())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (var c in go.Components)
                    {
                        var cam = c as Camera;
                        if (!ReferenceEquals(cam, null) && !cam.IsDestroyed && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>Sound is not played: listener and source are blank components.</summary>
    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
    }

    /// <summary>Marks a private field as serialized: Instantiate copies it, and the placeholder rules fill it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
