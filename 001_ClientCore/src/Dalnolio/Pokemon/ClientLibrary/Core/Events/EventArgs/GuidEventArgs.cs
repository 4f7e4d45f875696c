/*
 * Event data carrying a single Guid, reused by several id-keyed events.
 */
using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class GuidEventArgs : System.EventArgs
    {
        public GuidEventArgs(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }
    }
}
