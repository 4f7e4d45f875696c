using System;

namespace Dalnolio.Daldedor.ClientLibrary.Core.Events.EventArgs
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
