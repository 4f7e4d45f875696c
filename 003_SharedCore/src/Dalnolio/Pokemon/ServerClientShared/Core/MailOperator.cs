/*
 * Decides whether a mail's attachment can be claimed. The attachment must exist and be unclaimed,
 * and both the Pokemon inventory and the equipment bag must have room for the attached counts.
 */
using System;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class MailOperator<TPokemonId> : OperatorBase
    {
        IMailEntity<TPokemonId> _mailEntity;

        /// <summary>
        /// Throws InvalidOperationException when the entity's IsClientEntity is false, so no
        /// operator is ever built around such an entity.
        /// </summary>
        public MailOperator(IMailEntity<TPokemonId> mailEntity)
        {
            if (!mailEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _mailEntity = mailEntity;
        }

        /// <summary>
        /// Returns the first failing code in a fixed order: no attachment, already claimed, Pokemon
        /// inventory full, then equipment bag full. It returns NoError only if all four pass, and
        /// it never changes state.
        /// </summary>
        public GameErrorCode CanGetAttachment<TPokemon, TEquipment>(PokemonInventoryOperator<TPokemon> pokemonOperator, IPlayerEquipmentInventoryEntity<TEquipment> equipmentInventory)
            where TPokemon : IPokemonEntity
            where TEquipment : IPlayerEquipmentEntity
        {
            if (!_mailEntity.HasAttachment)
            {
                return GameErrorCode.MailAttachmentNotExist;
            }

            if (_mailEntity.HasGetAttachment)
            {
                return GameErrorCode.MailAttachmentHasGot;
            }

            if (pokemonOperator.IsPokemonInventoryFull(_mailEntity.Pokemons.Count))
            {
                return GameErrorCode.PokemonInventoryFull;
            }

            if (equipmentInventory.IsFull(_mailEntity.PlayerEquipmentTemplates.Count))
            {
                return GameErrorCode.EquipmentBagFull;
            }

            return GameErrorCode.NoError;
        }



    }
}
