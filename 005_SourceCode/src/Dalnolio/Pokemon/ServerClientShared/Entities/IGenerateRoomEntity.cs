/*
 * A room identified by a ulong, with checks for free positions, for the creator and for sex, and
 * add and remove operations on a player's requested pokemon that report their results as
 * GameErrorCode.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IGenerateRoomEntity : IEntity
    {
        ulong Id { get; set; }

        bool HasEmptyPosition();

        bool IsCreator(Guid playerId);

        GameErrorCode RemoveRequestPokemon(Guid playerId, Guid pokemonId);

        GameErrorCode AddRequestPokemon(Guid playerId, Guid pokemonId);

        bool IsDifferentSex(bool sex);
    }
}
