/*
 * Returns the new room's id for CCreateRoom as one unsigned 64-bit value. It is the only field the
 * two response-body overrides write and read.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CCreateRoom)]
    public class CreateRoomResponse : ResponseBodyBase
    {
        public CreateRoomResponse() { }

        /// <summary>
        /// the id of the generate room created
        /// </summary>
        public ulong RoomId { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            RoomId = reader.ReadUInt64();
        }
        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(RoomId);
        }
    }
}
