/*
 * Event data carrying a total file size as an unsigned 32-bit value that is fixed at construction.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class UpdateInfoEventArgs : System.EventArgs
    {
        public UpdateInfoEventArgs(uint totalFileSize)
        {
            TotalFileSize = totalFileSize;
        }

        public uint TotalFileSize { get; private set; }
        
    }
}
