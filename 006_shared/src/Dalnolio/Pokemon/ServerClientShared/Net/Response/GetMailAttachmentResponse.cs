/*
 * Reports what taking mail attachments yields: money totals, experience, level, items, pokemons,
 * equipment and an AddExp value. Pack and Unpack walk the fields in one fixed order: game money,
 * real money, exp, level, items, pokemons, equipment, then AddExp. The two methods must change
 * together. Each collection on the wire is prefixed with a one-byte count.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Definations;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetMailAttachments)]
    public class GetMailAttachmentResponse : ResponseBodyBase
    {
        public GetMailAttachmentResponse()
        {
            // All three collections are created here because Unpack only adds to them and never
            // allocates them.
            Items = new Dictionary<string, TemplateWithCount>();
            Pokemons = new List<PokemonEntity>();
            PlayerEquipments = new List<PlayerEquipmentEntity>();
        }

        /// <summary>
        /// Keyed by item template id. Only each value's TemplateId is written, and Unpack rebuilds
        /// the key from it, so the key and TemplateId are expected to match.
        /// </summary>
        public Dictionary<string, TemplateWithCount> Items { get; set; }

        public List<PokemonEntity> Pokemons { get; set; }

        public List<PlayerEquipmentEntity> PlayerEquipments { get; set; }

        public ulong GameMoney { get; set; }

        public uint RealMoney { get; set; }

        public uint Exp { get; set; }

        public byte Level { get; set; }

        public uint AddExp { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            GameMoney = reader.ReadUInt64();
            RealMoney = reader.ReadUInt32();
            Exp = reader.ReadUInt32();
            Level = reader.ReadByte();
            var countItems = reader.ReadByte();
            for (var i = 0; i < countItems; i++)
            {
                // The id is read into a local because it serves as both the dictionary key and
                // TemplateId. Each item entry is a string id followed by a 32-bit count. A
                // repeated id in one packet makes Dictionary.Add throw ArgumentException.
                var itemId = reader.ReadString();
                Items.Add(itemId, new TemplateWithCount { TemplateId = itemId, Count = reader.ReadInt32() });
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
            // AddExp follows all three collections on the wire, so it is read last.
            AddExp = reader.ReadUInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(GameMoney);
            writer.Write(RealMoney);
            writer.Write(Exp);
            writer.Write(Level);
            // Each collection count is written as a single byte, so Items, Pokemons and
            // PlayerEquipments must each hold at most 255 entries.
            writer.Write((byte)Items.Count);
            foreach (var itemKV in Items)
            {
                // The dictionary key itself is not written. An entry whose key differs from its
                // TemplateId comes back keyed by TemplateId.
                writer.Write(itemKV.Value.TemplateId);
                writer.Write(itemKV.Value.Count);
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
            writer.Write(AddExp);
        }
    }
}
