/*
 * Carries the result of refreshing Pokemon effort values with game money: the attribute changes,
 * the new game money total and the change in game money.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CRefreshEffortByGameMoney)]
    public class CRefreshEffortByGameMoneyResponse : ResponseBodyBase
    {
        public CRefreshEffortByGameMoneyResponse() { }
        public PokemonAttributeChanges Changes { get; set; }
        public ulong GameMoney { get; set; }
        /// <summary>
        /// Signed 64-bit and read with ReadInt64, while the total above is unsigned.
        /// </summary>
        public long DetaGameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Changes = PacketUnity.ReadPokemonAttributeChanges(reader);
            GameMoney = reader.ReadUInt64();
            DetaGameMoney = reader.ReadInt64();
        }
        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null Changes is replaced by an empty one, so the stream always holds a changes
            // block.
            Changes = Changes ?? new PokemonAttributeChanges();
            PacketUnity.Write(writer, Changes);
            writer.Write(GameMoney);
            writer.Write(DetaGameMoney);
        }
    }
}
