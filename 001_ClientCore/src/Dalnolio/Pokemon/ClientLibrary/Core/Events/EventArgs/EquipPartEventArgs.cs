/*
 * Event data naming one equipment part, used by UpdatePlayerEquipFinished and fixed at
 * construction.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class EquipPartEventArgs : System.EventArgs
    {
        public EquipPartEventArgs(PlayerEquipmentPart part)
        {
            Part = part;
        }

        public PlayerEquipmentPart Part { get; private set; }
    }
}
