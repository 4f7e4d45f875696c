/*
 * Carries recommended generate-room info entities as a one-byte count followed by each entity. The
 * list starts null and is created by Unpack, or by Pack if it is still null.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetRecommendGenerateRooms)]
    public class GetRecommendGenerateRoomsResponse : ResponseBodyBase
    {
        public GetRecommendGenerateRoomsResponse()
        {
        }

        public List<GenerateRoomInfoEntity> GenerateRoomInfos { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Unpack builds a new list on every call, so nothing from an earlier read survives.
            GenerateRoomInfos = new List<GenerateRoomInfoEntity>();
            byte count = reader.ReadByte();
            for (int index = 0; index < count; index++)
            {
                GenerateRoomInfos.Add(PacketUnity.ReadGenerateRoomInfoEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null list is replaced by an empty one, so an unset response writes a count of 0
            // and no entries. Non-empty lists must hold at most 255 rooms.
            GenerateRoomInfos = GenerateRoomInfos ?? new List<GenerateRoomInfoEntity>();
            writer.Write((byte)GenerateRoomInfos.Count);
            foreach (var generateRoom in GenerateRoomInfos)
            {
                PacketUnity.Write(writer, generateRoom);
            }
        }
    }
}
