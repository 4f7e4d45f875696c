/*
 * Carries an egg template id and a count for COpenPokemonEgg, written as a string and then one
 * byte.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Request
{
    [RequestBodyFor(CommandCodes.COpenPokemonEgg)]
    public class OpenPokemonEggRequest : PacketBodyBase
    {
        public OpenPokemonEggRequest()
        {
        }

        public string TemplateId { get; set; }

        /// <summary>
        /// Count is a byte, so one request asks for 0 to 255 eggs.
        /// </summary>
        public byte Count { get; set; }

        protected override void UnpackBody(IByteStreamSerializer reader)
        {
            this.TemplateId = reader.ReadString();
            this.Count = reader.ReadByte();
        }

        protected override void PackBody(IByteStreamSerializer writer)
        {
            writer.Write(this.TemplateId);
            writer.Write(this.Count);
        }
    }
}
