/*
 * Event data carrying one progress value.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class ProgressEventArgs : System.EventArgs
    {
        /// <summary>
        /// The value is stored exactly as given, with no clamping to the documented 0..1 range.
        /// </summary>
        public ProgressEventArgs(float progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// 进度 0..1
        /// </summary>
        public float Progress { get; private set; }
    }
}
