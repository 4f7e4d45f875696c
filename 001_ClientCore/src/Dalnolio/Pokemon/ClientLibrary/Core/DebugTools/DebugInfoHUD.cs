/*
 * Draws a development overlay showing frames per second and memory use. Update counts frames in
 * windows of about one second and refreshes the text when each window ends. OnGUI draws the last
 * values every GUI pass.
 */
using System;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;

namespace Dalnolio.Pokemon.ClientLibrary.Core.DebugTools
{
    internal class DebugInfoHUD : SingletonMonoBehaviourBase<DebugInfoHUD>
    {
        private int _fps;
        private int _lastFps;
        private string _memSize;
        private GUIStyle _textStyle;
        /// <summary>
        /// Time at which the current counting window started. It starts at 0, so the first frame
        /// that comes more than 1 s after startup closes a window at once.
        /// </summary>
        private float _timeA;

        #region Properties

        private DebugInfoHUD() { }
        #endregion

        protected override void OnAwake()
        {
            _textStyle = new GUIStyle
            {
                normal = { textColor = Color.white },
                fontSize = 20
            };
        }

        private void OnGUI()
        {
            GUI.Label(new Rect(5, 5, 30, 30),
                string.Format("{0} FPS\n{1}", _lastFps, _memSize), _textStyle);
        }

        // Update is called once per frame
        private void Update()
        {
            // Frames are counted while no more than 1 s has passed since _timeA. The frame that
            // passes 1 s is counted by the +1. For example, 59 counted frames followed by that
            // frame give 60.
            if (Time.realtimeSinceStartup - _timeA <= 1) _fps++;
            else
            {
                _lastFps = _fps + 1;
                _timeA = Time.realtimeSinceStartup;
                _fps = 0;
                // Always shows managed heap size in MB from GC.GetTotalMemory(false). The
                // profiler's total allocated memory is added only when Profiler.supported is true.
                _memSize = Profiler.supported
                    ? "Code " + (GC.GetTotalMemory(false)/1024f/1024f).ToString("N") + " MB" + "\nTotal " +
                      (Profiler.GetTotalAllocatedMemory()/1024f/1024f).ToString("N") + " MB"
                    : "Code " + (GC.GetTotalMemory(false)/1024f/1024f).ToString("N") + " MB";
            }
        }
    }
}
