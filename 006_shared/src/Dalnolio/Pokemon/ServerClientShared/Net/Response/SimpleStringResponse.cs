/*
 * Returns one string message, the body for several commands that answer with text.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CUpdatePlayerTitle,
        CommandCodes.CGetFeedPokemonAward,
        CommandCodes.CGetCardValidPeriod)]
    public class SimpleStringResponse : ResponseBodyBase
    {
        public SimpleStringResponse()
        {
        }

        public string Message { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The string is the whole body, read back in the same string form Pack writes.
            this.Message = reader.ReadString();
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(this.Message);
        }
    }
}
