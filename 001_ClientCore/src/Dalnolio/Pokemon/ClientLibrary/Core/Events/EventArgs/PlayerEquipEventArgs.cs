/*
 * Event data for SelectPlayerEquipFinished, carrying the chosen piece of equipment, which cannot
 * be replaced after construction.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs
{
    public class PlayerEquipEventArgs : System.EventArgs
    {
        public PlayerEquipEventArgs(PlayerEquipment playerEquipment)
        {
            PlayerEquipment = playerEquipment;
        }

        public PlayerEquipment PlayerEquipment { get; private set; }
    }
}
