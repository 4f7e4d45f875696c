// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
namespace UnityEngine
{
    /// <summary>No immediate-mode GUI is drawn: OnGUI is never called and Label draws nothing.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public class GUIStyle
    {
        private GUIStyleState _normal = new GUIStyleState();

        public GUIStyleState normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        public int fontSize { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    /// <summary>No profiler in the stand-in.</summary>
    public static class Profiler
    {
        public static bool supported
        {
            get { return false; }
        }

        public static uint GetTotalAllocatedMemory()
        {
            // Always 0 here; Unity gives the memory it has allocated, in bytes.
            return 0;
        }
    }
}
