/*
 * Carries a tutorial step number, set once in the constructor, as event data.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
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
