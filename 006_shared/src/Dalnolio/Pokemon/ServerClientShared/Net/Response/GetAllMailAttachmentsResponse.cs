/*
 * Returns the outcome of taking all mail attachments, for CGetAllMailAttachments: the mails, the
 * ids of the mails whose attachments were taken, and the pokemons and player equipment received.
 * The body is four sections in a fixed order, each a one-byte count followed by its entries.
 * Mails, pokemons and equipment go through PacketUnity helpers, while the ids are plain unsigned
 * 64-bit values. Pack and unpack must keep the same section order, since no section carries a tag.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetAllMailAttachments)]
    public class GetAllMailAttachmentsResponse : ResponseBodyBase
    {
        public GetAllMailAttachmentsResponse()
        {
            MailList = new List<MailEntity>();
            ReceivedMailIds = new List<ulong>();
            Pokemons = new List<PokemonEntity>();
            PlayerEquipments = new List<PlayerEquipmentEntity>();
        }

        /// <summary>
        /// the mails after the attachments were taken
        /// </summary>
        public List<MailEntity> MailList { get; set; }

        /// <summary>
        /// the mails whose attachments were taken
        /// </summary>
        public List<ulong> ReceivedMailIds { get; set; }

        public List<PokemonEntity> Pokemons { get; set; }

        public List<PlayerEquipmentEntity> PlayerEquipments { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // All four lists are rebuilt before reading, so a reused instance keeps nothing from
            // before.
            MailList = new List<MailEntity>();
            ReceivedMailIds = new List<ulong>();
            Pokemons = new List<PokemonEntity>();
            PlayerEquipments = new List<PlayerEquipmentEntity>();
            // Each section's count is read only after the previous section has been fully
            // consumed. For example, with 2 mails, the id count is the byte right after the second
            // mail.
            var countOfMail = reader.ReadByte();
            for (var i = 0; i < countOfMail; i++)
            {
                MailList.Add(PacketUnity.ReadMailEntity(reader));
            }
            var countOfIds = reader.ReadByte();
            for (var i = 0; i < countOfIds; i++)
            {
                ReceivedMailIds.Add(reader.ReadUInt64());
            }
            var countPokemons = reader.ReadByte();
            for (var i = 0; i < countPokemons; i++)
            {
                Pokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
            var countEquipments = reader.ReadByte();
            for (var i = 0; i < countEquipments; i++)
            {
                PlayerEquipments.Add(PacketUnity.ReadPlayerEquipmentEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Null lists become empty ones, so each section writes a count of 0 and the reader
            // still finds four counts.
            MailList = MailList ?? new List<MailEntity>();
            ReceivedMailIds = ReceivedMailIds ?? new List<ulong>();
            Pokemons = Pokemons ?? new List<PokemonEntity>();
            PlayerEquipments = PlayerEquipments ?? new List<PlayerEquipmentEntity>();
            writer.Write((byte)MailList.Count);
            foreach (var mail in MailList)
            {
                PacketUnity.Write(writer, mail);
            }
            writer.Write((byte)ReceivedMailIds.Count);
            foreach (var id in ReceivedMailIds)
            {
                writer.Write(id);
            }
            writer.Write((byte)Pokemons.Count);
            foreach (var pokemon in Pokemons)
            {
                PacketUnity.Write(writer, pokemon);
            }
            writer.Write((byte)PlayerEquipments.Count);
            foreach (var equipment in PlayerEquipments)
            {
                PacketUnity.Write(writer, equipment);
            }
        }
    }
}
