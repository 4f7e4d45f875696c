namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;

    /// <summary>
    /// Guild
    /// </summary>
    public class GuildEntity : IGuildEntity
    {
        /// <summary>
        /// Private constructor, so instances come only from CreateForNet.
        /// </summary>
        private GuildEntity()
        {
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public Guid Id { get; set; }

        /// <summary>
        /// Short numeric id shown to players
        /// </summary>
        public ulong GuildULongId { get; set; }

        public Guid PresidentId { get; set; }

        public byte Level { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A ushort caps the member count at 65535.
        /// </summary>
        public ushort MemberCount { get; set; }

        public ulong TotalContribution { get; set; }

        /// <summary>
        /// Fight point a player needs to join
        /// </summary>
        public uint JoinInFightPointLimit { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Sets no fields. Both Guid ids start empty, and Name and Title start null.
        /// </summary>
        public static GuildEntity CreateForNet()
        {
            return new GuildEntity();
        }
    }
}
