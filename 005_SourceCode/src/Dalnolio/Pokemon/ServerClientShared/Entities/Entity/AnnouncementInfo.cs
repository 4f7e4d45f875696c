/*
 * Announcement data kept as plain settable properties: the sender's id, name, sex and vip level,
 * the receiver, the send time, the sender and message types, the text and the ids of linked
 * things.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;
    using System.Collections.Generic;

    using Dalnolio.Pokemon.ServerClientShared.Definations;

    /// <summary>
    /// Announcement
    /// </summary>
    public class AnnouncementInfo
    {
        public AnnouncementInfo()
        {
            // The list starts empty so readers can count or enumerate it without a null check,
            // though a setter can still replace it.
            LinkedThingIds = new List<Guid>();
        }

        public Guid SenderId { get; set; }

        public string SenderName { get; set; }

        public bool IsSenderMale { get; set; }

        public byte SenderVipLevel { get; set; }

        public Guid ReceiverId { get; set; }

        public DateTime SendTime { get; set; }

        public SenderType SenderType { get; set; }

        public MessageType MessageType { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Ids of the things the announcement talks about
        /// </summary>
        public List<Guid> LinkedThingIds { get; set; }
    }
}
