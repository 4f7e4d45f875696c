/*
 * Carries the reply for a first boss win: the pokemons added, plus the game money and real money
 * added and the player's totals after the award. UnpackResponseBody and PackResponseBody read and
 * write the fields in the same order, so the two must change together.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// The award of the first win against a stage boss.
    /// </summary>
    [ResponseBodyFor(CommandCodes.CFristFightWithBossAward)]
    public class FristFightWithBossAwardResponse : ResponseBodyBase
    {
        public FristFightWithBossAwardResponse()
        {
            // A new reply starts with an empty AddPokemons, so it packs without a null.
            AddPokemon = new AddPokemons();
        }

        public AddPokemons AddPokemon { get; set; }

        public ulong AddGameMoney { get; set; }

        /// <summary>
        /// the player's game money after the award
        /// </summary>
        public ulong GameMoney { get; set; }

        public uint AddRealMoney { get; set; }

        /// <summary>
        /// the player's real money after the award
        /// </summary>
        public uint RealMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The field order and widths are the wire format: AddPokemons, then two unsigned
            // 64-bit and two unsigned 32-bit values.
            this.AddPokemon = PacketUnity.ReadAddPokemons(reader);
            this.AddGameMoney = reader.ReadUInt64();
            this.GameMoney = reader.ReadUInt64();
            this.AddRealMoney = reader.ReadUInt32();
            this.RealMoney = reader.ReadUInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null AddPokemon set after construction is written as an empty one.
            this.AddPokemon = this.AddPokemon ?? new AddPokemons();
            PacketUnity.Write(writer, this.AddPokemon);
            writer.Write(this.AddGameMoney);
            writer.Write(this.GameMoney);
            writer.Write(this.AddRealMoney);
            writer.Write(this.RealMoney);
        }
    }
}
