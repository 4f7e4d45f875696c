/*
 * Names two operations, Add and Replace, passed with a Pokemon selection.
 */
using System;
namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public enum OperationType
    {
        Add,
        Replace
    }
}
