/*
 * Carries the real and game money totals after disassembling a jewel.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CDisassembleJewel)]
    public class DisassembleJewelResponse : ResponseBodyBase
    {
        public DisassembleJewelResponse() { }
        public uint RealMoney { get; set; }
        public ulong GameMoney { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Real money, a 32-bit value, comes before the 64-bit game money here, so the writer
            // keeps that order.
            RealMoney = reader.ReadUInt32();
            GameMoney = reader.ReadUInt64();
        }
        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(RealMoney);
            writer.Write(GameMoney);
        }
    }
}
