/*
 * Carries the arena shop purchase result: the player's honor, the bought items with their counts,
 * and any Pokemon entities granted. Each list is preceded by a one-byte count, so the reader and
 * writer must agree on the order honor, items, Pokemon.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CBuyArenaShopItems)]
    public class BuyArenaItemsResponse : ResponseBodyBase
    {
        public BuyArenaItemsResponse()
        {
            ShopItems = new List<TemplateWithCount>();
            Pokemons = new List<PokemonEntity>();
        }

        public uint Honor { get; set; }
        public List<TemplateWithCount> ShopItems { get; set; }
        public List<PokemonEntity> Pokemons { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Honor = reader.ReadUInt32();
            var count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                // Object initializer members run in written order, so the template id string is
                // read before its count byte, matching the writer.
                ShopItems.Add(new TemplateWithCount { TemplateId = reader.ReadString(), Count = reader.ReadByte() });
            }

            count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                Pokemons.Add(PacketUnity.ReadPokemonEntity(reader));

            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(Honor);
            // Counts are sent as a single byte, so each list must hold at most 255 entries to
            // match what is read back.
            writer.Write((byte)ShopItems.Count);
            foreach (var templateWithCount in ShopItems)
            {
                writer.Write(templateWithCount.TemplateId);
                writer.Write((byte)templateWithCount.Count);
            }
            writer.Write((byte)Pokemons.Count);
            foreach (var entity in Pokemons)
            {
                PacketUnity.Write(writer, entity);
            }

        }
    }
}
