/*
 * Response body for CAddRequestPokemon carrying a uint RealMoney and an int MaleItemLeft, written
 * by PackResponseBody and read by UnpackResponseBody.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CAddRequestPokemon)]
    public class AddRequestPokemonResponse : ResponseBodyBase
    {
        public AddRequestPokemonResponse()
        {
        }

        private uint realMoney;

        public uint RealMoney
        {
            get { return this.realMoney; }
            set { this.realMoney = value; }
        }

        private int maleItemLeft;

        public int MaleItemLeft
        {
            get { return this.maleItemLeft; }
            set { this.maleItemLeft = value; }
        }

        /// <summary>
        /// Reads the UInt32 before the Int32, matching PackResponseBody; swapping the order on one
        /// side only would give both values the wrong bytes.
        /// </summary>
        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            this.RealMoney = reader.ReadUInt32();
            this.MaleItemLeft = reader.ReadInt32();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.RealMoney);
            writer.Write(this.MaleItemLeft);
        }
    }
}
