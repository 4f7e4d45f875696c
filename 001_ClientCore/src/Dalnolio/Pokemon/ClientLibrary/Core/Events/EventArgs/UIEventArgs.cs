/*
 * Event data for UIShowed and UIHidden, carrying the interface object whose visibility changed.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class UIEventArgs : System.EventArgs
    {
        public UIEventArgs(IUI ui)
        {
            UI = ui;
        }

        public IUI UI { get; private set; }
    }
}
