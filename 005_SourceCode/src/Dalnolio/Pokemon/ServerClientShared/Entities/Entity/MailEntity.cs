/*
 * Mail data whose attachments come in several kinds: item entries keyed by string with counts,
 * pokemon template ids, equipment template ids, and real money, game money, exp and honor amounts.
 * The constructor starts all three collections empty. AttachmentCount relies on them, and
 * HasAttachment is derived from that count.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    using System;
    using System.Collections.Generic;

    using Dalnolio.Pokemon.ServerClientShared.Definations;

    /// <summary>
    /// Mail; its pokemons are pokemon template ids
    /// </summary>
    public class MailEntity : IMailEntity<string>
    {
        public MailEntity()
        {
            // AttachmentCount reads all three collections, so each must stay non-null even if a
            // setter replaces it.
            Items = new Dictionary<string, TemplateWithCount>();
            Pokemons = new List<string>();
            PlayerEquipmentTemplates = new List<string>();
        }

        public bool IsClientEntity
        {
            get { return false; }
        }

        public ulong Id { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public Dictionary<string, TemplateWithCount> Items { get; set; }

        public List<string> Pokemons { get; set; }

        public List<string> PlayerEquipmentTemplates { get; set; }

        public uint RealMoney { get; set; }

        public ulong GameMoney { get; set; }

        public uint Exp { get; set; }

        public uint Honor { get; set; }

        public string MailType { get; set; }

        public SenderType SenderType { get; set; }

        public string Sender { get; set; }

        public DateTime SendTime { get; set; }

        public bool HasRead { get; set; }

        public bool HasGetAttachment { get; set; }

        public bool HasAttachment
        {
            get { return AttachmentCount > 0; }
        }

        /// <summary>
        /// Kinds of attachment: each item, pokemon and equipment, and each of the moneys, exp and honor
        /// </summary>
        public int AttachmentCount
        {
            get
            {
                // Each collection entry counts once, whatever its Count, so one item entry worth 5
                // of an item adds 1.
                var count = Items.Count + Pokemons.Count + PlayerEquipmentTemplates.Count;
                // Each nonzero amount adds one more kind. Example: 2 item entries, 1 pokemon, no
                // equipment, GameMoney 500 and Exp 100 give 2 + 1 + 0 + 1 + 1 = 5.
                if (RealMoney > 0) count++;
                if (GameMoney > 0) count++;
                if (Exp > 0) count++;
                if (Honor > 0) count++;
                return count;
            }
        }
    }
}
