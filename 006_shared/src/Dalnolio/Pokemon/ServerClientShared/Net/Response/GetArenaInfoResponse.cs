/*
 * Returns the arena information for CGetArenaInfo as one ArenaEntity, which PacketUnity writes and
 * reads.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetArenaInfo)]
    public class GetArenaInfoResponse : ResponseBodyBase
    {
        public GetArenaInfoResponse()
        {
            ArenaInfo = ArenaEntity.CreateForNet();
        }

        public ArenaEntity ArenaInfo { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            ArenaInfo = PacketUnity.ReadArenaEntity(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // When ArenaInfo is null, a fresh ArenaEntity.CreateForNet result is stored in the
            // property and written in its place.
            ArenaInfo = ArenaInfo ?? ArenaEntity.CreateForNet();
            PacketUnity.Write(writer, ArenaInfo);
        }
    }
}
