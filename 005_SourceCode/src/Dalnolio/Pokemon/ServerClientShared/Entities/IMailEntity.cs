/*
 * A mail with text, sender details, read and claim flags, and attachments made of items, pokemon
 * of type T, equipment templates, currencies, experience and honor.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using SenderType = Dalnolio.Pokemon.ServerClientShared.Definations.SenderType;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    public interface IMailEntity<T> : IEntity
    {
        UInt64 Id { get; set; }
        string Title { get; set; }
        string Content { get; set; }
        Dictionary<string, TemplateWithCount> Items { get; set; }
        List<T> Pokemons { get; set; }
        List<string> PlayerEquipmentTemplates { get; set; }
        UInt32 RealMoney { get; set; }
        UInt64 GameMoney { get; set; }
        UInt32 Exp { get; set; }
        UInt32 Honor { get; set; }
        string MailType { get; set; }
        SenderType SenderType { get; set; }
        string Sender { get; set; }
        DateTime SendTime { get; set; }
        bool HasRead { get; set; }
        bool HasGetAttachment { get; set; }
        /// <summary>
        /// HasAttachment and AttachmentCount are read-only here, unlike HasGetAttachment, so
        /// callers cannot set them directly.
        /// </summary>
        bool HasAttachment { get; }
        int AttachmentCount { get; }
    }
}
