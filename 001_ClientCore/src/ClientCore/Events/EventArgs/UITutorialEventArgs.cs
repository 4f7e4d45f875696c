using System;

namespace Dalnolio.Daldedor.ClientLibrary.Core.Events.EventArgs
{
    public class UITutorialEventArgs : System.EventArgs
    {
        public UITutorialEventArgs(uint num)
        {
            Step = num;
        }

        public uint Step { get; private set; }

    }
}
