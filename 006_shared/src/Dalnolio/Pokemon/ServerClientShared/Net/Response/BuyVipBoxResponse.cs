/*
 * Carries the contents of an opened VIP box: the box id, the granted items with counts, and any
 * Pokemon entities. The id string comes first, then each list behind a one-byte count, and the
 * reader follows the writer field for field.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CBuyVipBox)]
    public class BuyVipBoxResponse : ResponseBodyBase
    {
        public BuyVipBoxResponse()
        {
            Items = new List<TemplateWithCount>();
            Pokemons = new List<PokemonEntity>();
        }

        #region Fields

        public string VipBoxId { get; set; }
        public List<TemplateWithCount> Items { get; set; }
        public List<PokemonEntity> Pokemons { get; set; }
        #endregion

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            VipBoxId = reader.ReadString();
            var count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                // The template id string is read before its count byte because initializer members
                // run in written order.
                Items.Add(new TemplateWithCount { TemplateId = reader.ReadString(), Count = reader.ReadByte() });
            }

            count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                Pokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(VipBoxId);
            // Counts above 255 do not fit the byte prefix, so each list must hold at most 255
            // entries.
            writer.Write((byte)Items.Count);
            foreach (var item in Items)
            {
                writer.Write(item.TemplateId);
                writer.Write((byte)item.Count);
            }
            writer.Write((byte)Pokemons.Count);
            foreach (var item in Pokemons)
            {
                PacketUnity.Write(writer, item);
            }
        }

    }
}
