/*
 * Guild record with both a Guid and a ulong id, matching the GuildId and GuildUlongId pair on
 * IBasePlayerEntity, plus level, member count, contribution and an entry fight-point limit.
 */
using System;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IGuildEntity : IEntity
    {
        Guid PresidentId { get; set; }
        Guid Id { get; set; }
        ulong GuildULongId { get; set; }
        byte Level { get; set; }
        string Name { get; set; }
        ushort MemberCount { get; set; }
        ulong TotalContribution { get; set; }
        uint JoinInFightPointLimit { get; set; }
        string Title { get; set; }
    }
}
