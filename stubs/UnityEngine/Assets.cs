// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;

namespace UnityEngine
{
    /// <summary>Art is not shipped: a texture is a blank, named placeholder.</summary>
    public class Texture : Object
    {
    }

    /// <summary>A shader is a blank, named placeholder.</summary>
    public class Shader : Object
    {
        /// <summary>A blank shader of that name (nothing is drawn).</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    /// <summary>A material: its shader, its main texture and the float properties set on it (nothing is drawn).</summary>
    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _floats =
            new System.Collections.Generic.Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
            Engine.RegisterAsset(this);
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get; set; }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }
    }

    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            Engine.RegisterAsset(this);
        }

        public int width { get; private set; }

        public int height { get; private set; }

        /// <summary>Takes a PNG or JPG file's bytes; they are kept, not decoded (true when there are any).</summary>
        public bool LoadImage(byte[] data)
        {
            ImageBytes = data;
            return data != null && data.Length > 0;
        }

        internal byte[] ImageBytes { get; private set; }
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
        private float _volume = 1f;

        public float volume
        {
            get { return _volume; }
            set { _volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        /// <summary>Nothing is heard.</summary>
        public void Play()
        {
        }
    }

    /// <summary>Draws the object with its material (nothing is drawn): a renderer has one material of its own.</summary>
    public class Renderer : Component
    {
        private Material _material;

        public Material material
        {
            get
            {
                if (ReferenceEquals(_material, null)) _material = new Material((Shader)null);
                return _material;
            }
            set { _material = value; }
        }
    }

    /// <summary>There are no physics or touches: a collider is only its enabled flag.</summary>
    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
    }

    /// <summary>Legacy animation: clips are not written, so playing one changes nothing.</summary>
    public sealed class Animation : Behaviour
    {
        public bool Play(string animation)
        {
            return false;
        }

        public void Stop()
        {
        }
    }

    /// <summary>Mecanim animator: states are not written, so playing one changes nothing.</summary>
    public sealed class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    /// <summary>
    /// The handheld device's movie player. Nothing is shown: the movie "plays" and the call returns once it has
    /// ended, as on the device; with CancelOnInput the player's tap that ends it comes at once. The log says so.
    /// </summary>
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode,
            FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld: movie " + path + (controlMode == FullScreenMovieControlMode.CancelOnInput
                ? " played full screen, ended by a tap"
                : " played full screen to its end"));
            return true;
        }
    }

    /// <summary>Marks a private field as serialized: Instantiate copies it, and the placeholder rules fill it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
