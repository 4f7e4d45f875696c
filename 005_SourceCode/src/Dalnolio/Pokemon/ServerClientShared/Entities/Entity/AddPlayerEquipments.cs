/*
 * Holds a batch of player equipment entities to be added, created with an empty list.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Add player equipmentes
    /// </summary>
    public class AddPlayerEquipments
    {
        /// <summary>
        /// Items list
        /// </summary>
        public List<PlayerEquipmentEntity> PlayerEquipmentEntities { get; set; } 

        public AddPlayerEquipments()
        {
            // Starting with an empty list lets callers add entries at once without a null check.
            PlayerEquipmentEntities = new List<PlayerEquipmentEntity>();
        }
    }
}
