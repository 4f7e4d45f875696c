/*
 * Serializes the result of redeeming a key code. It holds a gift name, four reward amounts, item
 * and mail-pokemon collections handled through PacketUnity, and an error text. All fields are in
 * one fixed order with no flags, so every field is always present on the wire.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CExchangeCdKey)]
    public class ExChangeCdKeyResponse : ResponseBodyBase
    {
        public ExChangeCdKeyResponse() { }
        public string GiftName { get; set; }
        public uint AddRealMoney { get; set; }
        public ulong AddGameMoney { get; set; }
        public ulong PlayerAddExp { get; set; }
        public uint AddHonor { get; set; }
        public AddItems AddItems { get; set; }

        public AddPokemons PokemonsSendByMail {
            get; set;
        }

        public string ErrorString { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.GiftName = reader.ReadString();
            this.AddRealMoney = reader.ReadUInt32();
            this.AddGameMoney = reader.ReadUInt64();
            this.PlayerAddExp = reader.ReadUInt64();
            this.AddHonor = reader.ReadUInt32();
            // AddItems and AddPokemons are read by PacketUnity helpers, which must consume exactly
            // the bytes the matching Write overloads produce.
            this.AddItems = PacketUnity.ReadAddItems(reader);
            this.PokemonsSendByMail = PacketUnity.ReadAddPokemons(reader);
            this.ErrorString = reader.ReadString();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // GiftName, AddItems and PokemonsSendByMail get empty defaults before writing so the
            // reader always finds a value; the defaults stay assigned on this object. ErrorString
            // is written as it stands.
            this.GiftName = this.GiftName ?? string.Empty;
            writer.Write(this.GiftName);
            writer.Write(this.AddRealMoney);
            writer.Write(this.AddGameMoney);
            writer.Write(this.PlayerAddExp);
            writer.Write(this.AddHonor);
            this.AddItems = this.AddItems ?? new AddItems();
            PacketUnity.Write(writer, this.AddItems);
            this.PokemonsSendByMail = this.PokemonsSendByMail ?? new AddPokemons();
            PacketUnity.Write(writer, this.PokemonsSendByMail);
            writer.Write(this.ErrorString);
        }
    }
}
