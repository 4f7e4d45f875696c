/*
 * Reports whether a generated room exists and, only if it does, carries its details.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CQueryGenerateRoom)]
    public class QueryGenerateRoomResponse : ResponseBodyBase
    {
        public QueryGenerateRoomResponse()
            : base()
        {
        }

        public bool Found { get; set; }
        public GenerateRoomInfoEntity GenerateRoomInfo { get; set; }

        

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            // The flag controls whether anything follows it. When Found is false, GenerateRoomInfo
            // is neither read nor written and stays at whatever value it held, null on a fresh
            // instance.
            Found = reader.ReadBoolean();
            if (Found)
            {
                GenerateRoomInfo = PacketUnity.ReadGenerateRoomInfoEntity(reader);
            }
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            writer.Write(Found);
            if (Found)
            {
                PacketUnity.Write(writer, GenerateRoomInfo);
            }
        }
    }
}
