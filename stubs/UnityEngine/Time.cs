// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
namespace UnityEngine
{
    /// <summary>Game time: every value advances by Engine.FrameStep per frame, so runs repeat; realtimeSinceStartup is real time, as in Unity.</summary>
    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.GameTime; }
        }

        public static float deltaTime
        {
            get { return Engine.FrameStep; }
        }

        /// <summary>Unity's physics step (no physics runs here).</summary>
        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)Engine.RealTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)Engine.GameTime; }
        }
    }
}
