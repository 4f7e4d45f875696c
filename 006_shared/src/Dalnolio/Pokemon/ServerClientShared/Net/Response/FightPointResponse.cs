/*
 * Returns a single unsigned 32-bit fight point after inlaying or digging out a jewel, so the whole
 * body is four bytes.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    /// <summary>
    /// Inlay Jewel, Digout Jewel Response
    /// </summary>
    [ResponseBodyFor(CommandCodes.CInlayJewel,CommandCodes.CDigoutJewel)]
    public class FightPointResponse : ResponseBodyBase
    {
        public FightPointResponse() { }

        /// <summary>
        /// Fight Point
        /// </summary>
        public uint FightPoint { get; set; }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.FightPoint);
        }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Reads the four bytes Pack wrote; nothing else follows in this body.
            this.FightPoint = reader.ReadUInt32();
        }
    }
}
