/*
 * Returns a gacha result for both CNormalGacha and CRareGacha: a mail flag, the pokemons and the
 * items. The body is the boolean, then a one-byte pokemon count with each pokemon written through
 * PacketUnity, then a one-byte item count with each item as a template id string and an Int32
 * count.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CNormalGacha, CommandCodes.CRareGacha)]
    public class GachaResponse : ResponseBodyBase
    {
        public GachaResponse()
        {
            Pokemons = new List<PokemonEntity>();
            Items = new List<TemplateWithCount>();
        }

        /// <summary>
        /// the pokemon bag is full: the pokemons got were sent by mail
        /// </summary>
        public bool NeedGetPokemonFromMail { get; set; }

        public List<PokemonEntity> Pokemons { get; set; }

        public List<TemplateWithCount> Items { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Both lists are replaced before reading, so nothing from the constructor or an
            // earlier unpack survives.
            Pokemons = new List<PokemonEntity>();
            Items = new List<TemplateWithCount>();
            NeedGetPokemonFromMail = reader.ReadBoolean();
            var pokemonCount = reader.ReadByte();
            for (var i = 0; i < pokemonCount; i++)
            {
                Pokemons.Add(PacketUnity.ReadPokemonEntity(reader));
            }
            var itemCount = reader.ReadByte();
            for (var i = 0; i < itemCount; i++)
            {
                Items.Add(new TemplateWithCount { TemplateId = reader.ReadString(), Count = reader.ReadInt32() });
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Null lists become empty ones, so a count of 0 is written. Each count travels as one
            // byte, so the reader loops 0 to 255 times per list.
            Pokemons = Pokemons ?? new List<PokemonEntity>();
            Items = Items ?? new List<TemplateWithCount>();
            writer.Write(NeedGetPokemonFromMail);
            writer.Write((byte)Pokemons.Count);
            foreach (var pokemon in Pokemons)
            {
                PacketUnity.Write(writer, pokemon);
            }
            writer.Write((byte)Items.Count);
            foreach (var item in Items)
            {
                writer.Write(item.TemplateId);
                writer.Write(item.Count);
            }
        }
    }
}
