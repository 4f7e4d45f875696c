/*
 * Pairs a player entity, constrained to IBasePlayerEntity, with a single date for the friend
 * relation.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IFriendEntity<T> : IEntity where T : IBasePlayerEntity
    {
        T PlayerEntity { get; set; }
        DateTime Date { get; set; }
    }
}
